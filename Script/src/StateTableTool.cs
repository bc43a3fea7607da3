/*
 * Draws an IMGUI table of T values: AddData registers columns keyed by title, each with a width
 * and a function that extracts the cell value, then DrawTitle and DrawValue each lay out one row
 * by walking the same column collection, so headers line up with cells. Calls belong in an OnGUI
 * pass.
 */
using UnityEngine;
using System.Collections.Generic;
public class StateTableTool<T>{
    public Dictionary<string, TableData> m_TableDatas = new Dictionary<string, TableData>();
    public StateTableTool()
    {
    }
    public bool IsInitialized
    {
        // Becomes true once any column is added; Clear makes it false again.
        get { return m_TableDatas.Count != 0; }
    }
    public void DrawGroupTitle(string name, Color clr)
    {
        GUI.contentColor = clr;
        GUILayout.Label(name);
        GUI.contentColor = Color.white;
    }
    public void AddData(string title,int width,System.Func<T,object> func)
    {
        // Adding a title that already exists throws, because titles are the dictionary keys.
        m_TableDatas.Add(title, new TableData(title, width, func));
    }
    public void DrawTitle()
    {
        GUILayout.BeginHorizontal();
        foreach (TableData td in m_TableDatas.Values)
        {
            GUILayout.Label(td.m_Title, GUILayout.Width(td.m_Width));
        }
        GUILayout.EndHorizontal();
    }
    public void DrawValue(T value)
    {
        GUILayout.BeginHorizontal();
        foreach (TableData td in m_TableDatas.Values)
        {
            object obj=td.DrawFunc.Invoke(value);
            // Bool results show as O for true and X for false; the text field's return is
            // discarded, so typed edits are not kept.
            if (obj is bool)
                GUILayout.TextField(((bool)obj)?"O":"X", GUILayout.Width(td.m_Width));
            else
                GUILayout.TextField(obj.ToString(), GUILayout.Width(td.m_Width));
        }
        GUILayout.EndHorizontal();
    }
    public TableData GetData(string title)
    {
        if (!m_TableDatas.ContainsKey(title))
            return null;
        return m_TableDatas[title];
    }
    public int GetWidth(string title)
    {
        // The title must already be added, since GetData returns null for unknown titles.
        return GetData(title).m_Width;
    }
    public void Clear()
    {
        m_TableDatas.Clear();
    }
    public class TableData
    {
        public string m_Title;
        public int m_Width;
        public System.Func<T, object> DrawFunc;
        public TableData(string title, int width, System.Func<T, object> func)
        {
            m_Title = title;
            m_Width = width;
            DrawFunc = func;
        }
    }
}
