/*
 * UIObjectPool instantiates Capacity inactive copies of a prefab under a parent and hands them out
 * in order until none are left. Clear deactivates them all and starts handing out from the first
 * again. PoolUI pairs an index with a pooled component.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIObjectPool
{
    private int m_PoolCount = 0;
    private List<GameObject> m_UIObject = new List<GameObject>();

    /// <summary>
    /// Must be set before Initialize, since Reserve sizes the list and creates that many objects
    /// from it.
    /// </summary>
    public int Capacity { get; set; }
    public int CutRange { get; set; }

    public void Initialize(Transform parent, string uiPrefab_Path)
    {
        m_PoolCount = 0;
        m_UIObject.Clear();

        Reserve(parent, uiPrefab_Path);
    }

    private void Reserve(Transform parent, string uiPrefab_Path)
    {
        m_UIObject.Capacity = Capacity;

        // Once the application is quitting, nothing is created and the list stays empty.
        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return;
        }

        for (int i = 0; i < Capacity; ++i)
        {
            GameObject obj = GameObject.Instantiate(ResourceDB.GetResource(uiPrefab_Path));

            // Failed instantiations are skipped, so the list can hold fewer than Capacity objects.
            if (obj)
            {
                obj.transform.parent = parent;
                obj.SetActive(false);
                m_UIObject.Add(obj);
            }
        }
    }

    /// <summary>
    /// Returns null after Capacity hand-outs; the object comes back inactive for the caller to
    /// activate.
    /// </summary>
    public GameObject GetMsgObject()
    {
        if (m_PoolCount >= Capacity)
            return null;

        return m_UIObject[m_PoolCount++];
    }

    public void Clear()
    {
        m_PoolCount = 0;

        // Bounded by both Capacity and the list count, because the list may be shorter.
        for (int i = 0; i < Capacity; ++i)
        {
            if (m_UIObject.Count > i)
                m_UIObject[i].SetActive(false);
        }
    }
}

public class PoolUI<T> where T : UIPoolParent
{
    public int m_Idx;
    public T m_PoolUI;
}
