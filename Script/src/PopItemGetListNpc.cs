/*
 * Shows the NPC variant of the reward popup, which adds a gold unit, an elite point unit, a bag
 * info label, an NPC portrait and a label for when nothing was gained. Its SetDataAndRecv builds
 * icons through the base static helpers, then removes the gold and elite_point MaterialIcons, so
 * those amounts appear only through SetGold and SetElitePoint. Mail icons are added after that
 * filtering.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using fastJSON;

public class PopItemGetListNpc : PopItemGetList
{
    // Label
    public BattleGainItemUnit_Gold m_gainGold;
    public GainItemUnit m_gainElite;
    public UILabel m_lblBagInfo;
    public UITexture m_txtrNPC;
    public UILabel m_lblNoGainItem;

    /// <summary>
    /// Hides the base pop and loads its own prefab; unlike the base, it leaves the shared ribbon
    /// flag untouched.
    /// </summary>
    public new static PopItemGetListNpc pop(string txt, GameObject under)
    {
        PopItemGetListNpc popup = A2X_UI_Base.AddUI<PopItemGetListNpc>("Prefabs/In_Asset/NGUI/_BaseObj/PopItemGetListNpc");
        popup.m_titleLabel.text = txt;

        if (under != null)
            UI_Utill.SetPanelDepthUp(under, popup.gameObject);

        return popup;
    }

    void Awake()
    {
        // Hides the empty-result label before any data arrives; SetDataAndRecv shows it again when
        // there are no icons.
        m_lblNoGainItem.gameObject.SetActive(false);
    }

    void Start()
    {
        // The portrait is replaced only when the texture loads; otherwise the prefab's texture
        // stays.
        Texture texture = ResourceDB.GetResource<Texture>("npc_el_talk_tx", "textures", true);
        if(texture != null)
            m_txtrNPC.mainTexture = texture;

        UI_Tweener.TweenAlpha(gameObject, 0.7f, 0f, 1f);
        AudioLive.PlayClip("UI_Reward");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventManager.dispatchEvent("PopItemGetListNpc_Close");
    }

    public override void SetDataAndRecv(fastJSON.JsonData data, Action<int> onShowEnd = null)
    {
        List<object> itmList = new List<object>();

        string[] tags = { "items", "list", "inven_items" };
        PopItemGetList.MakeItemList(data, tags, ref itmList);

        PopItemGetList.SetDataAndRecv(data, itmList, m_iconList);

        for (int i = 0; i < m_iconList.Count; i++)
        {
            if (m_iconList[i] is MaterialIcon)
            {
                MaterialIcon icon = m_iconList[i] as MaterialIcon;

                // Removing at i shifts the next icon into slot i, so i is decremented to check
                // that slot again.
                if (icon.m_infoID.ToLower() == "gold")
                {
                    m_iconList.RemoveAt(i);
                    --i;
                }
                else if (icon.m_infoID.ToLower() == "elite_point")
                {
                    m_iconList.RemoveAt(i);
                    --i;
                }
            }
        }
        PopItemGetList.AddMailItemIcons(data, m_iconList);

        ShowStart(m_iconList, onShowEnd);

        // ShowStart runs first, so with an empty list the callback has already received 0 when the
        // label is shown.
        if (m_iconList.Count == 0)
        {
            m_lblNoGainItem.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 골드 세팅
    /// </summary>
    /// <param name="gold"></param>
    public void SetGold(int gold)
    {
        // A value of 0 or less only activates the unit, without adding to it.
        if (gold <= 0)
        {
            m_gainGold.gameObject.SetActive(true);
            return;
        }

        m_gainGold.AddValue(gold);
    }

    /// <summary>
    /// 엘리트 포인트 세팅
    /// </summary>
    /// <param name="elite"></param>
    public void SetElitePoint(int elite)
    {
        if (elite <= 0)
        {
            m_gainElite.gameObject.SetActive(true);
            return;
        }

        m_gainElite.AddValue(elite);
    }

    /// <summary>
    /// 인벤 정보 세팅
    /// </summary>
    /// <param name="bagInfo"></param>
    public void SetBagInfo(string bagInfo)
    {
        m_lblBagInfo.text = bagInfo;
    }

    /// <summary>
    /// 팝업 닫기
    /// </summary>
    public void ClosePop()
    {
        A2X.Log("OnClickConfirm");
        OnClosePopup();
    }
}
