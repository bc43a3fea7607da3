/*
 * Lists guide actions for the current context and runs the chosen one. SetData fills the static
 * m_btnFuncList from GuideData, wires the list view to read from it, and subscribes to SecTimer so
 * the list is rebuilt and redrawn as seconds pass. A click finds the entry by its displayed title,
 * runs its handler, passes its GuideInfo to GuideData.AdjustList and closes the popup. The guide
 * toggle is saved under el_guide and also starts or stops ElGuidSystem.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopGuideList : A2X_PopupBase {
    public CUIListView m_ListView;
    public UIWidget m_sizeWidget;

    public UIToggle m_togGuide;

    public class Func {
        public string title;
        public GuideInfo gInfo;
        public System.Action handler;
        public Func( string id_, GuideInfo info, System.Action handler_ )
        {
            title = id_;
            handler = handler_;
            gInfo = info;
        }
    }

    /// <summary>
    /// Static, so every instance shares it, and it is exposed through CurrList; each rebuild clears
    /// it first.
    /// </summary>
    static List<Func> m_btnFuncList = new List<Func>();
    public static List<Func> CurrList { get { return m_btnFuncList; } }

    public static PopGuideList Pop( MonoBehaviour goUnder = null )
    {
        PopGuideList pop = A2X_UI_Base.AddUI<PopGuideList>("Prefabs/In_Asset/NGUI/_BaseObj/PopGuideList");
        if (goUnder != null)
        {
            UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject, 1);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
        }

        pop.SetData();
        return pop;
    }

    [ContextMenu("Test")]
    public virtual void Test() {
        SetData();
    }

    /// <summary>
    /// Picks uniformly among Field entries whose Id is quest_monster or quest_npc and runs it,
    /// returning false without acting when none match; the int upper bound is exclusive, so with 3
    /// matches the index is 0, 1 or 2.
    /// </summary>
    public static bool DoRandomAction() 
    {
        List<GuideInfo> list = null;
        list = GuideData.GetList("Field", "ignoreTimer");
        List<GuideInfo> doingMonsterList = new List<GuideInfo>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Id == "quest_monster" || list[i].Id == "quest_npc")
                doingMonsterList.Add(list[i]);
        }
        if (doingMonsterList.Count == 0)
            return false;
        GuideData.DoAction(doingMonsterList[UnityEngine.Random.RandomRange(0, doingMonsterList.Count)]);
        return true;
    }

    void Awake()
    {
        bool bGuide = ExtendPlayerPrefs.GetBool("el_guide", true);
        m_togGuide.value = bGuide;
    }

	void Start () {
        
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Detaches the SecTimer handler by tag, since its closure refers to this popup's list
        // view.
        EventManager.removeEventListenerByTag("SecTimer", "PopGuideList timer");
    }

    public void SetData() {
        System.Action setList = () =>
        {
            m_btnFuncList.Clear();
            List<GuideInfo> list = null;
            // Checked in this order, so an open quest result wins over the scene; when none
            // applies, list stays null and the view shows no rows.
            if ( UI_Utill.GetA2XComponent<PopQuestResult>() != null ) {
                list = GuideData.GetList("Result", "ignoreTimer");
            }
            else if (LobbyScene.Instance != null)
            {
                list = GuideData.GetList("Town", "ignoreTimer");
            }
            else if (DungeonScene.Instance != null)
            {
                list = GuideData.GetList("Field", "ignoreTimer");
            }

            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var gInfo = list[i];
                    // gInfo is declared inside the loop, so each handler captures its own entry
                    // rather than the last one.
                    m_btnFuncList.Add(new Func(gInfo.Title, gInfo, () =>
                    {
                        GuideData.DoAction(gInfo);
                    }));
                }
            }
        };

        setList();

        m_ListView.OnGetItemCount += OnGetItemCount;
        m_ListView.OnUpdateItem += OnUpdateItem;
        m_ListView.Init();

        // nSec sums the seconds carried by each SecTimer event; once the total exceeds 1 the list
        // is rebuilt and redrawn, e.g. two 1-second events give 2 and trigger a refresh, then
        // counting restarts at 0.
        int nSec = 0;
        // Removing any earlier listener with this tag first leaves one timer handler for this
        // popup.
        EventManager.removeEventListenerByTag("SecTimer", "PopGuideList timer");
        EventManager.addEventListener("SecTimer", (ZEvent e) =>
        {
            int s = (int)e._data;
            nSec += s;
            if (nSec > 1)
            {
                nSec = 0;
                setList();
                m_ListView.Refresh(false);
            }
        }, "PopGuideList timer");
    }

    public void OnClickToggleGuid()
    {
        // Saves the toggle state; when it is unchecked, ElGuidSystem.Stop receives true.
        ExtendPlayerPrefs.SetBool("el_guide", UIToggle.current.value);

        if (ElGuidSystem.instance != null)
            ElGuidSystem.instance.Stop(!UIToggle.current.value);
    }

    public void OnUpdateItem(int index, GameObject go)
    {
        UILabel label = UI_Utill.findGameObjectRecursively(go, "LabelTitle").GetComponent<UILabel> ();
        string str = m_btnFuncList[index].title;
        GuideInfo gInfo = m_btnFuncList[index].gInfo;
        label.text = str;

        // The entry's Id is shown in LabelTest only when A2X.isLog() is true.
        if ( A2X.isLog() )
        {
            UILabel label2 = UI_Utill.findGameObjectRecursively(go, "LabelTest").GetComponent<UILabel>();
            label2.text = gInfo.Id;
        }
    }

    public int OnGetItemCount() {
        return m_btnFuncList.Count;
    }

    public void OnClickBtn() {
        UILabel label = UI_Utill.findGameObjectRecursively(UIButton.current.transform.parent.gameObject, "LabelTitle").GetComponent<UILabel>();
        A2X.Log("Click " + label.text );

        // Lookup is by title, so if two entries share a title, the first one in the list runs.
        string title = label.text;
        Func f = m_btnFuncList.Find(im => im.title == title );
        f.handler();
        GuideData.AdjustList(f.gInfo);
        OnClosePopup();
    }
}
