/*
 * Holds an int whose pending updates wait in a queue: Add enqueues one, Pop applies the oldest,
 * and Set overwrites the value and drops any still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CacheValue
{
    int m_Value = default(int);

    Queue<int> m_Caches = new Queue<int>();

    public int Value { get { return m_Value; } }

    public void Set(int v)
    {
        m_Value = v;
        m_Caches.Clear();
    }

    public void Add(int v)
    {
        m_Caches.Enqueue(v);
    }

    public void Pop()
    {
        if (m_Caches.Count <= 0) return;
        m_Value = m_Caches.Dequeue();
    }
}
