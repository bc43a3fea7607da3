/*
 * Measures the wall-clock time between Get and Print and logs it. Get reuses the first pooled
 * instance whose last timing was printed, or else creates and pools a new one. An instance stays
 * reserved until Print is called on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeChecker
{
    static List<TimeChecker> list = new List<TimeChecker>();

    private DateTime _start;
    private string _name;

    bool _isUsing;

    /// <summary>
    /// Instances made directly with new are not added to the pool.
    /// </summary>
    public TimeChecker(string name)
    {
        Start(name);
    }

    private void Start(string name)
    {
        _isUsing = true;
        _start = DateTime.Now;
        // A null name skips the start log; Print still logs with the name it is given.
        if (name != null) A2X.LogWarning("start : " + name);
    }

    public void Print(string name)
    {
        _isUsing = false;
        var span = DateTime.Now - _start;
        A2X.LogWarning("complete : " + name + " dur : " + span.TotalMilliseconds);
    }

    static public TimeChecker Get(string name = null)
    {
        for (int i = 0; i < list.Count; ++i )
        {
            if (!list[i]._isUsing)
            {
                list[i].Start(name);
                return list[i];
            }
        }

        TimeChecker checker = new TimeChecker(name);
        list.Add(checker);
        return checker;
    }
}
