/*
 * Pairs a pooled list-view GameObject with the data index it currently shows.
 */
using UnityEngine;

public class CListViewItem
{
    public int m_Index;
    public GameObject m_GameObject;
}
