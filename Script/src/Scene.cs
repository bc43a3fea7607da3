/*
 * Base class for scenes. Initialize starts a download, then calls InitScene at once if assets are
 * loaded, or else from a coroutine that polls every frame. Subclasses override InitScene and the
 * wait. On pause or quit it saves chat and schedules local pushes, and on resume it clears them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Scene : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Defaults to true; LoginScene sets it to false.
	/// </summary>
	public static bool IsLoadSceneDirect = true;

	#endregion

	#region Unity Functions
	#endregion
	
	#region Scene Functions

	public void Initialize(Action onInitEnd = null)
	{
		// Called every time, even when assets are already loaded.
		ResourceDB.Download();
		if (!ResourceDB.IsLoadedAssets)
		{
			StartCoroutine(WaitForAssetDownload(onInitEnd));
		}
		else
		{
			InitScene(onInitEnd);
		}
	}
	
	public virtual void SceneStart(Action onInitEnd = null)
	{
	}
	
	public void InitData()
	{
		GameSetting.Init();
		AutoResolution.ResolutionView();
		NGUIScene.ResetNGUI();

		ClientNet.InitNet();
		WebSocket.ResetPacketWaiting();
	}
	
	protected virtual IEnumerator WaitForAssetDownload(Action onInitEnd = null)
	{
		while (true)
		{
			if (ResourceDB.IsLoadedAssets)
			{
				InitScene(onInitEnd);
				break;
			}
			
			yield return null;
		}
	}
	
	protected virtual void InitScene(Action onInitEnd = null)
	{
		if (onInitEnd != null)
		{
			onInitEnd();
		}
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (ChatManager.ms_ChatDataList.Count > 0)
			{
				ChatManager.SavedChattingMessage();
			}
			LocalPush.SetPush();
		}
		else
		{
			LocalPush.ClearAllPush();
		}
	}

	void OnApplicationQuit()
	{
		if (ChatManager.ms_ChatDataList.Count > 0)
		{
			ChatManager.SavedChattingMessage();
		}
		LocalPush.SetPush();
	}

	public virtual void OnOpen()
	{
		
	}
	
	#endregion
}
