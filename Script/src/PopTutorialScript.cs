using UnityEngine;

/// <summary>
/// A tutorial step's lines in a speech box (the lines of the player's language from the action's
/// meta); a tap goes on to the tutorial's next step (the CloseScript step closes it).
/// </summary>
public class PopTutorialScript : A2X_PopupBase
{
	public static PopTutorialScript instance = null;

	public UILabel m_lblScript;
	public UILabel m_lblName;

	public static PopTutorialScript Pop(TutorialAction act)
	{
		PopTutorialScript pop = instance;
		if (pop == null)
			pop = AddUI<PopTutorialScript>("Prefabs/In_Asset/NGUI/_BaseObj/PopTutorialScript");
		if (pop == null)
			return null;
		pop.SetData(act);
		UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
		return pop;
	}

	void Awake()
	{
		UseBackKey = false;
		instance = this;
	}

	public void SetData(TutorialAction act)
	{
		if (act == null)
			return;
		if (m_lblScript != null)
			m_lblScript.text = TutorialManager.GetLines(act.meta);
		if (m_lblName != null && act.meta != null && act.meta.ContainsKey("Name"))
			m_lblName.text = LocalizeManager.Translate(act.meta.GetString("Name"));
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
		EventManager.dispatchEvent("touchTutorialScript");
	}

	public override void OnClosePopup()
	{
		Destroy(gameObject);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == this)
			instance = null;
		EventManager.dispatchEvent("PopTutorialScript destroy");
	}
}
