/*
 * Runs the client's startup load and then serves assets from the loaded bundles. Download starts
 * InitAssetAndDownload, which fetches the service URL from the init server and then the version
 * info. Next it loads the table data, from an encrypted local copy or a fresh download, and reads
 * the bundle control file. Last, it downloads or loads each listed asset bundle. The loading
 * stages share the static curValue, maxValue, DataPrgs and LoadingMsg to drive the loading screen,
 * while wwwError and startDowndLoad control failures and repeated starts. Once both loaded flags
 * are true, the static getters hand out prefabs, textures, audio and instances from the bundle
 * manager, with Resources-based helpers alongside.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Dbg = A2X;

using fastJSON;



/// <summary>
/// A singleton component, so its coroutines all run on one instance, and StopAllCoroutines on it
/// cancels whichever load stage is running.
/// </summary>
public class ResourceDB : MonoSingleton<ResourceDB>
{
	/// <summary>
	/// Stays null until CheckDownloadAsset or DownloadOrLoadAssetBundle assigns it;
	/// IsPreparedAssets returns false while it is null.
	/// </summary>
	private static AssetBundleManager assetBundleManager;
	/// <summary>
	/// Holds the raw control-file text from ReadBundleControlsData. DownLoadAssetBundle saves it
	/// under "v_file" only after every bundle succeeds, so the next start compares against the last
	/// control file that finished loading.
	/// </summary>
	public string bundleStr = string.Empty;
	
	/// <summary>
	/// Set by OnApplicationQuit; every instantiate helper below refuses to create objects once it
	/// is true.
	/// </summary>
	static bool ms_IsApplicationQuit = false;

	/// <summary>
	/// Assigned in Awake. It is the cached copy of the table data that ReadGameContentsData reads
	/// and DownLoadGameData writes.
	/// </summary>
	public static string ms_LocalJsonPath = string.Empty;

	bool loadedAssets;
	bool loadedGameData;
	/// <summary>
	/// Shared progress counters. Each stage resets them: game data uses a percentage out of 100,
	/// while table and bundle stages count items from 1 up to the item count.
	/// </summary>
	static float curValue = 0f;
	static float maxValue = 1f;

	/// <summary>
	/// Progress from 0 to 1 of the bundle request in flight, added to the finished-item count in
	/// LoadingPrgs.
	/// </summary>
	public static float DataPrgs = 0.0f;
	
	public static string LoadingMsg = string.Empty;

	/// <summary>
	/// Also true when the player is not in play mode, so helpers refuse to instantiate outside of
	/// play.
	/// </summary>
	public static bool IsApplicationQuit{get{return ms_IsApplicationQuit || (Application.isPlaying == false);}}

	public static bool IsLoadedFinish
	{
		get
		{
			return IsLoadedAssets && IsLoadedGameData;
		}
	}

	public static bool IsLoadedAssets
	{
		get
		{
			// isDestroyed is checked first, so reads during teardown return false instead of
			// touching the singleton.
			if (isDestroyed() == false)
				return instance.loadedAssets;
			return false;
		}

		set
		{
			if (isDestroyed() == false)
				instance.loadedAssets = value;
		}
	}

	public static bool IsLoadedGameData
	{
		get
		{
			if (isDestroyed() == false)
				return instance.loadedGameData;
			return false;
		}
	}

	public static float LoadingPrgs
	{
		get
		{
			// Item stages start curValue at 1, so subtracting 1 gives the finished count and
			// DataPrgs adds the partial item. With maxValue 4, curValue 3 and DataPrgs 0.5, the
			// result is (2 + 0.5) / 4 = 0.625. Right after Download, maxValue is 0, so -1 / 0
			// gives negative infinity, which Clamp01 turns into 0.
			float value = (curValue -1 + DataPrgs) / maxValue;
			return Mathf.Clamp01(value);
		}
	}

	public static string LoadingPrgsPage
	{
		get
		{
			// Gives text such as "3 / 10", which ReadGameContents puts into LoadingMsg.
			return curValue.ToString() + " / " + maxValue;
		}
	}
	/// <summary>
	/// Number and CRC of the server's table data from GetAssetBundleVersion. ReadGameContentsData
	/// compares them with the values stored in prefs to decide whether to download.
	/// </summary>
	private int nClient_Game_Data_Number = 0;
	private string Client_game_data_crc = string.Empty;


	/// <summary>
	/// Counts the retry taps in On_Retry. Each failure path resets it to 0 before showing the first
	/// retry dialog.
	/// </summary>
	int retry_count = 0;

	/// <summary>
	/// Reset by Download and set by DownloadOrLoadAssetBundle. A non-empty value ends
	/// InitAssetAndDownload and DownLoadAssetBundle.
	/// </summary>
	static string wwwError = string.Empty;

	/// <summary>
	/// Clearing both flags and the start flag makes the next Download run every stage again.
	/// </summary>
	public static void ClearFlag()
	{
		instance.loadedAssets = false;
		instance.loadedGameData = false;
		startDowndLoad = false;
	}

	protected override void Awake()
	{
		ms_LocalJsonPath = Application.temporaryCachePath + "/client_game_data.json";

		// Routes the UI helper's texture lookups to the bundle getter below, and its unloads to
		// Resources.UnloadAsset.
		A2X_NGUI_Utill.GetTextureData = GetTextureData;
		A2X_NGUI_Utill.UnloadAsset = Resources.UnloadAsset;

		base.Awake();

		loadedGameData = false;
		// Goes through the property, which writes the field only while the singleton is not
		// destroyed.
		IsLoadedAssets = false;

		AssetBundleManager.InitBundleURL();
	}

	/// <summary>
	/// Blocks a second Download while a chain is running. It is cleared at the end of
	/// InitAssetAndDownload, by ClearFlag and by On_Retry, because StopAllCoroutines skips the
	/// clear at the end of the chain.
	/// </summary>
	static bool startDowndLoad = false;
	public static void Download()
	{
		if(startDowndLoad)
		{
			return;
		}
		// A maxValue of 0 makes LoadingPrgs report 0 until a stage sets its own range.
		maxValue = 0f;
		curValue = 0f;
		DataPrgs = 0.0f;
		LoadingMsg = string.Empty;
		startDowndLoad = true;
		wwwError = string.Empty;
		instance.StartCoroutine(instance.InitAssetAndDownload("Start"));
	}

	private IEnumerator InitAssetAndDownload(string loadType)
	{
		A2X.Log("InitAssetAndDownload start");

		// Once eGetBaseWebUrl has set BaseURL, later runs skip this step.
		if (StringExtension.IsNullOrEmpty(ClientNet.webServer.BaseURL))
		{
			bool isGetUrl = false;
			A2X.Log("InitAssetAndDownload GetBaseWebUrl");
			// For "net" and "server", GetBaseWebUrl stops every coroutine on this component before
			// calling this handler. That ends this waiting run, and the handler starts a fresh
			// one. For "update", nothing restarts and the application quits.
			GetBaseWebUrl( ()=> {
					isGetUrl = true;
				}
			, (error) => {
					A2X.Log("GetBaseWebUrl error " + error);
					if(error == "net") 
					{
						StartCoroutine(instance.InitAssetAndDownload(loadType));
					}
					else if(error == "server")
					{
						StartCoroutine(instance.InitAssetAndDownload(loadType));
					}
					else if(error == "update")
					{
					}
				}
			);
			// Polls each frame until onComplete sets the flag.
			while(!isGetUrl)
			{
				yield return true;
			}
		}
		
		if (wwwError != string.Empty)
		{
			A2X.LogError("GetBaseWebUrl error " + wwwError);
			yield break;
		}
		
		// An empty static-data URL means the version info has not been fetched yet.
		// GetAssetBundleVersion fills it along with PatchURL, which the later stages need.
		if (StringExtension.IsNullOrEmpty(WebServer.ClientStaticDataUrl))
		{
			A2X.Log("InitAssetAndDownload GetAssetBundleVersion");
			yield return StartCoroutine(GetAssetBundleVersion());
		}

		// Each flag skips a stage that has already finished, so a rerun after a partial failure
		// only redoes the missing part.
		if (IsLoadedGameData == false)
		{
			A2X.Log("InitAssetAndDownload ReadGameContentsData");
			yield return StartCoroutine(ReadGameContentsData());
		}

		if (IsLoadedAssets == false)
		{
			A2X.Log("InitAssetAndDownload ReadBundleControlsData");
			yield return StartCoroutine(ReadBundleControlsData());
			
			A2X.Log("InitAssetAndDownload CheckDownloadAsset");
			// When bundles need downloading, CheckDownloadAsset returns once the confirm dialog is
			// shown. The downloads then run from the dialog callback after this chain has already
			// cleared startDowndLoad.
			yield return StartCoroutine(CheckDownloadAsset(loadType));
		}

		startDowndLoad = false;

		if (wwwError != string.Empty)
		{
			A2X.LogError("GetBaseWebUrl error " + wwwError);
			StartCoroutine(NetworkNotReachable());
			yield break;
		}

	}

	void OnGoMarket(object obj)
	{
	}

	/// <summary>
	/// Runs only while BaseURL is empty. For "net" and "server" it shows a dialog whose OK stops
	/// all coroutines here and then forwards the code. For "update" it forwards the code after 0.2
	/// s and quits the application.
	/// </summary>
	public void GetBaseWebUrl(Action onComplete, Action<string> onError = null)
	{
		if (StringExtension.IsNullOrEmpty(ClientNet.webServer.BaseURL))
		{
			StartCoroutine(eGetBaseWebUrl(onComplete, (error) =>
				{
					if(error == "net") 
					{
						PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Resolve_Server"), PopTitleMsgBox.MT_OK,
							(obj)=>{
								StopAllCoroutines();
								if(onError != null)
									onError(error);
							});
					}
					else if(error == "server")
					{
						PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Resolve_Server"), PopTitleMsgBox.MT_OK,
							(obj)=>{
								StopAllCoroutines();
								if(onError != null)
									onError(error);
							});
					}
					else if(error == "update")
					{
						DelayedCall.delayCall(0.2f, () => {
							if(onError != null)
								onError(error);
							UI_Utill.ApplicationQuit();
						});
					}
				})
			);
		}
	}

	/// <summary>
	/// Posts the OS and the build date to versionCheck and expects JSON with an rcode and a data
	/// object.
	/// </summary>
	private IEnumerator eGetBaseWebUrl(Action onComplete, Action<string> onError)
	{
		if (ClientNet.IsInternetReachability == false && onError != null)
		{
			onError("net");
		}
		
		WWWForm form = new WWWForm();
		form.AddField("os", "android");
		form.AddField("version", EditedBuildOption.ApkBuildDate);
		
		WWW www = new WWW(GameSetting.ConnectInitURL + "/system/versionCheck", form);
		A2X.Log(":: " + GameSetting.ConnectInitURL);
		yield return www;
		
		if (www.isDone)
		{
			// A transport error is reported as "net", which leads to the resolve-server dialog.
			if (string.IsNullOrEmpty(www.error) == false)
			{	
				A2X.LogError(string.Format("[{0}] {1}", GameSetting.ConnectInitURL, www.error));

				if (onError != null)
				{
					onError("net");
				}
				
				yield break;
			}

			Debug.Log(www.text);
			JsonData json = (JsonData)JSON.Parse(www.text);

			if (json.ContainsKey("rcode"))
			{
				int rCode = (int)json["rcode"];
				if (rCode == 0)
				{
					if (json.ContainsKey("data"))
					{
						json = json["data"] as JsonData;
						// When the store flag is set, a dialog without a close button appears. Its
						// OK opens store_url and reports "update", and onComplete is not called.
						if(json.ContainsKey("is_store_update"))
						{
							bool goStore = json.GetBool("is_store_update");
							if(goStore)
							{
								var pop = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_Low_Version"), PopTitleMsgBox.MT_OK,
									(o)=>{
										string url = json.GetString("store_url");
										Application.OpenURL(url);
										if(onError != null)
											onError("update");
									});
								pop.ShowCloseButn(false);
								yield break;
							}
						}

						// These are read only when rcode is 0 and no store update is needed.
						// Setting BaseURL here is what lets later runs skip this request.
						GameSetting.ServiceType = json.GetString("service_type");
						GameSetting.ConnectWebURL = json.GetString("service_url");
						GameSetting.MyExternalIP = json.GetString("ip");
						A2X.LogWarning(GameSetting.ConnectWebURL);
						ClientNet.webServer.BaseURL = GameSetting.ConnectWebURL;

						// Matching one of these external IPs, or a service URL that contains this
						// prefix, turns on logging and the debug logger.
						if((GameSetting.MyExternalIP == "203.0.113.10") || (GameSetting.MyExternalIP == "203.0.113.11") || (GameSetting.ConnectWebURL.Contains("192.168.0")))
						{
                            A2X.SetLog(true);
                            PopDebug.SetLogger();
						}

						if(onComplete != null)
						{
							onComplete();
						}
					}
					else
					{
						// An rcode of 0 without a data object is treated the same as a server
						// error.
						PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Resolve_Server"), "MT_OK");
						if(onError != null)
							onError("server");
					}
				}
				else
				{
					PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Resolve_Server"), "MT_OK");
					if(onError != null)
						onError("server");
				}
			}
		}
	}

	public IEnumerator GetAssetBundleVersion()
	{
		bool bGetBundleNumber = false;

		// The flag is set only when rcode is 0. Any other result stops the load and offers a
		// retry.
		ClientNet.webServer.REQ_GetServerData((rcode, data) => 
			{
				if (rcode == 0)
				{
					AssetBundleManager.PatchURL = data.GetString("asset_bundle_cdn");
					// These fields feed ReadGameContentsData and DownLoadGameData, and PatchURL
					// feeds GetUrl and ReadBundleControlsData.
					nClient_Game_Data_Number = data.GetInt("game_data_number");
					Client_game_data_crc = data.GetString("game_data_crc");
					WebServer.ClientStaticDataUrl = data.GetString("game_data_cdn");
					bGetBundleNumber = true;
				}
				else
				{
					// This stops the waiting loop below and InitAssetAndDownload too, so the load
					// only resumes through the retry dialog.
					StopAllCoroutines();
					retry_count = 0;
					StartCoroutine(NetworkNotReachable());
				}
			}
		);
		while (!bGetBundleNumber)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits half a second, then shows the retry dialog; each tap on it goes to On_Retry.
	/// </summary>
	public IEnumerator NetworkNotReachable()
	{
		yield return new WaitForSeconds(0.5f);
		PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_NetworkMsg_RetryConnect"), PopTitleMsgBox.MT_OK, On_Retry);
	}

	void On_Retry(object data)
	{
		// retry_count climbs only while the network stays down, because the branch at the bottom
		// does not reset it. Three taps in a row without a network go 1, 2, 3, and the third one
		// shows the quit dialog.
		retry_count++;
		if (retry_count >= 3)
		{
			PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_CannotConnect"), PopTitleMsgBox.MT_OK, (obj) => { Application.Quit(); });
			return;
		}

		if (ClientNet.IsInternetReachability == true)
		{
			retry_count = 0;
			// The stopped load left its start flag set.
			startDowndLoad = false;
			ResourceDB.Download();
		}
		else
		{
			StartCoroutine(NetworkNotReachable());
		}
	}

	#region Assets
	/// <summary>
	/// Checks the asset flag, a non-empty name and an assigned manager, in that order. It logs
	/// warnings for the first two failures only.
	/// </summary>
	public static bool IsPreparedAssets(string assetName)
	{
		if (IsLoadedAssets == false)
		{
			Dbg.LogWarning("Assets Was not prepared!!! = " + assetName);
			return false;
		}
		if (string.IsNullOrEmpty(assetName) == true)
		{
			Dbg.LogWarning("prefab name is null or empty = " + assetName);
			return false;
		}

		if (assetBundleManager == null)
		{
			return false;
		}
		return true;
	}
	
	public static TextAsset GetTextData(string assetName)
	{
		if (IsPreparedAssets(assetName) == false)
		{
			return null;
		}
		return assetBundleManager.GetAssetData<TextAsset>(assetName, false);
	}

	public static AudioClip GetAudioData(string assetName)
	{
		if (IsPreparedAssets(assetName) == false)
		{
			return null;
		}
		return assetBundleManager.GetAssetData<AudioClip>(assetName);
	}
	
	public static Texture2D GetTextureData(string assetName)
	{
		if (IsPreparedAssets(assetName) == false)
		{
			return null;
		}

		return assetBundleManager.GetAssetData<Texture2D>(assetName);
	}

	/// <summary>
	/// Looks in the named bundle, "textures" by default. It checks the flag and the name but not
	/// the manager, and it logs when nothing is found.
	/// </summary>
	public static T GetResource<T>(string assetName, string bundleName = "textures", bool cache = true) where T : UnityEngine.Object
	{
		if (IsLoadedAssets == false)
		{
			Dbg.LogWarning("Assets Was not prepared!!! = " + assetName);
			return null;
		}
		if (string.IsNullOrEmpty(assetName) == true)
		{
			Dbg.LogWarning("prefab name is null or empty = " + assetName);
			return null;
		}
		
		T res = assetBundleManager.GetAssetData<T>(assetName, bundleName, cache);
		if (res == null)
		{
			Dbg.LogWarning("prefab is null = " + assetName);
		}
		
		return res;
	}



	/// <summary>
	/// Returns the prefab asset itself; CreateInstance makes a scene copy.
	/// </summary>
	public static GameObject GetPrefab(string prefabName, bool cache = true)
	{
		if(IsPreparedAssets(prefabName) == false)
		{
			return null;
		}

		GameObject go = null;
		go = assetBundleManager.GetAssetData<GameObject>(prefabName, cache);
		
		return go;
	}
	
	
	/// <summary>
	/// Position and rotation are set after parenting, so they are world values.
	/// </summary>
	public static GameObject CreateInstance(string prefabName, Vector3 pos, Quaternion rot, GameObject parent = null)
	{
		GameObject go = CreateInstance(prefabName, parent);
		if(go != null)
		{
			go.transform.position = pos;
			go.transform.rotation = rot;
		}
		return go;
	}

	/// <summary>
	/// The copy is made at the prefab's own stored transform. "(Clone)" is stripped so its name
	/// matches the prefab. Setting transform.parent keeps its world position.
	/// </summary>
	public static GameObject CreateInstance(string prefabName, GameObject parent = null)
	{
		GameObject go = GetPrefab(prefabName);
		if(go != null)
		{
			if(IsApplicationQuit)
			{
				Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
				return null;
			}
			
			go = (GameObject)GameObject.Instantiate(go, go.transform.position, go.transform.rotation);
			
			go.name = go.name.Replace("(Clone)", string.Empty);
			
			if(parent != null)
				go.transform.parent = parent.transform;
		}
		else
		{
			Dbg.LogError("can't instantiate : " + prefabName);
		}
		return go;
	}

	
	/// <summary>
	/// Delegates straight to the manager, so assetBundleManager must already be assigned.
	/// </summary>
	public static bool IsPreLoadingPrefab(string prefabName)
	{
		return assetBundleManager.IsPreLoadingPrefab( prefabName );
	}

	/// <summary>
	/// Despite the name, this creates an instance with no parent and no position override.
	/// </summary>
	public static void GetInstanceAsync(string prefabName, Action<GameObject> onLoad, bool cache)
	{
		CreateInstanceAsync(prefabName, onLoad, cache, null);
	}

	/// <summary>
	/// Wraps onLoad to set the position and rotation first. onLoad is called without a null check,
	/// so callers must pass one.
	/// </summary>
	public static void CreateInstanceAsync(string prefabName, Action<GameObject> onLoad, Vector3 pos, Quaternion rot, bool cache=true, GameObject parent = null)
	{
		CreateInstanceAsync(prefabName, (go) => { 
			if(go != null)
			{
				go.transform.position = pos;
				go.transform.rotation = rot;
			}

			onLoad(go);
		}, cache, parent);
	}

	/// <summary>
	/// onLoad gets the new instance, or null when the prefab is missing. It is not called at all
	/// when the application is quitting.
	/// </summary>
	public static void CreateInstanceAsync(string prefabName, Action<GameObject> onLoad, bool cache = true, GameObject parent = null)
	{
		GetPrefabAsync(prefabName, 
			(go)=>
			{
				if(go != null)
				{
					if(IsApplicationQuit)
					{
						Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
						return;
					}
					
					go = (GameObject)GameObject.Instantiate(go, go.transform.position, go.transform.rotation);
					go.name = go.name.Replace("(Clone)", string.Empty);
					if(parent != null)
						go.transform.parent = parent.transform;
				}
				else
				{
					Dbg.LogError("can't instantiate : " + prefabName);
				}
				
				onLoad(go);
			}, cache);
	}

	/// <summary>
	/// While a LoadingScene instance exists, the prefab is fetched synchronously and the
	/// IsPreparedAssets check is skipped. Otherwise a failed check returns null to onLoad, and a
	/// passing one loads through the manager's async path.
	/// </summary>
	public static void GetPrefabAsync(string prefabName, Action<GameObject> onLoad, bool cache = true)
	{
		if(LoadingScene.Instance != null)
		{
			var go = assetBundleManager.GetAssetData<GameObject>(prefabName, cache);
			if(onLoad != null)
				onLoad(go);

			return;
		}
		if(IsPreparedAssets(prefabName) == false)
		{
			if(onLoad != null)
				onLoad(null);
			return;
		}
		
		assetBundleManager.GetAssetDataAsync<GameObject>(prefabName, (go)=>{
			if(onLoad != null)
				onLoad(go);
		}, cache);
	}

	/// <summary>
	/// Uses the local file only when the stored number and CRC both match the server and the file
	/// exists. For example, a stored number of 12 against a server number of 13 forces a download.
	/// </summary>
	IEnumerator ReadGameContentsData()
	{
		if(loadedGameData)
		{
			yield break;
		}

		LoadingMsg = LocalizeManager.Translate("KEY_DownloadGameData");
		curValue = 0f;
		maxValue = 100;
		int oldGameDataNum = ExtendPlayerPrefs.GetInt("game_data_num", 0);
		string oldGameDataCRC = ExtendPlayerPrefs.GetString("game_data_crc", string.Empty);
		if(oldGameDataNum != nClient_Game_Data_Number || oldGameDataCRC != Client_game_data_crc || (File.Exists(ms_LocalJsonPath) == false))
		{
			yield return StartCoroutine(DownLoadGameData());
		}
		else
		{
			A2X.Log("GameData_LocalLoad : Version - " + nClient_Game_Data_Number + " " + Client_game_data_crc);
			
			string path = "file://" + ms_LocalJsonPath;
			WWW www = new WWW(path);
			while (!www.isDone)
			{
				curValue = www.progress*100f;
				LoadingMsg = LocalizeManager.Translate("KEY_DownloadGameData") + " ( " + (int)curValue + "% / 100% )";
				yield return null;
			}
			if (www.error != null)
			{
				LoadingMsg = www.error;
				A2X.LogError(LoadingMsg);
				A2X.LogError("왜인지는 모르겠지만, 저장되어있는 파일을 불러오다가 에러가 났으니 새로 받겠다.");
				A2X.LogError(string.Format("server version - {0}", oldGameDataNum));
				yield return StartCoroutine(DownLoadGameData());
				
			}
			else
			{
				JsonData json = null;
				try
				{
					// The stored file is decrypted before parsing. Any exception is caught and
					// leads to a fresh download.
					json = JSON.Parse(JsonDataStoreProcessor.SharedInstance.DecryptData(www.text));
				}
				catch(System.Exception e)
				{
					A2X.LogError("JsonParseError - " + e.ToString());
					// Deletes the bad file and records the current number and CRC. json stays
					// null, so the branch below downloads the data again and rewrites the file.
					File.Delete(ms_LocalJsonPath);
					ExtendPlayerPrefs.SetInt("game_data_num", nClient_Game_Data_Number);
					ExtendPlayerPrefs.SetString("game_data_crc", Client_game_data_crc);
					json = null;
				}
				if (json != null)
				{
					int version = json.GetInt("version");
					
					// The version stored inside the file must also equal the server number; a
					// mismatch downloads again.
					if (version == nClient_Game_Data_Number)
					{
						yield return StartCoroutine(ReadGameContents(json["data"] as JsonData));
					}
					else
					{
						A2X.LogError("왜인지는 모르겠지만, 저장되어있는 파일의 버전과, 게임데이터의 버전이 다르니 새로 받겠다.");
						A2X.LogError(string.Format("server version - {0} , file version - {1}", oldGameDataNum, version));
						yield return StartCoroutine(DownLoadGameData());
					}
				}
				else
				{
					A2X.LogError("왜인지는 모르겠지만, 저장되어있는 파일을 Parsing하다가 에러가 났으니 새로 받겠다.");
					A2X.LogError(string.Format("server version - {0}", oldGameDataNum));
					yield return StartCoroutine(DownLoadGameData());
				}
			}

		}
	}

	/// <summary>
	/// The payload is Base64 text compressed with LZString. Prefs and the local file are written
	/// only after ReadGameContents finishes, so an interrupted run downloads again on the next
	/// start.
	/// </summary>
	IEnumerator DownLoadGameData()
	{
		A2X.Log("GameData_Download : Version - " + nClient_Game_Data_Number + " " + Client_game_data_crc);
		
		string url = WebServer.ClientStaticDataUrl;
		A2X.Log("Download GameData - " + url);
		
		string payload = null;

		if (ClientNet.IsInternetReachability == false)
		{
			A2X.LogError("ClientNet.IsInternetReachability == false");
			StopAllCoroutines();
			retry_count = 0;
			StartCoroutine(NetworkNotReachable());
			yield break;
		}
		
		// The second callback turns progress from 0 to 1 into a percentage. The error callback
		// stops every coroutine here and opens the retry flow.
		UI_Utill.GetWebText(url,
			(str) => {
				payload = str;
			},
			(value) => {
				curValue = value * 100f;
				LoadingMsg = LocalizeManager.Translate("KEY_DownloadGameData") + " ( " + (int)curValue + "% / 100% )";
			},
			(msg) => { A2X.LogError(string.Format("[{0}] {1}", url, msg)); StopAllCoroutines(); retry_count = 0; StartCoroutine(NetworkNotReachable()); });

		// Polls each frame until the success callback has stored the text.
		while (StringExtension.IsNullOrEmpty(payload))
		{
			yield return null;
		}
		
		string gameData = LZString.decompressFromBase64(payload);

		// Returning here leaves loadedGameData false, so the next Download tries this stage again.
		if (gameData == null)
		{
			A2X.LogError("decompressFromBase64 error!!");
			yield break;
		}

		JsonData json = (JsonData)JSON.Parse(gameData);
		
		if (json == null)
		{
			A2X.LogError("DownLoadGameData parse error!!");
			yield break;
		}



		yield return StartCoroutine(ReadGameContents(json["data"] as JsonData));
		
		ExtendPlayerPrefs.SetInt("game_data_num", nClient_Game_Data_Number);
		ExtendPlayerPrefs.SetString("game_data_crc", Client_game_data_crc);

		// The decompressed JSON is saved, which is what ReadGameContentsData later decrypts and
		// parses.
		JsonDataStoreProcessor.SharedInstance.Save(gameData, ms_LocalJsonPath, true);
	}

	

	/// <summary>
	/// Calls one creator per top-level key and yields a frame after each, so the loading screen can
	/// redraw. With 3 tables, curValue goes 1, 2, 3 and the message shows "1 / 3" to "3 / 3",
	/// because the message is set before the increment.
	/// </summary>
	IEnumerator ReadGameContents(JsonData data)
	{
		A2X.Log("LOAD TABLE--------------------");

		curValue = 1.0f;

		maxValue = ((Dictionary<string, object>)(data.Data)).Count;

		// Called with false here and with true again after the bundles load in
		// DownLoadAssetBundle.
		TutorialData.CreateFromFile(false);
		SlangFilter.Load(false);

		foreach (KeyValuePair<string, object> kvp in ((Dictionary<string, object>)(data.Data)) )
		{
			string jsonType = kvp.Key;

			JsonData json = kvp.Value as JsonData;
			Action<string, JsonData> gameDataCreate = GetJsonCreateMethod(jsonType);
			if(gameDataCreate != null) {
				gameDataCreate(jsonType, json);
			}
			else {
				// Keys with no creator are logged and skipped rather than failing the load.
				Dbg.LogWarning("[ResourceDB] : " + jsonType + "를 사용하지 않고 있습니다.");
			}

			LoadingMsg = LM.Tr("KEY_GameDataLoad") + " (" + LoadingPrgsPage + ")";
			++curValue;

			yield return null;
		}

		// Runs once all tables exist, since it works across the loaded hero data.
		HeroData.AllLoadAfterPrepareData();

		A2X.Log("LOADED DATA--------------------");

		// Set last, so a failure partway through leaves the stage marked as not done.
		loadedGameData = true;
	}

	/// <summary>
	/// Maps a table key to its GameData creator and returns null for unknown keys. A new server
	/// table needs a case here, or it is skipped.
	/// </summary>
	public static Action<string, JsonData> GetJsonCreateMethod(string key)
	{
		switch (key)
		{
		case "accessory_lists": 					return GameData<AccessoryData, AccessoryInfo>.Create;
		case "account_level_exp_lists":		return GameData<AccountLevelExpData, AccountLevelExpInfo>.Create;
		case "achievement_lists": 					return GameData<AchievementData, AchievementInfo>.Create;
		case "armor_lists": 						return GameData<ArmorData, ArmorInfo>.Create;
		case "chat_action_lists": 					return GameData<ChatActionData, ChatActionInfo>.Create;
		case "costume_lists": 						return GameData<CostumeData, CostumeInfo>.Create;
		case "event_attend_lists": 				return GameData<EventAttendData, EventAttendInfo>.Create;
		case "gacha_product_lists":			return GameData<GachaProductData, GachaProductInfo>.Create;
		case "gacha_recommand_lists":		return GameData<GachaRecommandData, GachaRecommandInfo>.Create;
		case "guide_lists":					return GameData<GuideData, GuideInfo>.Create;
		case "hero_lists": 							return GameData<HeroData, HeroInfo>.Create;
		case "inven_bag_lists": 					return GameData<InvenBagData, InvenBagInfo>.Create;
		case "inven_expand_lists": 					return GameData<InvenExpandData, InvenExpandInfo>.Create;
		case "item_upgrade_const_lists": 			return GameData<ItemUpgradeConstData, ItemUpgradeConstInfo>.Create;
		case "item_upgrade_lists": 					return GameData<ItemUpgradeData, ItemUpgradeInfo>.Create;
		case "level_exp_lists": 					return GameData<LevelExpData, LevelExpInfo>.Create;
		case "map_lists": 							return GameData<MapData, MapInfo>.Create;
		case "material_lists": 						return GameData<MaterialData, MaterialInfo>.Create;
		case "monster_ally_lists": 					return GameData<AllyCharacterData, AllyCharacterInfo>.Create;
		case "monster_enemy_lists": 				return GameData<MonsterEnemyData, MonsterEnemyInfo>.Create;
		case "npc_lists": 							return GameData<NPC_Data, NPC_Info>.Create;
		case "party_field_lists": 					return GameData<PartyFieldData, PartyFieldInfo>.Create;
		case "product_lists": 						return GameData<ProductData, ProductInfo>.Create;
		case "quest_lists": 						return GameData<QuestData, QuestInfo>.Create;
		case "quest_dialogue_lists": 						return GameData<QuestDialogueData, QuestDialogueInfo>.Create;
		case "quest_chapter_lists": 						return GameData<QuestChapterData, QuestChapterInfo>.Create;
		case "rank_up_reward_lists": 				return GameData<RankUpRewardData, RankUpRewardInfo>.Create;
		case "scope_pattern_lists": 				return GameData<ScopePatternData, ScopePatternInfo>.Create;
		case "shop_category_lists": 				return GameData<ShopCategoryData, ShopCategoryInfo>.Create;
		case "skill_lists": 						return GameData<SkillData, SkillInfo>.Create;
		case "skill_visual_lists": 				return GameData<SkillVisualData, SkillVisualInfo>.Create;
		case "skill_effect_lists": 				return GameData<SkillEffectData, SkillEffectInfo>.Create;
		case "skill_effect_visual_lists": 				return GameData<SkillEffectVisualData, SkillEffectVisualInfo>.Create;
		case "skill_upgrade_charge_lists": 			return GameData<SkillUpgradeChargeData, SkillUpgradeChargeInfo>.Create;
		case "soulstone_lists": 					return GameData<SoulStoneData, SoulStoneInfo>.Create;
		case "team_skill_lists": 					return GameData<TeamSkillData, TeamSkillInfo>.Create;
		case "team_skill_visual_lists": 			return GameData<TeamSkillVisualData, TeamSkillVisualInfo>.Create;
		case "team_skill_upgrade_charge_lists": 			return GameData<TeamSkillUpgradeChargeData, SkillUpgradeChargeInfo>.Create;
		case "tip_lists":							return GameData<GameTipData, TipInfo>.Create;
		case "tip_sub_lists":						return GameData<GameTipSubData, TipSubInfo>.Create;
		case "trade_lists": 						return GameData<TradeData, TradeInfo>.Create;
		case "shop_renew_pay_lists": 				return GameData<ShopRenewPayData, ShopRenewPayInfo>.Create;
		case "weapon_lists": 						return GameData<WeaponData, WeaponInfo>.Create;
		case "game_variable_lists":						return GameData<GameVarData, GameVarInfo>.Create;
		case "item_produce_lists":						return GameData<ItemProduceData, ItemProduceInfo>.Create;
		case "cash_product_lists":						return GameData<CashProductData, CashProductInfo>.Create;
		case "free_field_lists":						return GameData<FreeFieldData, FreeFieldInfo>.Create;
		case "field_event_lists":						return GameData<FieldEventData, FieldEventInfo>.Create;
		case "el_intro_lists":						return GameData<El_IntroData, El_IntroInfo>.Create;

		default: return null;
		}
	}

	/// <summary>
	/// Reads BundleControlFile.txt under PatchURL, over WWW when the path has a scheme and from
	/// disk otherwise. It keeps the raw text in bundleStr and the parsed result in bundleControls.
	/// </summary>
	public IEnumerator ReadBundleControlsData()
	{
		A2X.Log("read bundle contents file!");
		
		if (ClientNet.IsInternetReachability == false)
		{
			StopAllCoroutines();
			retry_count = 0;
			StartCoroutine(NetworkNotReachable());
			yield break;
		}

		string path = AssetBundleManager.PatchURL + "BundleControlFile.txt";
		A2X.Log(path);
		string json = null;
		
		if (path.Contains("://"))
		{
			using (WWW www = new WWW(path))
			{
				yield return www;
				
				if (www.error != null)
				{
					A2X.LogError(string.Format("[{0}] {1}", www.url, www.error));
					StopAllCoroutines();
					retry_count = 0;
					www.Dispose();
					StartCoroutine(NetworkNotReachable());
					yield break;
				}
				
				// The text is trimmed before it is parsed and before it is later saved as
				// "v_file".
				json = www.text.Trim();
				www.Dispose();
			}
		}
		else
		{
			json = File.ReadAllText(path);
		}
		bundleStr = json;
		AssetBundleManager.bundleControls = ((JsonData)JSON.Parse(json)).ToObject<BundleControls>();

		A2X.Log("ReadBundleControl = " + AssetBundleManager.bundleControls.build);
	}

	/// <summary>
	/// "All" takes every bundle, and other types take bundles with a matching loadType. For
	/// "Start", a bundle of another type is also taken if the saved control file lists it and that
	/// saved version is still cached, so content the player already had stays loaded. Such a bundle
	/// is added with its current entry, so a newer version goes on to download.
	/// </summary>
	public List<BundleContent> MakeLoadList(string loadType, BundleControls savedBundleControls)
	{
		BundleControls bundleControls = AssetBundleManager.bundleControls;
		
		List<BundleContent> LoadContents = new List<BundleContent>();
		foreach (BundleContent bundleContent in bundleControls.bundleContents)
		{
			if (loadType == "All" || bundleContent.loadType == loadType)
			{
				LoadContents.Add(bundleContent);
			}
			else if(loadType == "Start")
			{
				BundleContent savedBC = savedBundleControls.GetBundleContent(bundleContent.bundleName);
				if(savedBC != null)
				{
					string url =  GetUrl(savedBC.bundleName);
					if(Caching.IsVersionCached(url, savedBC.version))
					{
						LoadContents.Add(bundleContent);
					}
				}
			}
		}

		return LoadContents;
	}

	public IEnumerator CheckDownloadAsset(string loadType)
	{
		BundleControls bundleControls = AssetBundleManager.bundleControls;
		// With nothing saved, "{}" parses to an empty control set, so no saved bundle matches in
		// MakeLoadList.
		string strSaved = ExtendPlayerPrefs.GetString("v_file", "{}");
		BundleControls savedBundleControls= ((JsonData)JSON.Parse(strSaved)).ToObject<BundleControls>();


		if (bundleControls == null)
		{
			A2X.Log("bundleControls is null!!!");
			yield break;
		}

		A2X.Log("start download assetbundle!");
		assetBundleManager = MonoSingleton<AssetBundleManager>.instance;

		int build = ExtendPlayerPrefs.GetInt("BundleControlBuild");
		bool IsReset = false;
		// The cache is wiped only when the new file sets resetControl and the saved file differs.
		// It is then wiped if cleanCache is set, or if the stored build is at or above the new
		// one. For example, a stored build of 5 with a new build of 4 clears the cache.
		if(bundleControls.resetControl == true && savedBundleControls.resetControl != bundleControls.resetControl)
		{
			if(bundleControls.cleanCache)
			{
				Caching.CleanCache();
			}
			else if(build >= bundleControls.build)
			{
				Caching.CleanCache();
			}
			IsReset = bundleControls.resetControl;
		}

		A2X.Log("BundleControlBuild = " + build + " - " + bundleControls.build+"("+bundleControls.cleanCache+")" );

		LoadingMsg = LocalizeManager.Translate("KEY_CheckPatchData");

		// Cache queries such as IsVersionCached need Caching to be ready.
		while (!Caching.ready)
		{
			yield return null;
		}

		List<BundleContent> LoadContents = MakeLoadList(loadType, savedBundleControls);

		List<BundleContent> localLoadContents = new List<BundleContent>();
		List<BundleContent> downLoadContents = new List<BundleContent>();
		foreach(BundleContent bundleContent in LoadContents)
		{
			// A bundle whose current version is already cached is loaded locally, and every other
			// bundle is downloaded.
			bool isLDCCached = isLoadedAssetBundle(bundleContent.bundleName);
			if(isLDCCached)
				localLoadContents.Add(bundleContent);
			else
				downLoadContents.Add(bundleContent);
		}
		
		int nDownloadCount = downLoadContents.Count;

		long cutline = 1024 * 1024 * 1024;
		// 1024³ bytes times 1.2 caps the cache at about 1.2 GiB.
		Caching.maximumAvailableDiskSpace = (long)(cutline * 1.2f);

		// With nothing to download, loading goes straight on. Otherwise a confirm dialog runs the
		// downloads on OK, and Cancel clears the flags and returns to Login.
		if (nDownloadCount == 0)
		{
			yield return StartCoroutine( DownLoadAssetBundle(downLoadContents, localLoadContents) );
		}
		else
		{
			string msg = LocalizeManager.Translate("KEY_Download_Warning");
			PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK_CANCEL,
				(obj) => {
					if(LoginScene.IsThisNewAccount)
					{
						PopTutorialStory.Get().StartScript();
					}
					StartCoroutine(DownLoadAssetBundle(downLoadContents, localLoadContents));
				},
				(obj) => { 
					ClearFlag();
					AutoFade.LoadLevel("Login", 0.0f, 0.5f, 0.5f, Color.black);
				});
		}
	}

	/// <summary>
	/// Handles the download list first and then the cached list. curValue restarts at 1 for each
	/// list and is advanced inside DownloadOrLoadAssetBundle. Only downloads get a timeout handler.
	/// </summary>
	IEnumerator DownLoadAssetBundle(List<BundleContent> downLoadContents, List<BundleContent> localLoadContents)
	{
		BundleControls bundleControls = AssetBundleManager.bundleControls;
		int nDownloadCount = downLoadContents.Count;

		curValue = 1.0f;
		maxValue = nDownloadCount;
		foreach (BundleContent bundleContent in downLoadContents)
		{
			LoadingMsg = LocalizeManager.Translate("KEY_ResourceDownloadFromServer") + "(" + curValue + " / " + nDownloadCount + " )";
			yield return StartCoroutine(DownloadOrLoadAssetBundle(bundleContent.bundleName, bundleContent.version, null, ()=>{

					string msg = LM.Tr("KEY_PatchTimeOut");
					PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, 
						(o)=>{
							StopAllCoroutines();
							ClearFlag();
							AutoFade.LoadLevel("Login", 0.0f, 0.5f, 0.5f, Color.black);
						}).ShowCloseButn(false);
				}));
			
			// wwwError is set by DownloadOrLoadAssetBundle on a request error or with no network.
			// One failure stops the whole batch and sends the player back to Login.
			if (wwwError != string.Empty)
			{
				string msg = LM.Tr("KEY_PatchTimeOut");
				PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, 
					(o)=>{
						StopAllCoroutines();
						ClearFlag();
						AutoFade.LoadLevel("Login", 0.0f, 0.5f, 0.5f, Color.black);
					}).ShowCloseButn(false);
				yield break;
			}
		}

		curValue = 1.0f;
		maxValue = localLoadContents.Count;
		foreach (BundleContent bundleContent in localLoadContents)
		{
			LoadingMsg = LocalizeManager.Translate("KEY_DataLoading") + "(" + curValue + " / " + localLoadContents.Count + " )";
			yield return StartCoroutine( DownloadOrLoadAssetBundle( bundleContent.bundleName, bundleContent.version ) );
			string url =  GetUrl(bundleContent.bundleName);
			// Marks the cached version as used, so Unity's cache eviction treats it as recently
			// accessed.
			Caching.MarkAsUsed(url, bundleContent.version);

			if (wwwError != string.Empty)
			{
				string msg = LM.Tr("KEY_PatchTimeOut");
				PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, 
					(o)=>{
						StopAllCoroutines();
						ClearFlag();
						AutoFade.LoadLevel("Login", 0.0f, 0.5f, 0.5f, Color.black);
					}).ShowCloseButn(false);
				yield break;
			}
		}

		// The build and the control text are saved only after every bundle succeeded; the next
		// CheckDownloadAsset compares against them.
		ExtendPlayerPrefs.SetInt("BundleControlBuild", bundleControls.build);
		ExtendPlayerPrefs.SetString("v_file", bundleStr);
		bundleStr = string.Empty;
		LoadingMsg = string.Empty;
		DataPrgs = 0f;
		IsLoadedAssets = true;
		LoadingMsg = LocalizeManager.Translate("KEY_CompleteDownload");

		A2X.Log("loaded bundles");
		
		TutorialData.CreateFromFile(true);
		SlangFilter.Load(true);
		LocalizeManager.LoadDictionary(true);

		// Runs after the bundles are in, because it reads the ChatFont prefab from them.
		FontConvert();

		AnalyticsTJ.TrackEvent("FirstUser", "Login", "Patch");
	}

	/// <summary>
	/// Copies the dynamic font of the ChatFont bundle prefab into the UIFont on the rscFont prefab
	/// from Resources. It stops with an error log if either prefab is missing.
	/// </summary>
	public void FontConvert()
	{
		Debug.Log("Unlink font");
		GameObject rscFont = Resources.Load("Prefabs/UI_Rsc/rscFont") as GameObject;
		if(rscFont == null)
		{
			A2X.LogError("Prefabs/UI_Rsc/rscFont null");
			return;
		}

		var uIFont = rscFont.GetComponent<UIFont>();


		GameObject chatFont = ResourceDB.GetPrefab("ChatFont");
		if(chatFont == null)
		{
			A2X.LogError("ChatFont null");
			return;
		}
		UIFont chat_uIFont = chatFont.GetComponent<UIFont>();

		uIFont.dynamicFont = chat_uIFont.dynamicFont;
	}

	/// <summary>
	/// Looks up assetName as a bundle in the current control file. With checkVer, it reports
	/// whether that version is in Unity's cache; without it, being listed is enough.
	/// </summary>
	public static bool isLoadedAssetBundle(string assetName, bool checkVer = true)
	{
		if(AssetBundleManager.bundleControls == null)
		{
			return false;
		}
		BundleContent bundleContent = AssetBundleManager.bundleControls.GetBundleContent(assetName);
		if(bundleContent == null)
		{
			return false;
		}

		string url =  GetUrl(bundleContent.bundleName);
		if(checkVer == false)
		{
			return true;
		}
		if(Caching.IsVersionCached(url, bundleContent.version))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The bundle must be listed in the control file, because its entry is used without a null
	/// check.
	/// </summary>
	public IEnumerator DownLoadOneAssetBundle(string assetName, Action<float> onProgress, Action timeOutProcess)
	{
		BundleContent bundleContent = AssetBundleManager.bundleControls.GetBundleContent(assetName);
		yield return StartCoroutine( DownloadOrLoadAssetBundle(bundleContent.bundleName, bundleContent.version, onProgress, timeOutProcess));

		A2X.Log("loaded : " + bundleContent.bundleName);
	}

	/// <summary>
	/// Starts the download of bundleName on this component; assetName picks the version.
	/// </summary>
	public Coroutine DownloadCoroutine(string assetName, string bundleName, Action<float> onProgress, Action timeOutProcess)
	{
		BundleContent bundleContent = AssetBundleManager.bundleControls.GetBundleContent(assetName);
		return StartCoroutine(DownloadOrLoadAssetBundle(bundleName, bundleContent.version, onProgress, timeOutProcess));
	}

	public IEnumerator DownloadOrLoadAssetBundle(string bundleName, int version, Action<float> onProgress = null, Action timeOutProcess = null)
	{
		if(MonoSingleton<AssetBundleManager>.instance.IsContains(bundleName) == false)
		{
			string url = GetUrl(bundleName);
			A2X.Log(url + " : " + version);

			
			AssetBundle bundle = null;
			bool isLocal = url.Contains("file://");
			PopTitleMsgBox retryMsgBox = null;
			float prgs = 0f;
			float passSec = 0f;
			// With no network and a timeout handler, it shows the timeout dialog, sets wwwError
			// and leaves. Without a handler, it tries the request anyway.
			if(ClientNet.IsInternetReachability == false && timeOutProcess != null)
			{
				string msg = LM.Tr("KEY_PatchTimeOut");
				retryMsgBox = PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, 
					(o)=>{
						timeOutProcess();
					});
				retryMsgBox.ShowCloseButn(false);
				wwwError = msg;
				yield break;
			}
			using (WWW www = isLocal ? new WWW(url) : WWW.LoadFromCacheOrDownload(url, version))
			{
				while(true)
				{
					DataPrgs = www.progress;
					if (www.error != null)
					{
						wwwError = www.error;
						yield break;
					}
					if(www.isDone)
					{
						break;
					}
					
					if(onProgress != null) onProgress(www.progress);

					// Any change in progress resets the stall timer and closes a timeout dialog
					// that is already up.
					if(www.progress != prgs)
					{
						passSec = 0f;

						if (retryMsgBox != null)
						{
							retryMsgBox.OnCancel();
							retryMsgBox = null;
						}
					} 
					else
					{
						// The stall timer is off on the two stage servers, when there is no
						// handler, or while a dialog is showing.
						if ((EditedBuildOption.ConnectServer != ServerConnect.Service_tw_stage) &&
							(EditedBuildOption.ConnectServer != ServerConnect.Service_jp_stage) &&
						    timeOutProcess != null && retryMsgBox == null) 
						{
							if(ClientNet.IsInternetReachability == false)
							{
								// With no network, the timer jumps past the limit so the dialog
								// appears at once. Otherwise, a request stuck at 60 fps adds about
								// 0.0167 s per frame and reaches 30 s after about 1800 frames.
								passSec = 31.0f;
							}
							else
							{
								passSec += Time.deltaTime;
							}

							if (passSec > 30f)
							{
								passSec = 0;

								string msg = LM.Tr("KEY_PatchTimeOut");
								retryMsgBox = PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, 
									(o)=>{
										timeOutProcess();
									});
								retryMsgBox.ShowCloseButn(false);
							}
						}
					}
					prgs = www.progress;

					yield return null;
				}

				passSec = 0.0f;
				if (retryMsgBox != null)
				{
					retryMsgBox.OnCancel();
					retryMsgBox = null;
				}

				bundle = www.assetBundle;
				A2X.Log("DOWNLOADED = " + bundleName);
				if(assetBundleManager == null)
				{
					assetBundleManager = MonoSingleton<AssetBundleManager>.instance;
				}
				// Registering the bundle under bundleName makes later IsContains calls true, so it
				// is not fetched twice.
				assetBundleManager.AddBundle(bundleName, bundle);
				www.Dispose();

				if(onProgress != null) onProgress(1f);
			}
		}

		curValue++;
	}


	/// <summary>
	/// Plain concatenation, so PatchURL must end with a separator; "base/" plus "ui" gives
	/// "base/ui".
	/// </summary>
	public static string GetUrl(string bundleName)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(AssetBundleManager.PatchURL);
		sb.Append(bundleName);
		
		return sb.ToString();
	}

	#endregion //Assets

	/// <summary>
	/// Returns null for every path.
	/// </summary>
	public static GameObject GetLocalPrefab(string path)
	{
		return null;
	}


	public static GameObject GetLocalInstance(string path)
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return (GameObject)GameObject.Instantiate(GetLocalPrefab(path));
	}

	/// <summary>
	/// Deleting "v_file" makes the next CheckDownloadAsset see an empty saved set, and the Unity
	/// cache is wiped as well. The game-data flag is left as it is.
	/// </summary>
	public static void CacheClear()
	{
		IsLoadedAssets = false;
		ExtendPlayerPrefs.DeleteKey("v_file");
		MonoSingleton<AssetBundleManager>.instance.Clear();
		Caching.CleanCache();
	}

	/// <summary>
	/// Clears only the bundle manager and leaves Unity's cache, the saved control file and the
	/// flags untouched.
	/// </summary>
	public static void Clear()
	{
		MonoSingleton<AssetBundleManager>.instance.Clear();
	}

	private void OnApplicationQuit()
	{
		ms_IsApplicationQuit = true;
	}
	
#region UseResources
	
	public static GameObject ResourcesLoad(string path)
	{
		return ResourcesLoad<GameObject>(path);
	}
	
	public static T ResourcesLoad<T>(string path) where T : UnityEngine.Object
	{
		return Resources.Load<T>(path);
	}
	

	/// <summary>
	/// The path is relative to a Resources folder; this loads the prefab and instantiates it after
	/// the quit check.
	/// </summary>
	public static GameObject ResourcesInstantiate(string path)
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return (GameObject)GameObject.Instantiate( ResourcesLoad(path) );
	}
	
	public static GameObject ResourcesInstantiate(GameObject prefab)
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return (GameObject)GameObject.Instantiate( prefab );
	}
	
	public static T ResourcesInstantiate<T>(string path) where T : UnityEngine.Object
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return (T)GameObject.Instantiate( ResourcesLoad<T>(path) );
	}
	
	
	public static GameObject ResourcesInstantiate(string path, Vector3 position, Quaternion rotation)
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return GameObject.Instantiate( ResourcesLoad(path), position, rotation ) as GameObject;
	}
	
	public static GameObject ResourcesInstantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return GameObject.Instantiate( prefab, position, rotation ) as GameObject;
	}
	
	public static T ResourcesInstantiate<T>(string path, Vector3 position, Quaternion rotation) where T : UnityEngine.Object
	{
		if(IsApplicationQuit)
		{
			Dbg.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
			return null;
		}
		return GameObject.Instantiate( ResourcesLoad<T>(path), position, rotation ) as T;
	}
	
#endregion
	
	/// <summary>
	/// true by default, so GetResource tries the bundles before Resources.
	/// </summary>
	static bool m_isUseResourceInAsset = true;
	public static bool UseResourceInAsset
	{
		get { return m_isUseResourceInAsset; }
		set { m_isUseResourceInAsset = value; }
	}

	/// <summary>
	/// Uses the last path segment as the bundle asset name; "UI/Panel/Main" becomes "Main", while a
	/// path starting with "/" keeps its name unchanged because index must be above 0. An atlas
	/// found this way is logged but still returned. When nothing is found, it falls back to
	/// Resources.Load with the full path.
	/// </summary>
	public static GameObject GetResource(string path)
	{
		GameObject goRes = null;
		if(m_isUseResourceInAsset == true)
		{
			string atlasName = path;
			int index = atlasName.LastIndexOf('/');
			if(index > 0)
			{
				atlasName = path.Substring(index + 1, path.Length - (index + 1));
			}
			goRes = GetPrefab(atlasName);
			if(goRes == null)
			{
				Dbg.LogError("Can`t find in asset : " + atlasName);
			}
			else
			{
				var atlas = goRes.GetComponent<UIAtlas>();
				if(atlas != null)
				{
					Dbg.LogError("don't load atlas! : " + atlasName);
				}
			}
		}

		if(goRes == null)
		{
			goRes = (GameObject)Resources.Load(path, typeof(GameObject));
		}

		if(goRes == null)
		{
			Dbg.LogError("prefab == null " + path);
		}
		
		return goRes;
	}

	public static void ClearAssetCache()
	{
		// Calls the manager directly, so it must be assigned first.
		assetBundleManager.ClearCache();
	}
}
