/*
 * Shows a timed banner announcing that a dungeon appeared, with different wording when the named
 * character is the player. Each banner plays an in-animation, waits three seconds, plays an
 * out-animation and destroys itself. Subclasses can override the step at the end of each phase.
 */
using UnityEngine;

public class DungeonAppearUI : MonoBehaviour
{
	public UILabel m_Msg;

	public Animation m_Animation;

	private static DungeonAppearUI[] ms_UIs = new DungeonAppearUI[3];

	public static void Create(string name, string mapName)
	{
		GameObject go	= NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/DungeonAppear", true);
		var obj = go.GetComponent<DungeonAppearUI>();
		obj.SetData(name, mapName);
	}

	void Awake()
	{
	//100픽셀씩 내려가서 표시하게 한다.
		for (int i = 0; i < ms_UIs.Length; i++) {
			// Only three slots exist. Slot index i shifts the banner down i times 100, so the
			// third banner sits 200 lower, and a fourth banner finds no free slot and keeps its
			// original position.
			if (ms_UIs[i] == null) {
				ms_UIs[i] = this;
				transform.localPosition += Vector3.down * (i * 100);
				break;
			}
		}		

		m_Animation	= GetComponent<Animation>();
		m_Animation.Play("DungeonAppear_In");
		var state = m_Animation["DungeonAppear_In"];
		DelayedCall.delayCall(state.length, MessageInEnd);
	}

	void OnDestroy()
	{
	//없애면서 자리를 비워준다.
		for (int i = 0; i < ms_UIs.Length; i++) {
			if (ms_UIs[i] == this) {
				ms_UIs[i] = null;
				break;
			}
		}		
	}

	public void SetData(string name, string mapName)
	{
		if (name == PlayerHeros.Player.Status.NAME) {
			m_Msg.text = LocalizeManager.Translate("KEY_DungeonAppearMsg2", mapName);
		} else {
			m_Msg.text = LocalizeManager.Translate("KEY_DungeonAppearMsg", name, mapName);
		}
	}

	protected virtual void MessageInEnd()
	{
		DelayedCall.delayCall( 3, MessageOut );
	}

	protected void MessageOut()
	{
		// If the Animation is already gone, the end step runs at once instead of waiting for the
		// out clip.
		if (UI_Utill.IsDestroyed(m_Animation) == false) {
			m_Animation.Play("DungeonAppear_Out");
			var state = m_Animation["DungeonAppear_Out"];
			DelayedCall.delayCall(state.length, MessageOutEnd);
		} else {
			MessageOutEnd();
		}
	}

	protected virtual void MessageOutEnd()
	{
		Destroy(gameObject);
	}
}
