/*
 * Loads the story prefab, fills it from an actor through SetData, and sets its panel depth one
 * above the given screen, or above the GUI root when none is given.
 */
using UnityEngine;

/// <summary>
/// A character's story text (the ally table's StoryDesc).
/// </summary>
public class PopStory : A2X_PopupBase
{
	public UILabel m_lblName;
	public UILabel m_lblStory;

	public static PopStory Pop(MonoBehaviour under, CActor actor)
	{
		PopStory pop = AddUI<PopStory>("Prefabs/In_Asset/NGUI/PartyManager/PopStory");
		if (pop == null)
			return null;
		pop.SetData(actor);
		UI_Utill.SetPanelDepthUp(under != null ? under.gameObject : NGUIScene.guiRoot, pop.gameObject, 1);
		return pop;
	}

	public void SetData(CActor actor)
	{
		// A null actor leaves both labels as the prefab set them.
		if (actor == null)
			return;
		// The name comes from the actor's status; the story is empty when the ally table has no
		// entry for its ID.
		AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(actor.Status.ID);
		if (m_lblName != null)
			m_lblName.text = actor.Status.NAME;
		if (m_lblStory != null)
			m_lblStory.text = info != null ? info.StoryDesc : string.Empty;
	}
}
