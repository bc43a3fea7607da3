/*
 * Shows the lobby's field menu with scenario, free field and party entries. Start sets each
 * entry's lock state from the player level. Each click handler closes this menu before opening the
 * matching popup, and the free field and party handlers also send the player toward the same NPC.
 */
using UnityEngine;
using fastJSON;

public class PopFieldMenu : A2X_PopupBase
{
    public UIButton m_btnOpenField;
    public UIButton m_btnParty;
    public GameObject m_onEffectOpenField;
    public GameObject m_onEffectParty;

    public static void Pop()
    {
        PopFieldMenu pop = AddUI<PopFieldMenu>("Prefabs/In_Asset/NGUI/Lobby/PopFieldMenu");

        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
    }
    void Awake()
    {

    }

    void Start()
    {
        RedDotMgr.UpdateList(this);

        // The free field button is always shown unlocked, with its rank label and disabled sprite
        // hidden.
        UILabel labelRank = m_btnOpenField.transform.Find("LabelRank").GetComponent<UILabel>();
        UISprite spriteDisable = m_btnOpenField.transform.Find("SpriteDisable").GetComponent<UISprite>();
        labelRank.gameObject.SetActive(false);
        spriteDisable.gameObject.SetActive(false);
        m_onEffectOpenField.SetActive(true);
        m_btnOpenField.enabled = true;

        Transform eventPanel = m_btnOpenField.transform.Find("EventPanel");
        // The event badge may be absent from the prefab; when present, it shows only while a free
        // field event is active.
        if (eventPanel != null)
        {
            if (FreeFieldinfoMgr.isHaveEvent())
            {
                eventPanel.gameObject.SetActive(true);
            }
            else
            {
                eventPanel.gameObject.SetActive(false);
            }
        }
        // This reads the first free field entry, so InfoList must hold at least one item.
        if (GameData<FreeFieldData, FreeFieldInfo>.InfoList[0].OpenRankLevel > PlayerHeros.Level)
        {
            labelRank.text = LM.Tr("KEY_RankLimit", new object[] { GameData<FreeFieldData, FreeFieldInfo>.InfoList[0].OpenRankLevel });
        }

        labelRank = m_btnParty.transform.Find("LabelRank").GetComponent<UILabel>();
        spriteDisable = m_btnParty.transform.Find("SpriteDisable").GetComponent<UISprite>();

        // Below the party rank level, the party button is locked: the rank label and disabled
        // sprite are shown, the effect is hidden and the button component is disabled.
        if (GameVarData.PARTY_OPEN_RANK_LEVEL > PlayerHeros.Level)
        {
            labelRank.gameObject.SetActive(true);
            spriteDisable.gameObject.SetActive(true);
            m_onEffectParty.SetActive(false);
            m_btnParty.enabled = false;
            labelRank.text = LM.Tr("KEY_RankLimit", new object[] { GameVarData.PARTY_OPEN_RANK_LEVEL });
        }
        else
        {
            labelRank.gameObject.SetActive(false);
            spriteDisable.gameObject.SetActive(false);
            m_onEffectParty.SetActive(true);
            m_btnParty.enabled = true;
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnClickScenario()
    {
        A2X.Log("OnClickScenario");
        OnClosePopup();
        PopQuest.Pop(this);
    }

    public void OnClickFreeField()
    {
        A2X.Log("OnClickFreeField");
        OnClosePopup();
        PopOpenField.Pop();

        // After the field popup opens, the player walks to the NPC and stops 2 to 12 units short.
        float moveDelay = UnityEngine.Random.RandomRange(2f, 12f);
        PlayerHeros.Player.MoveToNpc("npc_dallis", null, moveDelay);
    }

    public void OnClickParty()
    {
        A2X.Log("OnClickParty");
        OnClosePopup();
        PopPartyField.Pop();

        // As in the free field handler, a random float from 2 to 12 goes to MoveToNpc for the same
        // NPC.
        float moveDelay = UnityEngine.Random.RandomRange(2f, 12f);
        PlayerHeros.Player.MoveToNpc("npc_dallis", null, moveDelay);
    }

}
