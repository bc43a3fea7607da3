/*
 * Drives the login screen and the path into the game. Awake sets up logging, audio, language and
 * managers. InitScene then fetches the base web URL and shows the login UI once that URL is set. A
 * touch sends REQ_Auth, and On_Auth stores the session on UserAccount. When the server answers
 * 1000, On_Auth registers the device and authenticates again; otherwise it either downloads assets
 * or calls CharacterLogin directly. CharacterLogin routes by result code to the lobby, a tutorial
 * step or character creation. The static Relogin coroutine clears lobby state, repeats both
 * requests while polling a shared local flag, and restores the player's saved placement.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using fastJSON;
using System.Text;
using Dalsanex.Net.Constants;

public class LoginScene : Scene
{
	/// <summary>
	/// Holds the latest REQ_CharacterLogin result code. It is stored before the switch, so it also
	/// keeps codes this class does not handle.
	/// </summary>
	public static int CharacterLoginRcode;
	/// <summary>
	/// Set to true only after a successful device registration in On_DeviceCreate; nothing here
	/// sets it back.
	/// </summary>
	public static bool IsThisNewAccount		= false;

	/// <summary>
	/// Set by ShowTouchUI to whether no accountID is stored, and passed to ShowLogin.
	/// </summary>
	public bool IsFirstLogin				{ get; set; }
	public GameObject m_WaitProg;		// progress object while auto login

	public LoginPanel m_LoginPanel;
	/// <summary>
	/// Seconds ShowTouchUI waits before it shows the menu button.
	/// </summary>
	public float m_TouchShowTime			= 0.1f;
	/// <summary>
	/// Awake creates the FPS counter only when both this and GameSetting.IsFPS are true.
	/// </summary>
	public bool m_IsShowFPS					= true;

	public LoginScene()
	{
	}
	
	#region Unity Functions

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy, so it is null while no login scene exists.
	/// </summary>
	public static LoginScene Instance		= null;
	private void Awake()
	{
		Instance = this;

		PopDebug.SetWebReportLogger();
		AnalyticsTJ.Init();

		// Routes A2X_NGUI_Utill texture loading through ResourceDB and its unloading through
		// Resources.UnloadAsset.
		A2X_NGUI_Utill.GetTextureData		= ResourceDB.GetTextureData;
		A2X_NGUI_Utill.UnloadAsset			= Resources.UnloadAsset;

		// Language Setting
		if( EditedBuildOption.ConnectServer == ServerConnect.Service_jp_biz )							LocalizeManager.CurrentLanguage	= "kor";
        // Taiwan server builds use "twn"; these servers and the one above never match together, so
        // the two assignments cannot both apply.
        if (EditedBuildOption.ConnectServer == ServerConnect.Service_tw_dev
            || EditedBuildOption.ConnectServer == ServerConnect.Service_tw_stage
            || EditedBuildOption.ConnectServer == ServerConnect.Service_tw_live) LocalizeManager.CurrentLanguage = "twn";

		// Branch Init
		BranchManager.Init();

        // Login music is queued with zero delay, and the logo sound plays 4.5 seconds later.
        DelayedCall.delayCall(0f, () =>
        {
            AudioLive.PlayBgMusic("bgm_Login", 0f, 1.2f);
        });
        DelayedCall.delayCall(4.5f, () =>
        {
            AudioLive.PlayFxMusic(Resources.Load<AudioClip>("Sounds/U_Logo"));
        });

		PopGameOptionLobby.LoadGameOption();
		BackKeyManager.Initialize();

		MonoSingleton<GameSecTimer>.instance.startSecTimer ();

		MonoSingleton<TutorialManager>.instance.init();
		UI_Utill.Get();

		// Clears the static flag from Scene, which defaults to true.
		IsLoadSceneDirect = false;
		// Runs before InitScene, which uses ClientNet.webServer both for the base URL request and
		// in ShowTouchUI.
		InitData();
		CheckAndSetLog();
		
		if( GameSetting.IsFPS && m_IsShowFPS )
		{
			new GameObject("FPS_COUNT", new System.Type[] { typeof(FPSCounter) } );
		}
		
		AutoResolution.ResolutionView();
		InitScene(null);
	}

	/// <summary>
	/// Turns on logging and the debug button when any one of these holds: a saved "log" preference,
	/// a development or local server build, server selection enabled, or a device IP equal to one
	/// of two listed addresses. The first three checks act at once; the IP check acts later, when
	/// its reply arrives.
	/// </summary>
	void CheckAndSetLog()
	{
		if( ExtendPlayerPrefs.GetBool( "log", false ) )
		{
			A2X.SetLog( true );
			PopDebug.SetLogger();
			DebugButton.Pop();
		}

		if( A2X.isLog() == false ) 
		{
			// The default ServerConnect value is handled the same way as the listed development
			// and local servers.
			if( ( EditedBuildOption.ConnectServer == default(ServerConnect) ) ||
				( EditedBuildOption.ConnectServer == ServerConnect.Service_jp_dev ) ||
				( EditedBuildOption.ConnectServer == ServerConnect.Service_jp_local_dev ) ||
				( EditedBuildOption.ConnectServer == ServerConnect.Service_jp_local_dev_release ) ||
				( EditedBuildOption.ConnectServer == ServerConnect.Service_jp_local_HJS ) ||
				( EditedBuildOption.ConnectServer == ServerConnect.Service_tw_local_dev ) )
			{
				A2X.SetLog( true );
				PopDebug.SetLogger();
				DebugButton.Pop();
				return;
			}
			else if( GameSetting.IsSeverSelect )
			{
				A2X.SetLog( true );
				PopDebug.SetLogger();
				DebugButton.Pop();
				return;
			}

			// Asynchronous last check: logging is enabled only if the returned IP matches; any
			// other reply leaves it off.
			UI_Utill.Get().GetIP((ip) => { 
				if( ip == "203.0.113.10" || ip == "203.0.113.11" ) 
				{
					A2X.SetLog( true );
					PopDebug.SetLogger();
					DebugButton.Pop();
				}
			});
		}
	}
	
	private void Start()
	{
		#region To delete Old Scene Info
		// Destroys every actor left over from the previous scene; an entry that throws is skipped
		// so the remaining actors are still destroyed.
		for (int iActor = 0; iActor < CActor.AllActorList.Count; iActor++)
		{
			try
			{
				GameObject actor = CActor.AllActorList[iActor].gameObject;
				Destroy(actor);
			}catch{}
		}		
		#endregion
	}
	
	private void OnDestroy()
	{
		Instance			= null;
	}
	
	#endregion
	
	#region Scene Functions
	
	/// <summary>
	/// Polls ResourceDB.IsLoadedFinish rather than the base class's IsLoadedAssets, refreshing both
	/// progress displays every frame. When loading is finished, it waits one more frame, calls
	/// CharacterLogin and then onInitEnd.
	/// </summary>
	protected override IEnumerator WaitForAssetDownload(Action onInitEnd = null)
	{
		while (true)
		{
			m_LoginPanel.LoadingPrgsInfo();
			PopTutorialStory.LoadingPrgsInfo();

			if (ResourceDB.IsLoadedFinish)
			{
				A2X.Log("Assets Complete.. to Start!");
				m_LoginPanel.LoadingPrgsInfo();
				PopTutorialStory.LoadingPrgsInfo();

				yield return null;
				CharacterLogin();
				break;
			}

			yield return null;
		}

		if (onInitEnd != null)
		{
			onInitEnd();
		}
	}

	/// <summary>
	/// Sends the character login request. Code 0 initializes the player and chooses the next screen
	/// from currMainTutorial, 1100 and 1200 lead to character creation, and other codes are only
	/// recorded.
	/// </summary>
	void CharacterLogin()
	{
		m_LoginPanel.ShowProgress( false );
		ClientNet.webServer.REQ_CharacterLogin( (rcode1, data1) => {

			CharacterLoginRcode = rcode1;
			switch (rcode1)
			{
				case 0:
					AudioLive.PlayClip ("UI_Intro");
					PlayerHeros.InitializePlayer( data1, ()=>
					{
						// Below 300 the name is shown as "???"; otherwise it is saved under
						// "consultCn". For example, 500 keeps and saves the name, then
						// NextTutorialStart(500) runs, and the lobby loads if it returns false.
						if( PlayerHeros.Account.tutorialOption.currMainTutorial < 300 )
						{
							PlayerHeros.Player.Status.NAME = "???";
						}
						else
						{
							ExtendPlayerPrefs.SetStringUTF8( "consultCn", PlayerHeros.Player.Status.NAME );
						}

						// 끝!
						if( PlayerHeros.Account.tutorialOption.currMainTutorial == 10000000 )
						{
							GoToLobbyScene();
						}
						// 처음
						else if (PlayerHeros.Account.tutorialOption.currMainTutorial == 0)
						{
							TutorialManager.TutorialStart(300);
						}
						// 중간
						else if (TutorialManager.NextTutorialStart( PlayerHeros.Account.tutorialOption.currMainTutorial ) == false )
						{
							GoToLobbyScene();
						}
					});
					break;

				case 1100:
				case 1200:
					// 캐릭터를 생성해주세요.
					AudioLive.PlayClip ("UI_Intro");

					Action goCreateChar = () => {
						AudioLive.PlayBgMusic("bgm_Deadmine", 1f, 1f);
						TutorialManager.TutorialStart("charCreate");
						AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Start", 1);

						TutorialManager.IsTutorialSkip = false;
					};

					// While the tutorial story popup exists, character creation waits for its
					// destroy event; the listener removes itself first so it fires only once.
					if( PopTutorialStory.inst  == null )
					{
						goCreateChar();
					}
					else
					{
						EventManager.addEventListener( "PopTutorialStory OnDestroy", (ev) => {
							EventManager.removeEventListener( ev );
							goCreateChar();
						});
					}
					break;
			}
		});
	}
	
	#endregion
	
	#region Init Scene Continue

	/// <summary>
	/// Hooks the touch handler, loads the saved account, starts ShowTouchUI and requests the base
	/// web URL.
	/// </summary>
	protected override void InitScene(Action onInitEnd = null)
	{
		m_LoginPanel.On_Touch = OnTouch;
		UserAccount.LoadAccount();

		StartCoroutine( ShowTouchUI() );

		// onError is declared before it is assigned so the lambda can pass itself back in,
		// retrying on every error except "update". With logging on, no handler is passed and no
		// retry happens.
		Action<string> onError = null;
		onError = (err) => {
			if (err == "update") return;	// Update Page Show
			MonoSingleton<ResourceDB>.instance.GetBaseWebUrl(null, onError);
		};

		if (!A2X.isLog())
		{
			MonoSingleton<ResourceDB>.instance.GetBaseWebUrl(null, onError);
		}
		else
		{
			MonoSingleton<ResourceDB>.instance.GetBaseWebUrl(null);
		}

		if( onInitEnd != null )
		{
			onInitEnd();
		}
	}

	IEnumerator ShowTouchUI()
	{
		// isRet never changes, so the comparison below makes IsFirstLogin equal to whether
		// accountID is empty.
		bool isRet		= true;

		yield return new WaitForSeconds( m_TouchShowTime );

		m_LoginPanel.ShowMenuButton();
		// Polls every 0.1 seconds until GetBaseWebUrl has set BaseURL.
		while( StringExtension.IsNullOrEmpty( ClientNet.webServer.BaseURL  ) )
		{
			yield return new WaitForSeconds( 0.1f );
		}

		//첫로그인인데도 이상하게 loginID가 남아있을 수 있다.
		IsFirstLogin = StringExtension.IsNullOrEmpty( UserAccount.accountID ) == isRet;
		m_LoginPanel.ShowLogin( IsFirstLogin );
	}

	public void OnTouch()
	{
		REQ_Auth(On_Auth);
	}

	public static void SetAccountInfo(string id, string accountType)
	{
		UserAccount.accountID			= id;
		UserAccount.accountTYPE			= accountType;
	}

    /// <summary>
    /// Stores the platform login ID and social type first, so the code-1000 path in On_Auth can
    /// register the device with them.
    /// </summary>
    public static void REQ_Auth( Action<int, JsonData> On_Auth)
    {
        SetAccountInfo(PlatformServiceInst.GetSocial().GetLoginID(),
            PlatformServiceInst.GetSocialType().ToString());
        ClientNet.webServer.REQ_Auth(On_Auth);
    }

	/// <summary>
	/// On success, marks the account as new and authenticates again, which completes the code-1000
	/// path of On_Auth.
	/// </summary>
	public void On_DeviceCreate( int rcode, JsonData data )
	{
		if (rcode != 0)
		{
			// 실패했다고 ucid, uaid 가 바뀌는 일을 막는다.
			return;
		}

		AnalyticsTJ.TrackEvent("FirstUser", "Login", "Register", 1);

		// DeviceCreate가 성공하면 uaid가 바뀐다. guest인경우
		if (UserAccount.accountTYPE == PLATFORM_ACCOUNT_TYPE.Guest.ToString())
		{
			// For guests the server returns a platform_id that replaces the stored accountID.
			UserAccount.accountID = data.GetString("platform_id");
		}

		IsThisNewAccount = true;

		ClientNet.webServer.REQ_Auth(On_Auth);
	}

	/// <summary>
	/// Handles the auth reply. Code 0 stores the session and moves on, 200 is ignored, 1000
	/// registers the device, and any other code shows an error and reopens the login form.
	/// </summary>
	public void On_Auth( int rcode, JsonData data )
	{
		switch (rcode)
		{
			case 0:
				{
					A2X.Log("On_Auth OK!!!");

					UserAccount.USN			= data.GetString("usn");
					UserAccount.AuthToken	= data.GetString("auth_token");
					UserAccount.LobbyIP		= data.GetString("lobby_host");
					UserAccount.LobbyPORT	= data.GetInt("lobby_port");
					UserAccount.Grade		= data.GetInt("grade");
					UserAccount.isDeveloper	= data.GetBool("is_developer");
					UserAccount.IsFirstUser	= data.GetBool("is_first_user");
					ExtendPlayerPrefs.SetStringUTF8("consultUserPinId", UserAccount.USN);
					// Parsing ignores case but throws if service_type matches no ServiceEnvTypes
					// member.
					UserAccount.ServType	= (Dalsanex.Net.Constants.ServiceEnvTypes)Enum.Parse(typeof(Dalsanex.Net.Constants.ServiceEnvTypes), data.GetString ("service_type"), true);

					A2X.LogWarning("[RES]_Auth " + UserAccount.LobbyIP + ":" + UserAccount.LobbyPORT);

					UserAccount.SaveAccount();

					// Social
					if( PlatformServiceInst.GetSocialType() == PLATFORM_ACCOUNT_TYPE.Guest )
					{
					    PlatformServiceInst.GetSocial().Login(null);
					}
					m_LoginPanel.HideLogin();
					// Any positive grade or the developer flag turns on logging.
					if( UserAccount.Grade > 0 || UserAccount.isDeveloper )
					{
						A2X.SetLog( true );
						PopDebug.SetLogger();
						DebugButton.Pop();
					}

					// 다시 로그인을 했다.
					if (ResourceDB.IsLoadedFinish)
					{
						CharacterLogin();
					}
					else
					{
						Download_AssetBundle();
					}

				}
				break;

			case 200:
				break;

			case 1000:
				// 이전 계정 정보가 DB에 없는 경우에 device creation 부터 다시...
				ClientNet.webServer.REQ_DeviceCreate(UserAccount.accountID
																  , UserAccount.accountTYPE
																  , false, On_DeviceCreate);
					break;
					
				default:
					ClientNet.popErrorMsgBox(rcode);
					
					m_LoginPanel.HideLogin();
					// The form reopens in first-login mode only when no accountID is stored.
					if (!StringExtension.IsNullOrEmpty(UserAccount.accountID))
					{
						m_LoginPanel.ShowLogin(false);
					}
					else
					{
						// 계정이 없으니 일단 보여준다.
						m_LoginPanel.ShowLogin(true);
					}
						
					break;
				}
	}

	/// <summary>
	/// Once the download finishes, the overridden WaitForAssetDownload calls CharacterLogin.
	/// </summary>
	void Download_AssetBundle()
	{
		ResourceDB.Download();
		m_LoginPanel.ShowProgress( true );

		StartCoroutine (WaitForAssetDownload());
	}

	#endregion

	public void OnBtnLanguageSelect()
	{
		LanguageSelectDialog.Create();
	}

	void Quit(object data)
	{
		Application.Quit();
	}

	void OnGoMarket(System.Object obj)
	{
	}

	void GoToLobbyScene()
	{
		AutoFade.LoadLevelWithLoadingScene("Lobby", 0, 1f, 0, Color.black, null);
	}

	// 새로로딩
	public static IEnumerator Relogin(Action reLogin)
	{
		// Delete all childs.
		if (LobbyScene.Instance != null)
		{
			// Runs only while a lobby exists. Unity defers Destroy to the end of the frame, so
			// childCount and the child indices stay stable through the loop; the five named
			// children are kept.
			for (int i = 0; i < NGUIScene.guiRoot.transform.childCount; i++)
			{
				Transform tr = NGUIScene.guiRoot.transform.GetChild(i);
				if (tr.gameObject.name == "Camera" ||
					tr.gameObject.name == "NameLabels" ||
					tr.gameObject.name == "DebugButton" ||
					tr.gameObject.name == "LobbyUIPanel" ||
				    tr.gameObject.name == "PopNickNameInput")
				{
					continue;
				}
				Destroy(tr.gameObject);
			}
		}

		WaitPrgs.show (false);
		yield return new WaitForSeconds (0.1f);
		WaitPrgs.hide ();

		// Save Info
		Vector3 savePos = Vector3.zero;
		// The placement is saved before ClearHero; Vector3.zero also serves as the value meaning
		// nothing was saved.
		Quaternion saveRot = Quaternion.identity;
		if (PlayerHeros.Player != null)
		{
			savePos = PlayerHeros.Player.transform.localPosition;
			saveRot = PlayerHeros.Player.transform.localRotation;
		}

		// Other users & deco wear clean
		OtherPlayerManager.instance.ClearOtherUsers();

		PlayerInventory.Clear();
		PlayerAllyCharacterList.Clear();
		PlayerPartyManager.Clear();
		PlayerHeros.ClearHero();

		ClientNet.webSocket.Disconnect();

		// Shared with the callbacks: -1 waiting, 0 success, 1 failure; the coroutine checks it
		// every frame.
		int recv = -1;
		// Refreshes only the session fields; unlike On_Auth it leaves the developer, first-user
		// and service-type values unchanged.
		ClientNet.webServer.REQ_Auth((rcode, data) => {
			if (rcode != 0) {
				recv = 1;
				return;
			}
			recv = 0;
			
			A2X.Log("On_Auth OK!!!");

			UserAccount.USN			= data.GetString("usn");
			UserAccount.AuthToken	= data.GetString("auth_token");
			UserAccount.LobbyIP		= data.GetString("lobby_host");
			UserAccount.LobbyPORT	= data.GetInt("lobby_port");
			UserAccount.Grade		= data.GetInt("grade");
			
			A2X.LogWarning("[RES]_Auth " + UserAccount.LobbyIP + ":" + UserAccount.LobbyPORT);

			UserAccount.SaveAccount();
		});

		while (recv == -1) {
			yield return null;
		}

		// 에러가 난 경우에 다시 로그인 하기로 한다. 일단 재시도는 꺼둔다
		if (recv == 1) {
			// Any nonzero code shows a failure message whose OK button logs out; there is no
			// retry.
			PopTitleMsgBox.Pop (
				string.Empty, LM.Tr("KEY_ReloginFail"),
				PopTitleMsgBox.MT_OK,
				(o) => {
					PlayerHeros.Logout (false);
				},
				null
				);
			yield break;
		}

		// 캐릭터 로그인시에 CActor.AllActorList 가 저절로 지워져야한다.
		recv = -1;
		ClientNet.webServer.REQ_CharacterLogin((rcode1, data1)=> {
			if( rcode1 != 0 ) {
				recv = 1;
				return;
			}

			AudioLive.PlayClip ("UI_Intro");
			PlayerHeros.InitializePlayer(data1, ()=>{
				if( PlayerHeros.Account.tutorialOption.currMainTutorial < 300 )
				{
					PlayerHeros.Player.Status.NAME= "???";
				}

				// 끝!
				if( PlayerHeros.Account.tutorialOption.currMainTutorial == 10000000 )
				{
					if( LobbyScene.Instance )
					{
						// A player who stood exactly at the origin is not moved back.
						if( savePos != Vector3.zero )
						{
							PlayerHeros.Player.transform.localPosition = savePos;
							PlayerHeros.Player.transform.localRotation = saveRot;
							UI_Utill.SaveLobbyPlayerPlace (false);
						}
						LobbyScene.Instance.Relogin();
					}
					else
					{
						AutoFade.LoadLevelWithLoadingScene("Lobby", 0, 1f, 0, Color.black, null);
					}

					if (reLogin != null) {
						reLogin();
					}
				}

				recv = 0;
			});
		});

		while (recv == -1) {
			yield return null;
		}

		// 에러가 난 경우에 다시 로그인 하기로 한다. 일단 재시도는 꺼둔다
		if (recv == 1) {
			PopTitleMsgBox.Pop (
				string.Empty, LM.Tr("KEY_ReloginFail"),
				PopTitleMsgBox.MT_OK,
				(o) => {
					PlayerHeros.Logout (false);
				},
				null
				);
			yield break;
		}

		yield return null;
	}
}
