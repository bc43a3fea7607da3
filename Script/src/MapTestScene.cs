/*
 * Test scene: once assets are ready, it finds "TestMap", moves down to its first child if it has
 * one, then spawns the player and starts control and the camera from SceneMain's settings.
 */
using UnityEngine;
using System;
using fastJSON;

public class MapTestScene : Scene
{
	#region Variables

	public static GameObject _lobyySceneRoot	= null;

	#endregion

	#region Unity Functions

	private void Awake()
	{
		Initialize();
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		A2X.Log("LobbyPomeloDisconnect!!! ");
		// Clears the static map root whenever the component is disabled.
		_lobyySceneRoot = null;
	}

	#endregion
	
	#region Scene Functions

	public override void SceneStart(Action onInitEnd = null)
	{
		// Awake also calls Initialize, so calling this runs initialization a second time.
		Initialize( onInitEnd );
	}
	
	protected override void InitScene(Action onInitEnd = null)
	{
		// Needs an active object named "TestMap" and one named "SceneMain".
		_lobyySceneRoot = GameObject.Find("TestMap");
		
		if (_lobyySceneRoot.transform.childCount > 0)
		{
			_lobyySceneRoot = _lobyySceneRoot.transform.GetChild(0).gameObject;
		}
		
		PlayerHeros.Prepare();
		PlayerHeros.Player.SetActive(true);
		
		PlayerControlManager.onTarget = PlayerHeros.Player;
		PlayerControlManager.StartControl();
		SceneSetting sSetting = GameObject.Find("SceneMain").GetComponent<SceneSetting>();
		PlayerControlManager.StartCameraView(sSetting);
		
		if( onInitEnd != null )
		{
			onInitEnd();
		}
	}
	
	#endregion
}
