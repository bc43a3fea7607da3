/*
 * Shows a boss title popup whose panel depth is set one step above the given owner, or above the
 * GUI root when no owner is given; the back key does not close it.
 */
using UnityEngine;

public class PopBossTitle : A2X_PopupBase
{
	public UILabel m_lblTitle;
	public static PopBossTitle Pop( string title, MonoBehaviour goUnder = null )
	{
		PopBossTitle res = AddUI<PopBossTitle>("Prefabs/In_Asset/UI/Dungeon/PopBossTitle", true);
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
	}
}
