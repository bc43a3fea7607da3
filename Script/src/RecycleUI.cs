using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     공용 UI 아이템 재활용 스크립트
///     반복 출력되는 UI 아이템은 재활용으로 불필요한 생성, 파괴에 사용되는 Instantiate, Destroy 등을 제거하여 최적화하기 쉬운 재활용 인스턴스와 재활용 파괴 함수를 작성해 두었습니다.
/// </summary>
public class RecycleUI<KEY, T> :
    HasParent<KEY, T>
    where T : RecycleUI<KEY, T>
{
    /// <summary>
    /// The backup queue is static, so it is shared by every instance of the same KEY and T.
    /// </summary>
    protected static Queue<T> m_Backups = new Queue<T>();

    /// <summary>
    ///     백업 큐에 남은 아이템을 꺼내 key로 등록합니다. 남은 아이템이 없으면 null을 돌려줍니다.
    /// </summary>
    public static T Recycle(KEY key)
    {
        if (m_Backups.Count > 0)
        {
            T comp = m_Backups.Dequeue();
            // Dictionary.Add throws when the key is already registered. The dequeued item is also
            // returned still inactive, so the caller has to reactivate it.
            m_ChildList.Add(key, comp);
            return comp;
        }
        else
            return default(T);
    }

    /// <summary>
    ///     key로 찾은 아이템을 비활성화해 백업 큐에 넣고 목록에서 제거합니다.
    /// </summary>
    public static void ThrowRecycleGarbage(KEY key)
    {
        T obj = RecycleUI<KEY, T>.Find(key);
        if (obj == null) return;

        obj.gameObject.SetActive(false);
        m_Backups.Enqueue(obj);

        m_ChildList.Remove(key);
    }

    public static void ThrowRecycleGarbage(T obj)
    {
        obj.gameObject.SetActive(false);
        m_Backups.Enqueue(obj);

        // Removing inside foreach is allowed only because the loop breaks right after.
        foreach (KeyValuePair<KEY, T> pair in m_ChildList)
        {
            if (pair.Value == obj)
            {
                m_ChildList.Remove(pair.Key);
                break;
            }
        }
    }

    private void OnDestroy()
    {
        // Destroying any single item empties the whole shared backup queue.
        m_Backups.Clear();
    }
}
