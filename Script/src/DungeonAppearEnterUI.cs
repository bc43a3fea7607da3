/*
 * Turns the dungeon banner into a yes/no prompt for entering an instance dungeon. After the
 * in-animation, the prompt fades in and a countdown starts, and either button plays the
 * out-animation. When that animation ends, yes sends an enter request for the stored field id,
 * while no plays the battle-end fade-out. When the countdown runs out, it counts as no after half
 * a second.
 */
using UnityEngine;

public class DungeonAppearEnterUI : DungeonAppearUI
{
	public TweenAlpha m_twAlpha;

	public A2X_CountDown	m_CountDown;

	public int				m_Timer = 10;

	private int				m_FieldId;
	private bool			m_IsYes;

	public static bool ms_Reservation = false;
	public static RandomTile.FieldPortalData ms_PortalData;

	public static DungeonAppearEnterUI Create(string name, string mapName, int fieldId)
	{
		GameObject go	= NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/DungeonAppearEnter", true);
		var obj = go.GetComponent<DungeonAppearEnterUI>();
		obj.SetData(name, mapName);
		obj.SetFieldId(fieldId);
		return obj;
	}

	void Awake()
	{
		m_Animation.Play("DungeonAppear_In");
		var state = m_Animation["DungeonAppear_In"];
		m_CountDown.On_EndCountDown = OnEndTimer;
		m_CountDown.m_Timer = m_Timer;
		DelayedCall.delayCall(state.length, MessageInEnd);
	}

	void OnDestroy()
	{
		// Clearing the static reservation and portal data here ties their lifetime to this prompt.
		ms_Reservation = false;
		ms_PortalData = null;
	}

	void SetFieldId(int fieldID)
	{
		m_FieldId = fieldID;
	}

	protected override void MessageInEnd()
	{
		m_twAlpha.PlayForward(false);
		m_CountDown.Play();
	}

	protected override void MessageOutEnd()
	{
		if (m_IsYes == true) {
			// The request is sent only after the out-animation finishes, and base.MessageOutEnd
			// then destroys the prompt.
			ClientNet.webSocket.REQ_InstanceDungeonEnter( m_FieldId );
		} else {
			DungeonScene.Instance.PlayBattleEndFadeOut();
		}

		base.MessageOutEnd();
	}

	public void OnBtnYes()
	{
		MessageOut();
		m_IsYes = true;
		m_CountDown.Stop();
	}

	public void OnBtnNo()
	{
		MessageOut();
		m_IsYes = false;
		m_CountDown.Stop();
	}

	void OnEndTimer()
	{
		DelayedCall.delayCall( 0.5f, OnBtnNo );
	}
}
