/*
 * Shows a dungeon title popup stacked one depth step above the given owner or the GUI root, and
 * the back key does not close it.
 */
using UnityEngine;

public class PopDungeonTitle : A2X_PopupBase
{
	public UILabel m_lblTitle;
	public static PopDungeonTitle Pop( string title, MonoBehaviour goUnder = null )
	{
		PopDungeonTitle res = AddUI<PopDungeonTitle>("Prefabs/In_Asset/UI/Dungeon/PopDungeonTitle", true);
		res.m_lblTitle.text = title;

		if( goUnder != null )
		{
			UI_Utill.SetPanelDepthUp(goUnder.gameObject, res.gameObject, 1, true);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, res.gameObject, 1, true);
		}
		return res;
	}

	void Awake()
	{
		UseBackKey = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Announces its teardown through the event manager so listeners can react after the title
		// closes.
		EventManager.dispatchEvent("PopDungeonTitle destroy", null);
	}
}
