/*
 * Startup scene. Start configures settings, frame rate, sleep and platform services, opens a
 * Branch session, waits until the NGUI UI camera is enabled, then fades into the Login scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;

public class SplashScene : Scene
{
	#region variables
	public GameObject BranchGo;
	private bool brunchInit				= false;
	#endregion
	
	#region Unity Functions
	
	IEnumerator Start()
	{
		GameSetting.Init();
		ClientNet.InitNet();
		TouchScreenKeyboard.hideInput		= true;
		// With vSyncCount at 0, Unity applies the targetFrameRate of 45.
		QualitySettings.vSyncCount			= 0;
		Application.targetFrameRate			= 45;
		
		MemoryWarningReciever.initialize ();
		Application.runInBackground			= true;
		Screen.sleepTimeout					= (int)SleepTimeout.NeverSleep;
		
		PlatformService.Instance.Init();
		LocalPush.ClearAllPush();

		// The scene change below does not wait for this callback.
		Branch.initSession(CBBranchInit);

		NGUIScene.ResetNGUI();
		while (true)
		{
			if (NGUIScene.IsUICameraEnabled)
				break;
			yield return null;
		}

		AutoResolution.ResolutionView();
		ResourceDB.ClearFlag();
		AutoFade.LoadLevel("Login", 0.5f, 0.5f, 0.5f, Color.white);
	}
	
	/// <summary>
	/// Sets brunchInit on every reply, and on error logs it and stops. Otherwise it replaces both
	/// parameters with the first referring objects and checks their metadata for two keys.
	/// </summary>
	private void CBBranchInit(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error)
	{
		brunchInit					= true;
		
		if (error != null) {
			A2X.Log("Brunch Init Error : " + error);
			return;
		}
		
		universalObject				= Branch.getFirstReferringBranchUniversalObject();
		linkProperties				= Branch.getFirstReferringBranchLinkProperties();

		if (universalObject != null && universalObject.metadata.ContainsKey("+is_first_session") && universalObject.metadata.ContainsKey("usn"))
		{
		}
	}

	#endregion
}
