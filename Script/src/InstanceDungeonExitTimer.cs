/*
 * A countdown overlay that, when its countdown ends, asks the server to leave the instance
 * dungeon, while a static handle tracks the live instance.
 */
using UnityEngine;

public class InstanceDungeonExitTimer : A2X_CountDown
{
	public static InstanceDungeonExitTimer Inst = null;
	
	static public void Create()
	{
		NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/InstanceDungeonExitTimer", true );
	}

	void Awake()
	{
		Inst = this;

		// An open inventory-shortage popup is closed as soon as this timer appears.
		if( PopOpenFieldInvenShortage.Instance != null )
			PopOpenFieldInvenShortage.Instance.OnClosePopup();
	
		On_EndCountDown = OnCountDown;
	}

	void OnDestroy()
	{
		Inst = null;
	}

	void OnCountDown()
	{
		ClientNet.webSocket.REQ_InstanceDungeonExit();
	}
}
