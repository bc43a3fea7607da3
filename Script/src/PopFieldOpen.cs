/*
 * Opens a panel showing either its party section or its open field section, chosen by the type
 * string, and dispatches an event when destroyed.
 */
using UnityEngine;

public class PopFieldOpen : A2X_PopupBase
{
    public GameObject m_OpenField;
    public GameObject m_Party;

    public static void Pop(string type)
    {
        PopFieldOpen pop = AddUI<PopFieldOpen>("Prefabs/In_Asset/NGUI/Lobby/PopFieldOpen");
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
        // Only the exact string "Party" selects the party section; any other value, null included,
        // shows the open field one.
        if (type == "Party")
        {
            pop.m_OpenField.SetActive(false);
            pop.m_Party.SetActive(true);
        }
        else
        {
            pop.m_OpenField.SetActive(true);
            pop.m_Party.SetActive(false);
        }
    }

    void Awake()
    {

    }

    void Start()
    {
        RedDotMgr.UpdateList(this);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.dispatchEvent("PopFieldOpen OnDestroy", null);
    }

}
