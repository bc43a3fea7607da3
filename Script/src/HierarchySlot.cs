/*
 * Holds inspector references for an indent label, a title and two toggles.
 */
using UnityEngine;

public class HierarchySlot : MonoBehaviour {

    public UILabel m_intend;
    public UILabel m_title;
    public UIToggle m_expand;
    public UIToggle m_active;

    void Awake()
    {
    }
}
