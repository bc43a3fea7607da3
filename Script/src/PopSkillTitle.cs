/*
 * Keeps at most one skill title on screen. Pop builds it on first use, and later calls only change
 * its label. The small notice stays faded out for as long as the title exists.
 */
using UnityEngine;

public class PopSkillTitle : MonoBehaviour
{
	public static PopSkillTitle Instance = null;

	public static PopSkillTitle Pop( string msg, MonoBehaviour under )
	{
		if( Instance == null )
		{
			GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/PopSkillTitle", true);
			Instance = go.GetComponent<PopSkillTitle>();

			// Depth is set only when the title is first created, so an under argument passed on a
			// later call has no effect.
			if( under == null )
			{
				UI_Utill.SetPanelDepthUp( NGUIScene.guiRoot, Instance.gameObject, 1, true );
			}
			else
			{
				UI_Utill.SetPanelDepthUp( under.gameObject, Instance.gameObject, 1, true );
			}
		}

		UILabel lbl = Instance.gameObject.GetComponentInChildren<UILabel>();
		lbl.text = msg;
		return Instance;
	}

	void Awake()
	{
		if( popSmallNotice.Instance != null )
			popSmallNotice.Instance.SetAlpha( 0f );
	}

	void OnDestroy()
	{
		Instance = null;

		if( popSmallNotice.Instance != null )
			popSmallNotice.Instance.SetAlpha( 1f );
	}

	static public void Close()
	{
		if( Instance != null )
			Destroy( Instance.gameObject );
		Instance = null;
	}
}
