using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the assets an actor will need before the actor is made, so making it does not wait.
/// </summary>
public class AsyncActorLoader
{
    bool m_IsCached;

    public virtual List<string> GetAssetList()
    {
        return new List<string>();
    }

    public void CachingList(Action onLoad)
    {
        m_IsCached = false;
        CachingList(GetAssetList(), () =>
        {
            m_IsCached = true;
            if (onLoad != null)
                onLoad();
        }, null);
    }

    public IEnumerator eCachingList()
    {
        CachingList(null);
        while (!m_IsCached)
            yield return null;
    }

    /// <summary>
    /// Loads every listed prefab into the cache; onProgress gets the loaded share from 0 to 1 and
    /// onLoad runs once all are in. Empty ids count as loaded.
    /// </summary>
    public static void CachingList(List<string> ids, Action onLoad, Action<float> onProgress)
    {
        int total = ids.Count;
        int loaded = 0;
        if (total == 0)
        {
            if (onLoad != null)
                onLoad();
            return;
        }

        Action onOne = () =>
        {
            loaded++;
            if (onProgress != null)
                onProgress((float)loaded / total);

            if (loaded == total && onLoad != null)
                onLoad();
        };

        foreach (string id in ids)
        {
            if (string.IsNullOrEmpty(id))
                onOne();
            else
                ResourceDB.GetPrefabAsync(id, (go) => onOne(), true);
        }
    }
}
