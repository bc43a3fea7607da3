using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a quest's scenario lines of one type ("Regen", "NPC", "Clear_Pre", "Clear_Town",
/// "List") line by line. Pop gives null when the quest has no such lines; closing dispatches
/// "PopScenarioScript destroy".
/// </summary>
public class PopScenarioScript : A2X_PopupBase
{
	public static PopScenarioScript instance = null;

	public UILabel m_lblName;
	public UILabel m_lblScript;

	private List<string> m_Lines = new List<string>();
	private int m_Index = 0;

	public static PopScenarioScript Pop(QuestInfo info, string type, string npcId = null)
	{
		if (info == null)
			return null;
		QuestDialogueInfo dialogue = info.GetDialogue(type);
		if (dialogue == null || dialogue.Scripts.Count == 0)
			return null;

		PopScenarioScript pop = AddUI<PopScenarioScript>("Prefabs/In_Asset/NGUI/Quest/PopScenarioScript");
		if (pop == null)
			return null;
		pop.SetData(dialogue, npcId);
		return pop;
	}

	void Awake()
	{
		instance = this;
	}

	public void SetData(QuestDialogueInfo dialogue, string npcId)
	{
		m_Lines = new List<string>(dialogue.Scripts);
		m_Index = 0;
		if (m_lblName != null)
		{
			NPC_Info npc = string.IsNullOrEmpty(npcId) ? null : NPC_Data.GetData(npcId.ToLower());
			m_lblName.text = npc != null ? npc.Name : string.Empty;
		}
		ShowLine();
	}

	private void ShowLine()
	{
		if (m_lblScript != null && m_Index < m_Lines.Count)
			m_lblScript.text = LocalizeManager.Translate(m_Lines[m_Index]);
	}

	/// <summary>
	/// Next line; after the last one the popup closes.
	/// </summary>
	public void OnClickNext()
	{
		m_Index++;
		if (m_Index >= m_Lines.Count)
			OnClosePopup();
		else
			ShowLine();
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
		OnClickNext();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == this)
			instance = null;
		EventManager.dispatchEvent("PopScenarioScript destroy");
	}
}
