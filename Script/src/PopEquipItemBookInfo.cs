/*
 * Shows a read-only info popup for an equipment item. Pop creates the popup, fills it through
 * SetData, optionally raises it above the caller, and returns it. SetData sets the icon, name and
 * description, plus localized category and stat captions chosen by the item's runtime type.
 */
using UnityEngine;

public class PopEquipItemBookInfo : A2X_PopupBase
{
	public EquipIcon    m_icon;
	public UILabel      m_lblTitle;
	public UILabel      m_lblDesc;
	public UILabel      m_lblMainStat;
	public UILabel      m_lblSubStat;
	public UILabel      m_lblItemCategory;

	public static PopEquipItemBookInfo Pop(EquipItemBase itm, MonoBehaviour under)
	{
		var pop = AddUI<PopEquipItemBookInfo>("Prefabs/In_Asset/NGUI/PartyManager/PopEquipItemBookInfo");
		pop.SetData(itm);

		if(under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
		}

		return pop;
	}

	void Start ()
	{

	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	// 아이템 정보 설정
	public void SetData(EquipItemBase itmInfo)
	{

		m_icon.SetData(itmInfo, "Normal");

		m_lblTitle.text = itmInfo.Name;

		// A job-only suffix in parentheses is appended only when the job id is set and translates
		// to a non-empty string.
		if(!string.IsNullOrEmpty(itmInfo.JobId))
		{
			var jobStr = UI_Utill.translateJob(itmInfo.JobId);
			if(!string.IsNullOrEmpty(jobStr))
			{
				m_lblTitle.text += "(" + UI_Utill.translateJob(itmInfo.JobId) + LM.Tr("KEY_OnlyForOne") + ")";
			}
		}

		m_lblDesc.text = itmInfo.Desc;
		// An item of any other type leaves the category label with its earlier text.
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

        // Weapons get the attack-power caption; every other type gets the armor caption, including
        // types not matched above.
        if (itmInfo is WeaponInfo)
        {
	        m_lblMainStat.text = LM.Tr("KEY_OffencePower");
        }
		else
		{
			m_lblMainStat.text = LM.Tr("KEY_EquipArmorDesc");
		}
		m_lblSubStat.text = LM.Tr("KEY_SubStatDesc");
		
	}
}
