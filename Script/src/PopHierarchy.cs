/*
 * Displays the scene's GameObject tree as a flat, indented list whose rows can activate,
 * deactivate and expand objects. The static m_InfoList holds one HierarchyInfo per row in display
 * order, with a parent's children placed right after it at one greater depth. OnClickRefresh
 * resets it to root objects, OnUpdateItem binds a row and stores its entry on the row's MetaBase,
 * and the toggle handlers read that entry back to change the object or to insert or remove rows.
 * m_inst tracks the live instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopHierarchy : A2X_PopupBase {
    public UISprite m_sprBg;
    public GameObject m_logRoot;
    public CUIListView m_ListView;

    public class HierarchyInfo
    {
        public GameObject go;
        /// <summary>
        /// Nesting depth: 0 for roots and the parent's value plus one for children; it sets the
        /// indent and marks where a collapse stops.
        /// </summary>
        public int intend;
        public bool isActive;
        public bool isExpand;
        public HierarchyInfo(GameObject _go, int _intend, bool _isActive)
        {
            this.go = _go;
            this.intend = _intend;
            this.isActive = _isActive;
            this.isExpand = false;
        }
    }

    static List<HierarchyInfo> m_InfoList = new List<HierarchyInfo>();

    static PopHierarchy m_inst;
    public static PopHierarchy Get() { return m_inst; }

    /// <summary>
    /// Returns the live instance instead of adding a second popup.
    /// </summary>
    public static PopHierarchy Pop() {
        if (m_inst != null) return m_inst;

        return A2X_UI_Base.AddUI<PopHierarchy>("Prefabs/In_Asset/NGUI/_BaseObj/PopHierarchy");
    }

    [ContextMenu("Test")]
    public virtual void Test() {
        
    }

    void Awake()
    {
        m_inst = this;
        m_ListView.OnGetItemCount += OnGetItemCount;
        m_ListView.OnUpdateItem += OnUpdateItem;
        m_ListView.Init();

        m_ListView.m_Item.SetActive(false);
    }

	void Start () {
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_inst = null;
    }

    
    public void OnClickRefresh()
    {
        m_InfoList.Clear();
        // FindObjectsOfType does not return inactive objects, so inactive roots are not listed.
        var subs = Object.FindObjectsOfType<GameObject>();
        for (int i = subs.Length - 1; i >= 0; i--)
        {
            var go = subs[i];
            if (go.transform.parent == null)
            {
                m_InfoList.Add(new HierarchyInfo(go, 0, go.activeSelf));
            }
        }
        m_ListView.Reset();
        m_ListView.RefreshInitPanelPos();
    }

    public void OnUpdateItem(int index, GameObject go)
    {
        var item = go.GetComponentInChildren<HierarchySlot>();
        item.m_intend.text = "";
        // Two spaces per depth level, e.g. depth 2 gives four spaces.
        for (int i = 0; i < m_InfoList[index].intend; i++)
        {
            item.m_intend.text += "  ";
        }
        item.m_title.text = m_InfoList[index].go.name;
        // The entry is stored on the row object so the toggle handlers, which reach it two parents
        // above the toggle, know which entry the row shows.
        var meta = go.GetComponent<MetaBase>();
        if (meta == null)
            meta = go.AddComponent<MetaBase>();
        meta.AddOrUpdate("info", m_InfoList[index]);
        item.m_active.value = m_InfoList[index].isActive;
        // Objects without children hide the expand toggle and are forced to collapsed.
        if (m_InfoList[index].go.transform.childCount == 0)
        {
            item.m_expand.gameObject.SetActive(false);
            m_InfoList[index].isExpand = false;
            item.m_expand.value = m_InfoList[index].isExpand;
        }
        else
        {
            item.m_expand.gameObject.SetActive(true);
            item.m_expand.value = m_InfoList[index].isExpand;
        }
    }

    public int OnGetItemCount() {
        return m_InfoList.Count;
    }

    public void OnClickInfoToggle()
    {
        var meta = UIToggle.current.transform.parent.parent.GetComponent<MetaBase>();
        var info = (HierarchyInfo)meta.meta["info"];
        if (UIToggle.current.value == info.isActive)
            return;
        info.isActive = UIToggle.current.value;
        info.go.SetActive(UIToggle.current.value);
    }

    public void OnClickExpandToggle()
    {
        var meta = UIToggle.current.transform.parent.parent.GetComponent<MetaBase>();
        var info = (HierarchyInfo)meta.meta["info"];
        if (UIToggle.current.value == info.isExpand)
            return;
        var nIndex = m_InfoList.FindIndex(im => im.go == info.go);
        if (nIndex < 0)
        {
            A2X.LogError("nIndex < 0");
            return;
        }
        info.isExpand = UIToggle.current.value;
        if (info.isExpand)
        {
            for (int i = 0; i < info.go.transform.childCount; i++)
            {
                var go = info.go.transform.GetChild(i).gameObject;
                // Children go directly after the parent in child order, e.g. a parent at index 4
                // with three children fills indexes 5, 6 and 7.
                m_InfoList.Insert(nIndex + 1 + i, new HierarchyInfo(go, info.intend + 1, go.activeSelf));
            }
        }
        else
        {
            // Removes each following row deeper than this one, which also drops expanded
            // grandchildren; i-- keeps the index on the row that shifts into the removed slot.
            for (int i = nIndex + 1; i < m_InfoList.Count; i++)
            {
                if (m_InfoList[i].intend <= info.intend)
                    break;
                m_InfoList.RemoveAt(i--);
            }
        }

        m_ListView.Refresh(true);
    }
}
