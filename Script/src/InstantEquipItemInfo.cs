/*
 * Shows one shared popup describing an equipment inventory item: its enhancement level and name,
 * remaining reinforce count, and its main and secondary stats. Pop creates the instance on first
 * use, fills it through SetData, optionally raises its panel depth above another UI, and places it
 * beside the mouse with vertical clamping. Hide deactivates that instance instead of destroying
 * it.
 */
using UnityEngine;

using Constants = Dalsanex.Net.Constants;

public class InstantEquipItemInfo : InstantEquipItemInfoNoStat
{
	public UIGrid m_statTitles;
	public UIGrid m_stats;

	public UILabel m_lblCount;

	[HideInInspector]
	public EquipInvenItem m_item = null;

	/// <summary>
	/// Created lazily by Pop and reused on every later call.
	/// </summary>
	public static InstantEquipItemInfo _inst = null;

	public static InstantEquipItemInfo Pop(EquipInvenItem itm, MonoBehaviour clickedUi, MonoBehaviour under)
	{
		if(_inst == null)
		{
			_inst = A2X_UI_Base.AddUI<InstantEquipItemInfo>("Prefabs/In_Asset/NGUI/PartyManager/InstantEquipItemInfo");
		}
		_inst.gameObject.SetActive(true);
		_inst.SetData(itm);

		if(under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, _inst.gameObject, 1);
		}

		if(clickedUi != null)
		{
			Vector3 mPos = Vector3.zero;
			mPos = UI_Utill.GetMouseScreenPos();

			Vector3 pos = _inst.transform.localPosition;

			// A cursor on the right half puts the popup to its left, otherwise to its right; e.g.
			// mouse x 300 with clicked scale 1 gives 300 - 190 - 65 = 45.
			if(mPos.x > 0)
			{
				pos.x = mPos.x - 190 - 65 * clickedUi.transform.localScale.x;
			}
			else
			{
				pos.x = mPos.x + 190 + 65 * clickedUi.transform.localScale.x;
			}

			// Keeps the background inside ±360; e.g. height 400 (half 200) at mouse y 250 gives
			// upper 450 > 360, so pos.y becomes 160.
			float screenHalf = 360;

			float half = _inst._sprBg.height / 2;
			float upperY = mPos.y + half;
			float lowerY = mPos.y - half;
			pos.y = mPos.y;
			if(upperY > screenHalf)
			{
				pos.y = screenHalf - half;
			}
			if(lowerY < -screenHalf)
			{
				pos.y = -screenHalf + half;
			}

			_inst.transform.localPosition = pos;	
		}
		return _inst;
	}

	public static void Hide()
	{
		if(_inst != null)
		{
			_inst.gameObject.SetActive(false);
		}
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
	}

	public static string MakeStatString(string stat, Constants.StatTypes type)
	{
		// Only these stat types get a "%" suffix.
		if(type == Constants.StatTypes.CriDamage
			|| type == Constants.StatTypes.Critical
			|| type == Constants.StatTypes.Evade
			|| type == Constants.StatTypes.ResistCriticalPercent
			|| type == Constants.StatTypes.Resistance
			|| type == Constants.StatTypes.AttackRate
			|| type == Constants.StatTypes.DecreaseDamageRatePercent
			|| type == Constants.StatTypes.ReflectPercent)
		{
			return stat + "%";
		}
		return stat;
	}

	public void SetData(EquipInvenItem itm)
	{
		m_item = itm;
		EquipItemBase ii = (EquipItemBase)m_item.GetStaticInfo();
		SetData(ii, itm.Quality.ToString());
		m_lblTitle.text = string.Empty;
		if(itm.ItemLv > 0)
		{
			m_lblTitle.text = "+" + itm.ItemLv + " ";
		}
		m_lblTitle.text +=  ii.Name;
		m_lblCount.text = LM.Tr("KEY_RemainReinforceCount") + " " + (itm.ReinforceMaxCount - itm.ReinforceCount);
		

		// Every row is hidden first so rows from a previously shown item do not linger.
		var statTitleTs = m_statTitles.GetChildList();
		for(int i = 0; i < statTitleTs.Count; ++i)
			statTitleTs[i].gameObject.SetActive(false);
		var statTs = m_stats.GetChildList();
		for(int i = 0; i < statTs.Count; ++i)
			statTs[i].gameObject.SetActive(false);
		UILabel statTitle = statTitleTs[0].GetComponent<UILabel>();
		UILabel stat = statTs[0].GetComponent<UILabel>();
		statTitle.gameObject.SetActive(true);
		stat.gameObject.SetActive(true);
		statTitle.text = LM.Tr("KEY_" + itm.MainStat.ToString());
		stat.text = MakeStatString(itm.Stats[itm.MainStat].ToString(), itm.MainStat);
	
		// Row 0 holds the main stat; the others fill rows from 1 in enumeration order, so each
		// grid needs a child per stat.
		int idx = 1;
		foreach(var i in itm.Stats.Stats)
		{
			if(itm.MainStat == i.Key)
				continue;
			statTitleTs[idx].gameObject.SetActive(true);
			statTs[idx].gameObject.SetActive(true);
			statTitle = statTitleTs[idx].GetComponent<UILabel>();
			stat = statTs[idx].GetComponent<UILabel>();
			statTitle.text = LM.Tr("KEY_" + i.Key.ToString());
			stat.text = MakeStatString(((int)i.Value.Value).ToString(), i.Key);
			++idx;
		}
	}
}
