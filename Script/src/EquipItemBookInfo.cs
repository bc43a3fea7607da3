/*
 * Fills an item-encyclopedia panel from one EquipItemBase: the icon, the name with an optional job
 * restriction, the description, and localized category and stat captions chosen by the item's
 * subtype. Each widget reference is optional and is skipped when unassigned.
 */
using UnityEngine;
using System;

public class EquipItemBookInfo : MonoBehaviour {

    public EquipIcon m_icon;

    public UILabel m_lblTitle;
    public UILabel m_lblDesc;
    public UILabel m_lblMainStat;
    public UILabel m_lblSubStat;
    public UILabel m_lblItemCategory;

    void Start()
    {

    }

    void OnDestroy()
    {
    }


    public void SetData(EquipItemBase itmInfo)
    {
        if (m_icon != null)
        {
            m_icon.SetData(itmInfo, "Normal");
        }

        if (m_lblTitle != null)
        {
            m_lblTitle.text = itmInfo.Name;

            // When a job id has a non-empty translation, the title becomes name(job +
            // KEY_OnlyForOne text).
            if(!String.IsNullOrEmpty(itmInfo.JobId))
            {
                string jobname = UI_Utill.translateJob(itmInfo.JobId);
                if (!String.IsNullOrEmpty(jobname))
                {
                    m_lblTitle.text += "(" + UI_Utill.translateJob(itmInfo.JobId) +LM.Tr("KEY_OnlyForOne")+ ")";
                }
            }
        }

        if (m_lblDesc != null)
        {
            m_lblDesc.text = itmInfo.Desc;
        }

        if(m_lblItemCategory != null)
        {
            // Item types other than these three leave the category label with whatever text it
            // already had.
            if(itmInfo is WeaponInfo)
            {
                m_lblItemCategory.text = LM.Tr("KEY_WeaponDesc");
            }
            else if(itmInfo is ArmorInfo)
            {
                m_lblItemCategory.text = LM.Tr("KEY_ArmorDesc");
            }
            else if(itmInfo is AccessoryInfo)
            {
                m_lblItemCategory.text = LM.Tr("KEY_AccessoryDesc");
            }
        }

        if(m_lblMainStat != null)
        {
            // Every non-weapon item gets the armor caption, not just ArmorInfo.
            if (itmInfo is WeaponInfo)
            {
                m_lblMainStat.text = LM.Tr("KEY_OffencePower");
            }
            else
            {
                m_lblMainStat.text = LM.Tr("KEY_EquipArmorDesc");
            }
        }

        if(m_lblSubStat != null)
        {
            m_lblSubStat.text = LM.Tr("KEY_SubStatDesc");
        }
    }



}
