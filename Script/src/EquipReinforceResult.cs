/*
 * Shows a popup summarizing an equipment item after reinforcement: its icon, level and name, main
 * stat value, remaining reinforce count and any job restriction. Pop creates the popup from its
 * prefab and fills it through SetData, which also stores the close callback that OnClosePopup
 * runs.
 */
using System;
using UnityEngine;
using Dalsanex.Net.Constants;

public class EquipReinforceResult : A2X_PopupBase
{
    public EquipIcon m_icon;
    public UILabel m_lblTitle;
    public UILabel m_lblMainStat;
    public UILabel m_lblCount;
    public UILabel m_lblJob;

    [HideInInspector]
    public EquipInvenItem m_item;
    private System.Action m_onClose;

    public static EquipReinforceResult Pop( EquipInvenItem itm, System.Action onClose)
    {
        EquipReinforceResult popup = A2X_UI_Base.AddUI<EquipReinforceResult>("Prefabs/In_Asset/NGUI/_BaseObj/EquipReinforceResult",true);        
        popup.SetData(itm, onClose);
        return popup;
    }
    // Use this for initialization
    void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnClickDimmed(GameObject kBtn)
    {
        // dimmed를 눌러서 닫는 팝업이 아닌 경우는 무시한다.
        if (m_goDimmed)
        {
            OnClosePopup();
        }
    }

    public override void OnClosePopup()
    {
        A2X.Log("EquipReinforceResult :: OnClosePopup");
        // Unity defers Destroy to the end of the frame, so the callback below still runs while the
        // popup exists.
        Destroy(gameObject);
        if (m_onClose != null)
            m_onClose();
    }

    public void SetData(EquipInvenItem itm, System.Action onClose)
    {
        m_onClose = onClose;
        m_item = itm;

        // A null item leaves every label as it is in the prefab.
        if (m_item != null)
        {
            EquipItemBase itemBase = (EquipItemBase)m_item.GetStaticInfo();
            m_icon.SetData(itm);
            
            // Title + Lv
            m_lblTitle.text = string.Empty;
            // Level 0 shows only the name; level 5 shows +5, a space, then the name.
            if( itm.ItemLv >0 )
                m_lblTitle.text = "+"+itm.ItemLv + " ";

            // The next labels show the main stat's KEY_ translation with its value, then the
            // remaining count as ReinforceMaxCount minus ReinforceCount, so 10 and 3 give 7.
            m_lblTitle.text += itemBase.Name;

            // type, stat
            m_lblMainStat.text = LM.Tr("KEY_" + itm.MainStat.ToString()) + " " + itm.Stats[itm.MainStat].ToString();

            // remain count
            m_lblCount.text = LM.Tr("KEY_RemainReinforceCount") + " " + (itm.ReinforceMaxCount - itm.ReinforceCount);
            // OnlyOne Job
            if (string.IsNullOrEmpty(itemBase.JobId))
                m_lblJob.text = string.Empty;
            else
            {
                // A job label appears only when JobId is set and translates to a non-empty string,
                // followed by the KEY_OnlyForOne text.
                string jobTr = UI_Utill.translateJob(itemBase.JobId);

                if (string.IsNullOrEmpty(jobTr))
                    m_lblJob.text = string.Empty;
                else
                    m_lblJob.text = UI_Utill.translateJob(itemBase.JobId) + LM.Tr("KEY_OnlyForOne");
            }
        }
    }
}
