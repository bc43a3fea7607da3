/*
 * Lets the player pick a character to preview a costume on. SetData filters the player hero and
 * the owned allies by the costume's HeroId, AllyId and Gender, sorts them and resets the list
 * view. The list view asks GetItemCount and UpdateList for rows. A click records the chosen
 * character and opens PopMyDetailInfo in costume mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

public class PopSelectChar : A2X_PopupBase {
	public CUIListView m_ListView;
	public static PopSelectChar m_Instance = null;
	
	/// <summary>
	/// Icon of the current choice; UpdateList moves it to a recycled icon that shows the same ID.
	/// </summary>
	CharInvenIcon m_selected = null;
	
	List<CAlly> m_HeroList = new List<CAlly>();
	
	/// <summary>
	/// ID of the chosen character, kept so the choice survives row recycling.
	/// </summary>
	string m_selectedId;
	CostumeInfo m_selectedCosInfo;
		
	public static PopSelectChar Pop(MonoBehaviour under = null) {
		PopSelectChar _ui = AddUI<PopSelectChar>("Prefabs/In_Asset/NGUI/Lobby/PopSelectChar");
		
		if(under != null)
			UI_Utill.SetPanelDepthUp(under.gameObject, _ui.gameObject, 1);
		
		return _ui;
	}
	
	void Awake () {
		// Callbacks are hooked before Init so the list view can ask for counts and rows when it
		// sets up.
		m_ListView.OnGetItemCount += GetItemCount;
		m_ListView.OnUpdateItem += UpdateList;
		
		m_ListView.Init();
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		m_Instance = null;
	}
	
	protected void UpdateList(int idx, GameObject listObj) {
		CharInvenIcon _invenIcon = listObj.GetComponent<CharInvenIcon>();
		
		CAlly _actor = m_HeroList[idx];
		
		_invenIcon.SetActor(_actor);
		
		// Only updated once something is already selected; before any click m_selected stays null.
		if(_invenIcon.GetActor().Status.ID == m_selectedId && m_selected != null) {
			m_selected = _invenIcon;
		}
	}
	
	public int GetItemCount() {
		return m_HeroList.Count;
	}
	
	public void SetData(CostumeInfo selectedCosInfo) {
		m_selectedCosInfo = selectedCosInfo;
		
		m_HeroList.Clear();
		// The player hero is listed only if the costume names no hero or names the player's own,
		// and names no ally.
		if (StringExtension.IsNullOrEmpty(selectedCosInfo.HeroId) || PlayerHeros.Player.Status.HERO_ID == selectedCosInfo.HeroId)
		{
			if (StringExtension.IsNullOrEmpty(selectedCosInfo.AllyId))
				m_HeroList.Add(PlayerHeros.Player);
		}
		
		for (int i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++) 
		{
			CAlly _actor = PlayerAllyCharacterList.AllyCharacterList[i];
			var _data = AllyCharacterData.GetData(_actor.Status.ID);
			
			// Collabo allies are skipped unless the costume names a specific ally.
			if (_data.CharacterId == "Collabo" && StringExtension.IsNullOrEmpty(selectedCosInfo.AllyId))
			{
				continue;
			}
			if (!StringExtension.IsNullOrEmpty(selectedCosInfo.AllyId) && _actor.Status.ID != selectedCosInfo.AllyId)
			{
				continue;
			}
			// Gender "None" accepts any gender; otherwise it must match exactly.
			if (selectedCosInfo.Gender != "None" && _actor.Feature.Gender != selectedCosInfo.Gender)
			{
				continue;
			}
			
			if(_actor != null)
				m_HeroList.Add(_actor);
		}
		
		// Sorted by grade, highest first, and by level within equal grades, e.g. grade 5 level 10
		// comes before grade 5 level 3.
		m_HeroList = m_HeroList.OrderByDescending((CAlly a) => { return a.Status.GRADE; }).ThenByDescending ((CAlly a) => { return a.Status.LV; }).ToList();		
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}
	
	public void OnClickItem() {
		// UIButton.current is the button being clicked, so this must run from a button event.
		m_selected = UIButton.current.GetComponent<CharInvenIcon>();
		m_selectedId = m_selected.GetActor().Status.ID;
		
		m_ListView.Refresh();
		
		// Static settings are set before Pop so the detail popup opens in costume mode with this
		// costume.
		PopMyDetailInfo.OpenType = "costume";
		PopMyDetailInfo.selectedCosInfo = m_selectedCosInfo;
		
		PopMyDetailInfo.Pop((CAlly)m_selected.GetActor(), gameObject, (pop) => {
		});
	}
}
