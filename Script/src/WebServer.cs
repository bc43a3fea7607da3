/*
 * Sends the game's requests to its HTTP server as form posts through Unity's WWW class, and turns
 * each JSON reply into a result code and a data object for the caller. Each REQ_ method builds an
 * argument dictionary and calls PostRequest. PostRequest adds the account's usn and auth_token,
 * puts BaseURL in front of the path and starts the PostCommonRequest coroutines. Those coroutines
 * attach the session cookie, version and request-id headers, poll the download, and on timeout or
 * error either retry or ask the player. A successful reply updates the stored session id from its
 * SET-COOKIE header and is passed as text to the callback, which in most methods is
 * PublicReturnHandler. The static isServerStop flag, set by a server-block reply, makes
 * PostRequest drop every request until the block popup is closed.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using fastJSON;

using UnityEngine;

using Facebook.Unity;
  

/// <summary>
/// Every request runs as a coroutine started by this component, so it has to sit on an active
/// GameObject. If that object is deactivated or destroyed, pending transfers stop and their
/// callbacks never run.
/// </summary>
public class WebServer : MonoBehaviour
{  
    /// <summary>
    /// Name of the cookie whose value DeserializeCookies stores and the header-building overload
    /// sends back, as connect.sid=value in the Cookie header.
    /// </summary>
    public const string PREFIX_SESSION_ID = "connect.sid";
    /// <summary>
    /// Header name for the per-request number taken from m_RID, so each post carries its own
    /// sequence number.
    /// </summary>
    public const string PREFIX_HEADER_REQUEST_ID = "FH-RID";
    /// <summary>
    /// Header name for the build value that the header-building overload attaches to every request.
    /// </summary>
    public const string PREFIX_HEADER_VERSION = "FH-VERSION";
    
	// Host Url
	public string BaseURL;
    /// <summary>
    /// Starts empty, and while it is empty no Cookie header is sent at all. It is replaced each
    /// time a reply carries a matching connect.sid cookie. REQ_Auth overwrites it just before
    /// authenticating.
    /// </summary>
    private string m_SessionId = string.Empty;
    /// <summary>
    /// Static, so every WebServer instance shares it. PublicReturnHandler sets it on a server-block
    /// reply, and it is cleared only when the player closes that popup. While it is true,
    /// PostRequest returns at once and the request's callback never runs.
    /// </summary>
    public static bool isServerStop = false; //점검 이라면 이패킷을 보내면 안돼

    /// <summary>
    /// Post-incremented each time headers are built, so the first request carries FH-RID 1, the
    /// next 2, and so on, for the life of this component. Automatic retries through WaitNextTry
    /// rebuild headers and get a new number. Replays through OnRetry reuse the saved headers and
    /// repeat the old number.
    /// </summary>
    private int m_RID = 1;
    public static string ClientStaticDataUrl = string.Empty;
     
    //보냈던 패킷을 다시 보낸다
    private static Action<object> clb;
     
    /// <summary>
    /// OK handler for both retry popups. The popup hands back the boxed web_request, which is
    /// unboxed here and replayed through the iterator overload with its saved headers. The cookie
    /// and FH-RID are therefore those of the first attempt, and the progress indicator is forced on
    /// whatever the original call asked.
    /// </summary>
    void OnRetry(object aData)
    {
        web_request req = (web_request)aData;
        StartCoroutine(PostCommonRequest(req.url, req.headers, req.args,req.callback,true,req.requests));
    }
      

	/// <summary>
	/// COOKIE처리 파싱
	/// </summary>
	void DeserializeCookies(string cookie)
    {
        // Splits the header on ';' and each piece on '=', and keeps the first piece that splits
        // into exactly connect.sid and a value. Example: "connect.sid=abc; Path=/" gives the
        // pieces "connect.sid=abc" and " Path=/", so m_SessionId becomes abc. A piece with a space
        // before the name, or a value that itself contains '=', does not give exactly those two
        // parts and is passed over. If nothing matches, the old session id is kept.
        char[] separator = new char[] { ';' };
        char[] separatorEqual = new char[] { '=' };
        string[] cookies = cookie.Split(separator);
        foreach (string s in cookies)
        {
            string[] valueAry = s.Split(separatorEqual);
            if (valueAry != null && valueAry.Length == 2 && valueAry[0] == PREFIX_SESSION_ID)
            {
                m_SessionId = valueAry[1];
                A2X.Log("  SessionId : " + m_SessionId);
                // Stops at the first match, so a later connect.sid in the same header text has no
                // effect.
                break;
            }
        }
    }
	 
	/// <summary>
	/// This overload has no yield, so it is not an iterator. Its body runs the moment it is called,
	/// and only the returned inner coroutine is deferred. The cookie and FH-RID are therefore fixed
	/// when PostRequest or WaitNextTry calls it, which is why REQ_Auth's change to m_SessionId just
	/// before PostRequest takes effect.
	/// </summary>
	IEnumerator PostCommonRequest(string url, Dictionary<string, object> args, Action<string> callback ,bool showProgress, int requests = 0)
	{ 
         
        // Session 정보를 같이 넘김
        Dictionary<string, string> headers = new Dictionary<string, string>();
        // With no session yet, the Cookie header is left out rather than sent with an empty value.
        if (!string.IsNullOrEmpty(m_SessionId))
        {
            headers.Add("Cookie", string.Format("{0}={1}", PREFIX_SESSION_ID, m_SessionId)); // sid=
        }
        //이건 공통적으로 넘어가는 내용이다
        A2X.Log("url:"+url+" sessionid:"+m_SessionId + " headers:"+headers.Count);
        int rid = m_RID++;
        {
	        // The version header holds the build value converted with ToString, so its text
	        // follows that type's ToString.
	        headers.Add(PREFIX_HEADER_VERSION, EditedBuildOption.ApkBuildDate.ToString());
	        headers.Add(PREFIX_HEADER_REQUEST_ID, rid.ToString());
        }
        // Hands the finished headers to the iterator overload. Nothing is sent until the caller
        // passes the result to StartCoroutine, as PostRequest and WaitNextTry do.
        return PostCommonRequest(url, headers, args, callback, showProgress, requests);
    }


    /// <summary>
    /// Does the transfer. It builds the request, then waits frame by frame until the transfer
    /// finishes or ten seconds pass. After that it retries, prompts the player, or passes the body
    /// text to callback. The callback runs only on success; after a timeout or error the caller
    /// hears nothing unless a later retry succeeds.
    /// </summary>
    IEnumerator PostCommonRequest(string url, Dictionary<string, string> headers, Dictionary<string, object> args, Action<string> callback,bool showProgress, int requests)
    {  
        // When shown here, the indicator is hidden on each way out below (timeout, error or
        // success), so each show gets one hide.
        if(showProgress)
            WaitPrgs.show(showProgress);
        WWW www = null;

		// A null dictionary and an empty one take the same branch and send no form body.
		if(args!=null && args.Count>0)
        {			
			WWWForm form = new WWWForm();
			foreach (var temp in args)
			{
				// Each value goes out as its ToString text, so every value must be non-null. Bools
				// arrive as "True" or "False", and JsonData values as whatever their ToString
				// gives.
				form.AddField(temp.Key,temp.Value.ToString());
			}

			// Only the form bytes are taken from the WWWForm; the headers sent are the dictionary
			// the caller built.
			www = new WWW(url,form.data,headers);
		}else
        {
			www = new WWW(url,null,headers);
		}
		 
        // Elapsed time is the sum of Time.deltaTime over frames. That is scaled game time, so it
        // follows Time.timeScale and stays still while the scale is 0.
        float fTime = 0;
        while (!www.isDone)
        {
            fTime += Time.deltaTime;
            // After ten seconds of game time the transfer is dropped and the player chooses: OK
            // replays it through OnRetry, Cancel logs out. The saved failure count is left as it
            // was, so a replay continues the same three-attempt count.
            if (fTime >= 10)
            {
                A2X.Log("webserver connect timeout : " + url);

                // Snapshot of everything needed to send the request again. It goes to the popup as
                // an object and comes back to OnRetry.
                web_request req = new web_request();
                req.url = url;
                req.headers = headers;
                req.args = args;
                req.callback = callback;
                req.requests = requests;
                PopTitleMsgBox msgBox = PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Retry_Connect"),
                    PopTitleMsgBox.MT_OK_CANCEL,
                    new Action<object>(OnRetry),
                    new Action<object>(o =>
                    {
                        PlayerHeros.Logout();
                    }), req);
                msgBox.ShowCloseButn(false);

                // Released here and ended with yield break, so the code after the loop only runs
                // for transfers that finished.
                www.Dispose();
                www = null;
                if (showProgress)
                    WaitPrgs.hide(); // 로딩 닫고.....
                yield break;
            }
            // Waits one frame between checks of isDone.
            yield return null;
        }

        
        
        if (showProgress)
             WaitPrgs.hide();// 로딩 닫고.....
        // Any non-null error counts as a failure whatever the body holds, and the callback is not
        // called on this path.
        if (www.error != null)
        {
	        // requests counts the failures of this request in a row. The first call starts at 0,
	        // so failures 1 and 2 schedule an automatic retry and failure 3 shows the popup. The
	        // player is asked only after three failed attempts.
	        requests++;
            web_request req = new web_request();
            req.url = url;
            req.headers = headers;
            req.args = args;
            req.callback = callback;
            req.requests = requests;
            
            
            A2X.Log("WWW Error: " + www.error +" url : "+url + " retry : "+requests);
            if(requests>=3)
            {
                // Reset to 0 so that OK on the popup starts a fresh run of three automatic
                // attempts.
                req.requests = 0;
                PopTitleMsgBox msgBox = PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Retry_Connect"),
                    PopTitleMsgBox.MT_OK_CANCEL,
                    new Action<object>(OnRetry),
                    new Action<object>(o =>
                        {
                            PlayerHeros.Logout();
                        }), req);
                msgBox.ShowCloseButn(false);
            }else
            {
                // Automatic retries go through WaitNextTry, which rebuilds the headers and so
                // picks up a new FH-RID and the current session cookie.
                StartCoroutine(WaitNextTry(req, requests));
            }
            

        }
        else //성공
        { 
            // The cookie is read only when a callback exists. Replies to posts made with a null
            // callback, such as the Push_ methods, never change m_SessionId.
            if (callback != null)
            {
                if (www.responseHeaders.ContainsKey("SET-COOKIE"))
                {
                    DeserializeCookies(www.responseHeaders["SET-COOKIE"]);
                }
                // Removes BaseURL from the url so the line shows only the request path.
                DEBUG_LOG("<Recv> " + url.Replace(this.BaseURL, string.Empty) + " : " + www.text,"packet.log");
				// The callback gets the raw response text; turning it into rcode and data is left
				// to the callback, mostly through PublicReturnHandler.
				callback(www.text);
            }
        } 
		// Reached after both the error and the success branch, so www is released on each path
		// except the timeout, which releases it itself.
		www.Dispose();
		www = null;
        
    }

    /// <summary>
    /// Waits half a second of game time before an automatic retry. It calls the header-building
    /// overload, so the retry has its own FH-RID, shows progress whatever the original asked, and
    /// keeps the failure count passed in. It does not go through PostRequest, so isServerStop is
    /// not checked. The saved args already hold the usn and auth_token added on the first attempt.
    /// </summary>
    IEnumerator WaitNextTry(web_request req,int requests)
    {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(PostCommonRequest(req.url, req.args, req.callback, true, requests));
    }
 
	
	/// <summary>
	/// Posts to any given path with no arguments of its own and no progress indicator. PostRequest
	/// still adds usn and auth_token when the account has them. The reply goes through
	/// PublicReturnHandler with error popups on.
	/// </summary>
	public void REQ_Default(string url,Action<int,JsonData> On_Recv=null)
	{
		A2X.Log(url);				
		PostRequest(url,null, false,(string strJson)=>	{
			PublicReturnHandler(strJson,On_Recv);
		});
	}
	
	/// <summary>
	/// Shared reply decoder. It reads rcode, takes the data object on success, sends failures to
	/// popups, and then calls callback with rcode and data. data stays null for every code except
	/// success and server block, so callers must check rcode before using it. The REQ_ methods here
	/// ignore the returned rcode.
	/// </summary>
	public int PublicReturnHandler(string strJson,Action<int,JsonData> callback, bool popErrorMsg = true)
	{
		A2X.Log(strJson);
		JsonData jsonObj = JSON.Parse(strJson);
		JsonData data = null;
		int rcode = jsonObj.GetInt("rcode");
		if (rcode == (int)DALSANEX_ERROR.SUCCESS)
		{
			data = jsonObj.GetObject("data");
		}
		else if (rcode == (int)DALSANEX_ERROR.ERR_SERVER_BLOCK)
		{
            // A block reply can carry its details in a data object or as a top-level message. If
            // data is present, only its type and message are read.
            if (jsonObj.ContainsKey("data"))
            {
                data = jsonObj.GetObject("data");
            }

            string strType = string.Empty;
            string strMsg = string.Empty;
            if (data != null)
            {
                if (data.ContainsKey("type"))
                {
                    strType = data.GetString("type");
                }
                if (data.ContainsKey("message"))
                {
                    strMsg = data.GetString("message");
                }

                // 데이터를 패킷에 추가로 보내준다.
                if (strType == "Periodic")
                {
                    // Periodic blocks add the time window on a new line. Example: message M with
                    // start_time S and end_time E becomes M, a newline, then S~E.
                    string startTime = data.GetString("start_time");
                    string endTime = data.GetString("end_time");

                    strMsg += "\n";
                    strMsg += (startTime + "~" + endTime);
                }
            }
            else if (jsonObj.ContainsKey("message"))
            {
                strMsg = jsonObj.GetString("message");
            }

			// Set before the popup opens, so each PostRequest made while it is open is dropped.
			// The callback further down still runs right away, before the player closes the popup.
			isServerStop = true;
			ClientNet.popErrorMsgBox(rcode, strMsg, (o) =>
			{    
                // When the popup closes: outside the login scene the player is logged out; inside
                // it, only the social platform instance is cleared. Either way isServerStop is
                // then cleared, and PostRequest sends again.
                if (LoginScene.Instance == null) //로그인 씬이 아니라면 로그아웃처리후 
                {
					PlayerHeros.Logout(); //이경우는 바로 로그인씬으로 가는거
				}
                else
                {
                    PlatformServiceInst.ClearSocialInstance(); // 로그인씬 일때 실행하는것
                }
                isServerStop = false; 
			});
		}else 
        { //팝업처리를 원할때만 팝업을 띄우게한다
            // With popErrorMsg false the caller gets rcode and null data and has to report the
            // error itself. Many REQ_ methods here pass false.
            if(popErrorMsg)
            {
				string strMsg = jsonObj.GetString("message");				
				// If err_code is present it is added in brackets. Example: message M with err_code
				// 12 becomes "M(12)" in the popup.
				if(jsonObj.ContainsKey("err_code"))
				{
                    string strRcode = strMsg;
                    strMsg = strRcode + "(" + jsonObj.GetInt("err_code") + ")";
				}
				ClientNet.popErrorMsgBox( rcode,  strMsg, null);
			}
		}
			
		// Runs for every rcode, success or not, after any popup has been asked for.
		if (callback != null)
		{
			callback(rcode, data);
		}

		return rcode;
	}
    
	/// <summary>
	/// Entry point for every call here. When the account has a usn or token, the caller's Args is
	/// changed in place: a null Args becomes a new dictionary, and usn and auth_token are added
	/// unless already there. With neither value set, a null Args stays null and no form body is
	/// sent.
	/// </summary>
	public void PostRequest(string path, Dictionary<string, object> Args, bool showProgress = true,Action<string> callback=null)
	{
		// A dropped request is not queued or retried, and its callback never runs.
		if(isServerStop) //지금 점검중이면 보내지 말자
			return;
		// Either value alone is enough to enter this block, and each one is added only if it is
		// non-empty. A usn or auth_token the caller already put in Args is kept instead of the
		// stored one.
		if(!string.IsNullOrEmpty(UserAccount.USN) || !string.IsNullOrEmpty(UserAccount.AuthToken))
		{
			if (Args == null)
			{
				Args = new Dictionary<string, object>();
			}

			if (!string.IsNullOrEmpty(UserAccount.USN) && !Args.ContainsKey("usn"))
				Args.Add("usn", UserAccount.USN);
			if (!string.IsNullOrEmpty(UserAccount.AuthToken)  && !Args.ContainsKey("auth_token") )
				Args.Add("auth_token", UserAccount.AuthToken);
		}

        // path is added to BaseURL as it is, so it needs its own leading slash, as each path in
        // this class has.
        string url = this.BaseURL + path;
        if (Args != null)
			A2X.Log(path +"  "+UI_Utill.DictToString(Args));
        
        // requests takes its default of 0 here, which starts the three-attempt error count.
        StartCoroutine(PostCommonRequest(url , Args,callback, showProgress));
	} 
	
    public static void DEBUG_LOG(string str,string file = "packet.log")
    {
    }

    

    //GUEST ID를 발급한다
    public void REQ_GuestID(Action<int,JsonData> OnRecv)
	{
		// Makes the guest id locally and sends no request. The id is the local time as
		// DateTime.ToString text, so its format depends on the device culture, and two calls in
		// the same second give the same id. OnRecv is called at once with code 0, so it must not
		// be null.
		A2X.Log("REQ_GuestID");
        //서버와의 통신으로 받아오는것이 아니라 클라이언트 내부에서 발급받게된다
		JsonData jsonObj = new JsonData();
		jsonObj.Add("id", DateTime.Now.ToString());
		OnRecv(0, jsonObj);
	}
    
    //IOS, Android
    public void REQ_DeviceCreate(string id,string accountType,bool is_new_platform=false,Action<int,JsonData> On_DeviceCreate=null)
	{		
		// Sends the platform account together with a description of the device. is_new_platform
		// goes out as True or False text, and max_texture_size as its number text.
		A2X.Log("REQ_DeviceCreate");
        var args = new Dictionary<string, object>();
		args.Add("platform", accountType);
		args.Add("platform_id", id);
        args.Add("is_new_platform", is_new_platform);        
        args.Add("os", SystemInfo.operatingSystem);
        args.Add("device_model", SystemInfo.deviceModel);
        args.Add("device_unique", SystemInfo.deviceUniqueIdentifier);
        args.Add("device_type", SystemInfo.deviceType.ToString());
        args.Add("device_name", SystemInfo.deviceName);
        // SystemInfo reports memory in MB, and it is turned into GB text with one decimal. For
        // example 3072 MB gives 3072 / 1024 = 3.0 and is sent as "3.0(GB)". N1 follows the current
        // culture, so the decimal separator and grouping can differ between devices.
        args.Add("system_memory_size", (((float)SystemInfo.systemMemorySize / 1024f).ToString("N1") + "(GB)"));
        args.Add("graphics_memory_size", ((float)SystemInfo.graphicsMemorySize/ 1024f).ToString("N1") + "(GB)");
        args.Add("max_texture_size", SystemInfo.maxTextureSize);
        string invitUsn = MonoSingleton<BranchManager>.instance.GetInviterUSN();
        args.Add("inviter", invitUsn);

        PostRequest("/account/deviceCreate", args,true,(string strJson)=>{
            PublicReturnHandler(strJson,On_DeviceCreate);     
         });
    }



    public void REQ_AccountCreate(string nick_name, bool is_tutorial,Action<int,JsonData> On_Recv)
	{
		// is_tutorial is sent as True or False text under the key __is_tutorial__. Error popups
		// are left on.
		A2X.Log("REQ_AccountCreate");
        var args = new Dictionary<string, object>();
		args.Add("nick_name", nick_name);
		args.Add("__is_tutorial__", is_tutorial);
		PostRequest("/account/create", args,true,(string strJson)=>{			
			PublicReturnHandler(strJson,On_Recv);
        });
    }
  

    /// <summary>
    /// /account/auth
    /// </summary>
    //서버는 이거 4개만 알고있으면 됨ㅋ	
    // 인증
    // 패킷 처리, 1000 에러. (서버 오류)..   
    public void REQ_Auth(Action<int, JsonData> On_Result = null)
	{
        // Authenticates again with the platform id and type already stored on UserAccount.
        REQ_Auth(UserAccount.accountID, UserAccount.accountTYPE, On_Result);
	}

	/// <summary>
	/// Starts a fresh authentication. The session id and AuthToken are replaced before PostRequest
	/// runs, so this post carries the fixed cookie value below and no auth_token. The reply's
	/// SET-COOKIE then sets the new session. usn is still added if UserAccount.USN is set, and
	/// errors are not shown as popups.
	/// </summary>
	public void REQ_Auth(string id,string type,Action<int,JsonData> On_Result=null)
	{
		A2X.Log("REQ_Auth");
		Dictionary<string, object> args = new Dictionary<string, object>();
		args.Add("platform", type);
		args.Add("platform_id", id);
		// os is sent as android here whatever platform the game runs on.
		args.Add("os", "android");
		args.Add("is_guest_code", false);
		args.Add("push_meta", OneSignalMgr.jsnResult);

		// Must come before PostRequest, because the header-building overload reads m_SessionId
		// when it is called, not when the coroutine runs.
		m_SessionId = "xxx";
		// Cleared before PostRequest so the auth_token argument is not added to this request.
		UserAccount.AuthToken = string.Empty;
		PostRequest("/account/auth", args,true,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});
		
	}



    // 인증
    //  단순한 guest_id 값으로 로그인을 하는 것이 아니라, 통신 도중에 랜덤으로 만들어진 guest_code(ex:zsdfwefvdsafdw// 이런거)가 반영되는 부분
	public void REQ_Auth_GuestCode(string guest_id, string guest_code,Action<int,JsonData> On_Result = null)
	{
		// Authenticates a guest using the guest code, with no progress indicator and no popups.
		// Unlike REQ_Auth it keeps the current session id and AuthToken, so they are sent along if
		// set.
		A2X.Log("REQ_Auth");
        var args = new Dictionary<string, object>(); 
        args.Add("platform", PLATFORM_ACCOUNT_TYPE.Guest.ToString());
		args.Add("platform_id", guest_id);
		args.Add("os", "android");
		args.Add("is_guest_code", true);
		args.Add("guest_code", guest_code);
		PostRequest("/account/auth", args,false,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});		
	}
	   
    // Guest strings
    public void REQ_GuestCode(Action<int,JsonData> On_Result=null)
	{
		// The only fields sent are the usn and auth_token that PostRequest adds, and error popups
		// are on.
		REQ_Default("/account/guestCode", On_Result);
	} 
	   
	//계정이존재하는지 검사하기 제품에서는 필요없지만 테스트에서 있으면좋아서넣었다
	public void REQ_AccountCheckPlatform(string id,string type,Action<int,JsonData> On_Result=null)
	{
		// Sends the platform pair to check; popups are off, so the caller has to read rcode to
		// learn the outcome.
		A2X.Log("REQ_Auth");
        var args = new Dictionary<string, object>();  
        args.Add("platform", type);
		args.Add("platform_id", id);
		PostRequest("/account/checkPlatform", args,true,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});		
	}


    //계정을바꿔준다
    public void REQ_ChangePlatform(string id, string type,string usn, Action<int, JsonData> On_Result = null)
    {
        // The form carries only the new platform type and id. The account to change is identified
        // by the usn and auth_token that PostRequest adds.
        A2X.Log("REQ_ChangePlatform");
        var args = new Dictionary<string, object>();
        args.Add("change_platform", type);
        args.Add("change_platform_id", id);
        PostRequest("/account/changePlatform", args,false,(string strJson)=>{
            PublicReturnHandler(strJson, On_Result, false);
        });
    }


	// review 여부 텍스트 파일 설정!
	public void REQ_AccountReview(Action<int,JsonData> On_Result = null)
	{
		A2X.Log("REQ_AccountReview");
        // The form starts empty, so only the account fields from PostRequest are sent.
        var args = new Dictionary<string, object>();		
		PostRequest("/account/review", args,false,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});		
	}

	// 닉네임 설정
	public void REQ_AccountNickName(string nick_name ,Action<int,JsonData> On_Result=null)
	{
		A2X.Log("REQ_AccountNickName");
        var args = new Dictionary<string, object>();
		args.Add("nick_name", nick_name);
		PostRequest("/account/nickname", args,false,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});		
	}

	// log 보내기
	public void REQ_Log(string log,Action<int,JsonData> On_Result=null)
	{
		A2X.Log("REQ_Log");
        var args = new Dictionary<string, object>();			
		// The whole log text travels as the single form field client_log, with no progress
		// indicator and no popups.
		args.Add("client_log", log);
		PostRequest("/log/client", args,false,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});		
	} 


	// 개별 튜토리얼
	public void REQ_LogGuid(string guide_id, string use_type, string action_type,Action<int,JsonData> On_Result=null)
	{
		A2X.Log("REQ_LogGuid");
        var args = new Dictionary<string, object>();		
		// Three text fields with no progress indicator and no popups, so logging never blocks the
		// screen.
		args.Add("guide_id", guide_id);
		args.Add("use_type", use_type);
		args.Add("action_type", action_type);
		PostRequest("/log/guide", args,false,(string strJson)=>{						
			PublicReturnHandler(strJson,On_Result, false);			
		});		
	}






   



    //튜토리얼 뽑기 완료후 서버에 보내는 패킷
    public void REQ_CharacterFirstSetting(Action<int, JsonData> On_Result = null)
    {
        A2X.Log("REQ_CharacterFirstSetting");
        // Empty argument dictionary: only the account fields from PostRequest go out, without
        // progress or popups.
        var args = new Dictionary<string, object>();
        PostRequest("/character/firstSetting", args, false, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Result, false);
        });
    }
    
    // 로그인
    public void REQ_CharacterLogin(Action<int,JsonData> OnRecv)
	{
		A2X.Log("REQ_CharacterLogin");
        // Sent without progress or popups; the caller decides from rcode what to show.
        var args = new Dictionary<string, object>();		
		PostRequest("/character/login", args,false,(string  strJson)=>	{
            PublicReturnHandler(strJson,OnRecv, false);
            
        });		
	}
    
	//캐릭터 정보를 얻어온다  그룹에 있는 캐릭터(Commander는 제외) 서버에 요청!
	public void REQ_CharacterStats(PartyGroup group,Action<int,JsonData> OnRecv)
	{		 
		// Collects the character ids of the group's filled slots, leaving out the player's own
		// hero. For members [hero, A, null, B] it sends ids [A, B]. A group holding only the hero,
		// or empty, still posts with an empty list.
		A2X.Log("REQ_CharacterStats");
		Dictionary<string, object> args=new Dictionary<string, object>();		
		JsonData idList=new JsonData();		 
		for(int i=0;i<group.Members.Length;i++)
		{		 
			if (group.Members[i] != null && group.Members[i] != PlayerHeros.Player){
				idList.Add(group.Members[i].Status.CHARID);
            }
		}
		args.Add("ids", idList);

		PostRequest("/character/stats", args,false,(string  strJson)=>	{		
			PublicReturnHandler(strJson,OnRecv, false);
			 
		});
    }     
    
    // 아이템
    public void REQ_ItemList(string type,int page,Action<int,JsonData> OnRecv)
	{
		A2X.Log("REQ_ItemList");
        var args = new Dictionary<string, object>();
        //Weapon, Armor, Shield, Helmet, Accessory
		args.Add("type", type);
        // page is an int here and becomes text only when the form is built.
        args.Add("page", page);
		PostRequest("/item/list", args,false,(string  strJson)=>	{
			 
			PublicReturnHandler(strJson,OnRecv, false);
		});		
	}


    // Weapon, Helmet, Armor, Shield, Accessory
    // item/change (파라미터 + 조건 /각각 다른 파라미터..)    

    // 보유의 수치가 에퀴핑/해지시(아이템 바꿀때드 마찬가지)
    //실제 변경할때는 CImprovement여기에서 해당 캐릭터를 찾아서 아이템을 선택한다  사실 UI타입에서 이미 캐릭터를 정해진 상태라.. 사실 타입이랑, 캐릭터 id만 있으면됨 ㅋ  
    public void REQ_ItemChange( CAlly actor, EquipInvenItem item, bool isEquip, Action<int, JsonData> OnRecv)
    {
        // Picks the slot type from the item's runtime class, checked in the order Weapon, Armor,
        // Accessory. Any other class logs an error and returns before posting, so OnRecv is never
        // called.
        string type = "";
        string subType = "";
        if (item is WeaponItem)
        {
            type = "Weapon";
        }
        else if (item is ArmorItem)
        {
            type = "Armor";
        }
        else if (item is AccessoryItem)
        {
            type = "Accessory";
        }
        else
        {
            A2X.LogError("type error " + item.Id); return;
        }

        subType = item.GetStaticInfo().Type; //  weapon이면 Polearm(무기 정보를 확인하여 타입을 넣어준다)  헬름은 필요없고, 아머는 light, heavy, shield,  arcessory는 ring, talisman

        // Comparing with PlayerHeros.Player chooses between the character endpoint and the ally
        // endpoint. Only the ally form needs the actor's CHARID.
        if (actor == PlayerHeros.Player) // 캐릭터 것도 바꾸자 ㅋㅋ
            REQ_ItemChangeCharacter(type, subType, item.UID, isEquip, OnRecv);
        else
        {
            REQ_ItemChangeAlly(actor.Status.CHARID, type, subType, item.UID, isEquip, OnRecv);
        }


    }
    /// <summary>
    /// equip goes out as True or False text. Both the progress indicator and error popups are on
    /// for this call.
    /// </summary>
    private void REQ_ItemChangeAlly(string ally_id, string type, string sub_type, string item_id, bool equip, Action<int, JsonData> OnRecv)
    {
        A2X.Log("REQ_ItemChangeAlly");
        var args = new Dictionary<string, object>();
        args.Add("ally_id", ally_id);
        args.Add("type", type);
        args.Add("sub_type", sub_type);
        args.Add("item_id", item_id);
        args.Add("equip", equip.ToString());

        PostRequest("/item/changeAlly", args, true, (string strJson) =>
        {

            PublicReturnHandler(strJson, OnRecv);

        });


    }

    /// <summary>
    /// Same form as the ally version without ally_id. The hero is identified only by the account
    /// fields PostRequest adds.
    /// </summary>
    private void REQ_ItemChangeCharacter(string type, string sub_type, string item_id, bool equip, Action<int, JsonData> OnRecv)
    {
        A2X.Log("REQ_ItemChangeAlly");
        var args = new Dictionary<string, object>();
        args.Add("type", type);
        args.Add("sub_type", sub_type);
        args.Add("item_id", item_id);
        args.Add("equip", equip.ToString());

        PostRequest("/item/changeCharacter", args, true, (string strJson) =>
        {

            PublicReturnHandler(strJson, OnRecv);

        });


    }

    /// <summary>
    /// Posts the item id with the ally id, with progress and error popups on.
    /// </summary>
    public void REQ_ItemUpgrade(string item_id, string ally_id, Action<int, JsonData> OnRecv)
    {
        A2X.Log("REQ_ItemUpgrade");
        var args = new Dictionary<string, object>();
        args.Add("item_id", item_id);
        args.Add("ally_id", ally_id);
        PostRequest("/item/upgrade", args, true, (string strJson) =>
        {

            PublicReturnHandler(strJson, OnRecv);

        });
    }

    // 강화가능여부
    public void REQ_ItemCheckUpgrade(string item_id, Action<int, JsonData> OnRecv)
    {
        A2X.Log("REQ_ItemCheckUpgrade");
        var args = new Dictionary<string, object>();
        // Only the item id is sent; the reply's rcode and data tell the caller whether an upgrade
        // is possible.
        args.Add("item_id", item_id);
        PostRequest("/item/checkUpgrade", args, true, (string strJson) =>
        {

            PublicReturnHandler(strJson, OnRecv);

        });
    }



   


    public void REQ_ItemTrade(string trade_id, int amount, Action<int, JsonData> OnRecv)
    {
        A2X.Log("REQ_ItemTrade");
        var args = new Dictionary<string, object>();
        args.Add("trade_id", trade_id); //9 11
        // amount is turned into text here, and trade_id is sent as given.
        args.Add("amount", amount.ToString());
        PostRequest("/item/trade", args, true, (string strJson) =>
        {

            PublicReturnHandler(strJson, OnRecv);

        });
    }





    public void REQ_CharacterCreate(string heroId, CFeature feature, Action<int,JsonData> On_Recv=null)
    {
        // Builds the new character from heroId plus five appearance values read from feature, each
        // sent as ToString text. Popups are on.
        A2X.Log("REQ_CharacterCreate"); 
        var args = new Dictionary<string, object>();

        args.Add("hero_id", heroId);
        args.Add("gender", feature.Gender);
        args.Add("face_type", feature.FaceType);
        args.Add("body_color", feature.BodyColorId);
        args.Add("hair_style", feature.HairStyle);
        args.Add("hair_color", feature.HairColorId);
        string path = "/character/create";
        PostRequest( path, args, true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }

    //캐릭터 정보 상세
    //target_usn -> USN
    //type -> Equip -> 장착장비 보여줌, Host -> 아직 모름 (서버) 
    //group_num  -> (자기자신은 있고 남은 동료 이벤트 캐릭은 없다,타인은 party그룹에 있는 것만 정보 넣어주세요!!)


    public void REQ_CharacterInfo(string type, string usn, bool isParty, bool showProgress,Action<int, JsonData> On_Recv = null)
    {
        // Wraps a single usn in a list and takes the same path as the list overload, including its
        // empty check.
        List<string> usnList = new List<string>();
        usnList.Add(usn);
        REQ_CharacterInfo(type, usnList, isParty, showProgress, On_Recv);
    }
    /// <summary>
    /// An empty list logs a warning and returns without posting, so On_Recv is never called.
    /// Otherwise the usns are copied in order into a JsonData array.
    /// </summary>
    public void REQ_CharacterInfo(string type,  List<string> usn_list, bool isParty, bool showProgress, Action<int, JsonData> On_Recv = null)
    {
		A2X.Log("REQ_CharacterInfo");  
        JsonData usnArray = new JsonData();
        if(usn_list.Count == 0)
        {
            A2X.LogWarning("usn count가 0이라서 패킷을 보내지 않는다.");
            return;
        }

        for (int i = 0; i < usn_list.Count; i++)
        {
            usnArray.Add(usn_list[i]);	
        }
        REQ_CharacterInfo(type, usnArray, isParty, showProgress, On_Recv);
    }

    /// <summary>
    /// isParty adds group_num 100. The usn array goes out as its ToString text under usn_list, and
    /// progress display follows the caller's showProgress.
    /// </summary>
    private void REQ_CharacterInfo(string type, JsonData json_list, bool isParty, bool showProgress, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_CharacterInfo");
        var args = new Dictionary<string, object>();
        args.Add("type", type);
        if (isParty)
        {
            args.Add("group_num", 100);	
		}		
		args.Add("usn_list", json_list);
		string url = "/character/infoSummary";
		PostRequest(url, args,showProgress, (string strJson) =>	{            
			PublicReturnHandler(strJson,On_Recv);
		});
    }

    public void REQ_CharacterInfoDetail(string target_usn, string type, bool isParty,Action<int,JsonData> On_Recv=null)
	{
		// Same group_num 100 rule as the summary request, but for one target usn and with no
		// progress indicator.
		A2X.Log("REQ_CharacterInfoDetail");
		var args = new Dictionary<string, object>();
		args.Add("target_usn", target_usn);
		if(isParty)
		{
			args.Add("group_num", 100);	
		}		
		args.Add("type", type);
		string url = "/character/infoDetail";
		PostRequest(url, args, false, (string strJson) =>	{            
			PublicReturnHandler(strJson,On_Recv);
		});
	}
 
    // RP소환
    public void REQ_BookSummon(string ally_id, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_BookSummon");
        var args = new Dictionary<string, object>();		
        // Only the ally id is sent; progress and error popups are on.
        args.Add("ally_id", ally_id);
        string url = "/book/summon";
        PostRequest(url, args,true, (string strJson) => {
            PublicReturnHandler(strJson,On_Recv);
        });		
    }

    // 동료 등록
    public void REQ_BookAlly(string ally_id, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_BookAlly");
        var args = new Dictionary<string, object>();		
        args.Add("ally_id", ally_id);
        string url = "/book/ally";
		PostRequest(url, args, true, (string strJson) => {
            PublicReturnHandler(strJson,On_Recv);
        });		
    }

    // 소환서 리스트
    public void REQ_BookList(string type, bool showProgress, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_BookAlly");
        var args = new Dictionary<string, object>();	
		// type chooses the list kind; progress display is left to the caller.
		args.Add("type", type); //summoned / ally
        string url = "/book/list";
		PostRequest(url, args, showProgress, (string strJson) => {
            PublicReturnHandler(strJson,On_Recv);
        });		
    }


    // 코스튬
    public void REQ_CostumeBuy(CActor actor, string costume_id, Action<int, JsonData> On_Recv = null)
    {
        // char_id is sent for both kinds of actor. char_type is Hero when actor is the player and
        // Ally otherwise.
        A2X.Log("REQ_CostumeBuy");
        var args = new Dictionary<string, object>();
        args.Add("costume_id", costume_id);
        args.Add("char_id", actor.Status.CHARID);        
        if (actor == PlayerHeros.Player)
        {
            //Hero: 메인 캐릭터, Ally:동료
            args.Add("char_type", "Hero");
        }
        else
        {
            args.Add("char_type", "Ally");
        }

        string url = "/costume/buy";
        PostRequest(url, args, true, (string strJson) =>
        {
            // Popups are off here, so the caller handles a failed purchase from rcode.
            PublicReturnHandler(strJson, On_Recv,false);
        });
    }
    // 코스튬 리스트
    public void REQ_CostumeList( Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_CostumeList");
        var args = new Dictionary<string, object>();
        string url = "/costume/list";
        PostRequest(url, args, true, (string strJson) =>
        {
            PublicReturnHandler(strJson,On_Recv);

        });
    }

    public void REQ_CostumeChange(CActor actor,string costume_id,bool is_equip, Action<int, JsonData> On_Recv = null)
    {
        // Hero and ally use different endpoints with nearly the same form. Only the ally form
        // names the character, through ally_id. is_equip goes out as True or False text.
        A2X.Log("REQ_CostumeChange");
        var args = new Dictionary<string, object>();
        string url = string.Empty;

        if (actor == PlayerHeros.Player)
        {
            url = "/costume/changeCharacter";
            args.Add("is_equip", is_equip.ToString()); //On = true, Off =  false
            args.Add("costume_id", costume_id);
        }
        else
        {
            url = "/costume/changeAlly";
            args.Add("ally_id", actor.Status.CHARID);
            args.Add("is_equip", is_equip.ToString()); //On = true, Off =  false
            args.Add("costume_id", costume_id);
        }

        PostRequest(url, args, true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv, true);

        });
    }



    public void REQ_LobbyEnter(Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_LobbyEnter");
        // Empty form without progress. Any error still opens a popup, since popErrorMsg keeps its
        // default.
        var args = new Dictionary<string, object>();

        string url = "/lobby/enter";
        PostRequest(url, args, false, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);

        });

    }


    
    public void REQ_LobbyReceiveItem(string item_produce_id, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_LobbyReceiveItem");
        var args = new Dictionary<string, object>();

        // Popups are off, so the caller decides what to show when claiming fails.
        args.Add("item_produce_id", item_produce_id); //받은 보상 
        string url = "/lobby/receiveItem";
        PostRequest(url, args, true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv,false);

        });

    }

    
    // 서버 데이터
    public void REQ_GetServerData(Action<int, JsonData> OnRecv)
	{
		A2X.Log("REQ_GetServerData");
		var args = new Dictionary<string, object>();
		// os is fixed to android. The request runs without a progress indicator, but error popups
		// stay on.
		args.Add("os", "android");
		PostRequest("/system/getServerData", args,false, (string  strJson)=>	{
			PublicReturnHandler(strJson,OnRecv);		
		});		
	}

	//판매
	public void REQ_ItemSellOne(InvenItem itm, int count, Action<int,JsonData> On_Recv=null)
	{
		// Wraps one item as a one-element sale list of type, item_id and count, and passes it to
		// REQ_ItemSell.
		A2X.Log("REQ_ItemSell");				
		JsonData saleList = new JsonData();		
		JsonData item = new JsonData();
		item.Add("type", InvenItem.GetType(itm));
		item.Add("item_id", itm.UID);  
		item.Add("count", count);  
		saleList.Add(item);
		REQ_ItemSell(saleList,On_Recv);
	}

	public void REQ_ItemSell(JsonData sale_list, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ItemSell");				
        var args = new Dictionary<string, object>();
        // The list becomes text here, so the form field holds the JsonData's ToString output.
        args.Add("sale_list", sale_list.ToString());
		string path = "/item/sale";
		PostRequest(path, args, false,(string strJson)=>{
            PublicReturnHandler(strJson, On_Recv);
		});
	}

	 

	// 보유/인벤 잠금 토글
	public void REQ_ItemLock(string type, string item_uid, bool is_lock, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ItemLock");		
        var args = new Dictionary<string, object>();
		//Weapon, AoS, Gold

		args.Add("type", type);
		args.Add("item_uid", item_uid);
		// is_lock is a bool and goes out as True or False text.
		args.Add("is_lock", is_lock);   // 서버는 is_lock 가 오면 잠금. 아니면 잠금해제 이고 아이템 하나와 통신을 주고 받음 
        string url  = "/item/lock";
		PostRequest(url, args,true,(string strJson)=>{			
			PublicReturnHandler(strJson,On_Recv);
		});
	}

	//---------------------------------------------------------------------------------------------------------------------------------------------------------------------

	// 그룹체인지
    // -> id , is_hero, idx를 보내면 서버에서 알아서 넣어준다(주인공은 자동으로 채워짐)
	public void REQ_GroupChange(PartyGroup group,Action<int, JsonData> On_Recv = null)
	{		
		// Sends one entry per slot, empty slots included, so the server gets the whole layout with
		// idx equal to the array position. Empty slots send an empty id and false flags. is_hero
		// is true only for the player's hero, and is_viewer is true for the member whose CHARID
		// equals group.viewer_id. Example: slots [hero, null, X] with viewer X give idx 0 hero,
		// idx 1 empty, idx 2 X as viewer.
		A2X.Log("REQ_GroupChange");				
        var args = new Dictionary<string, object>();
		args.Add("group_num", group.Index);
		
		JsonData jsoMembers = new JsonData();	
		for(int i=0;i<group.Members.Length;i++)
		{
			JsonData data = new JsonData();
			data.Add("idx", i);
			if (group.Members[i] == null)
			{
				data.Add("id",string.Empty);
				// Flags in this list are lower-case strings, not bools, so they are not turned
				// into True or False text.
				data.Add("is_hero", "false");
				data.Add("is_viewer", "false");				 
			}else if (group.Members[i] == PlayerHeros.Player)
			{
				data.Add("id", group.Members[i].Status.CHARID);
				data.Add("is_hero", "true");
				//보는 캐릭터일 경우 is_viewer를 true로
				if (group.viewer_id == group.Members[i].Status.CHARID)
					data.Add("is_viewer", "true");
				else
					data.Add("is_viewer", "false");
				 
            }else
            {
                data.Add("id", group.Members[i].Status.CHARID);
                data.Add("is_hero", "false");
                //보는 캐릭터일 경우 is_viewer를 true로
                if (group.viewer_id == group.Members[i].Status.CHARID)
                    data.Add("is_viewer", "true");
                else
                    data.Add("is_viewer", "false");
			}
			
			jsoMembers.Add(data);
		}
		// The member array is sent under the key monsters, next to the group number.
		args.Add("monsters", jsoMembers);
		
        string path = "/group/change";
		PostRequest(path, args,true, (string strJson)=>
		{
			PublicReturnHandler(strJson,On_Recv);
		});
	}
	// 동료뽑기
	public void REQ_Gacha(string gacha_id, string product_id, string collabo_id, Action<int,JsonData> On_Recv=null)
	{
		// Sends the gacha, product and collabo ids. Popups are off, so failures reach the caller
		// only as rcode.
		A2X.Log("REQ_Gacha");

        var args = new Dictionary<string, object>();		
		args.Add("gacha_id", gacha_id);   
		args.Add("product_id", product_id); 
        args.Add("collabo_id", collabo_id); 

      
        string path="/shop/gacha";
		PostRequest(path, args,true, (string strJson)=>
		{
			PublicReturnHandler(strJson,On_Recv, false); 
		});
	}

	// 무료 뽑기
	public void REQ_GachaFree(string gacha_id, string product_id, string collabo_id, bool own_ally_exclude, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_GachaFree");

        var args = new Dictionary<string, object>();			 
		args.Add("gacha_id", gacha_id);   
		args.Add("product_id", product_id);   
        args.Add("collabo_id", collabo_id);   
        // own_ally_exclude is a bool and goes out as True or False text.
        args.Add("own_ally_exclude", own_ally_exclude);   
		string path="/shop/gachaFree";
		PostRequest(path, args,true, (string strJson)=>
		{
			PublicReturnHandler(strJson,On_Recv, false); 
		});
	}

	// 티켓뽑기
	public void REQ_GachaTicket(string gacha_id, string product_id, string collabo_id, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_GachaTicket");

        // Same fields and popup rule as REQ_Gacha, sent to the ticket endpoint.
        var args = new Dictionary<string, object>();		
		args.Add("gacha_id", gacha_id); 
		args.Add("product_id", product_id);
        args.Add("collabo_id", collabo_id);

        string path="/shop/gachaTicket";
		PostRequest(path, args,true, (string strJson)=>
		{
			PublicReturnHandler(strJson,On_Recv, false); 
		});
	} 

	// 티켓 스텝 정보 얻기
	public void REQ_ShopGachaStep(Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ShopGachaStep");
        var args = new Dictionary<string, object>();		
        string url="/shop/gachaStep";
		PostRequest(url, args,true, (string strJson)=> {
			PublicReturnHandler(strJson,On_Recv);		  
		});		
	}
     

	//커맨더인지 동료인지에 따라서 사용하는 API가 달라요 주의하기
	public void REQ_CharGrow(CActor actor,string item_id, int item_num, Action<int,JsonData> On_Recv=null)
	{		 
		// Chooses the hero or ally endpoint by comparing actor with PlayerHeros.Player. Only the
		// ally call needs a character id.
		if (actor == PlayerHeros.Player)
        {
            REQ_HeroGrow(item_id, item_num, On_Recv);
        }
		else
        {
            REQ_AllyGrow(actor.Status.CHARID,item_id,item_num,On_Recv);
        }
    }
    

	// 동료성장
	private void REQ_AllyGrow(string ally_id,string item_id,int item_num,Action<int,JsonData> On_Recv=null)
	{
		// item_num is sent as text. The reply is forwarded as it is to On_Recv when On_Recv is
		// set.
		var args = new Dictionary<string, object>();
        args.Add("ally_id", ally_id);
		args.Add("item_id", item_id);
		args.Add("item_num",item_num.ToString());
		A2X.Log("REQ_AllyGrow : ");
		string url = "/grow/useExpAlly";
		PostRequest(url, args,true ,(string strJson) => {
			PublicReturnHandler(strJson, (rcode, jsonObj) =>
			{
				if(On_Recv!=null)
					On_Recv(rcode,jsonObj);
			});
		});				
	}

	// 주인공 성장
	private void REQ_HeroGrow(string item_id,int item_num,Action<int,JsonData> On_Recv=null)
	{
		// Same as the ally version without ally_id; the hero is identified by the account fields.
		var args = new Dictionary<string, object>();
		args.Add("item_id", item_id);
		args.Add("item_num",item_num.ToString());
		A2X.Log("REQ_HeroGrow : ");
		string url = "/grow/useExpCharacter";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, (rcode, jsonObj) =>
			{
				if(On_Recv!=null)
					On_Recv(rcode,jsonObj);
			});
		});		  
    }
     
	// 진화
	public void REQ_Evolve(CAlly actor,Action<int,JsonData> On_Recv=null)
	{
		// Same player-or-ally dispatch as REQ_CharGrow. The ally call sends the actor's CHARID;
		// the character call sends an empty form.
		if (actor == PlayerHeros.Player)
        {
            REQ_EvolveCharacter(On_Recv);
        }
		else
        {
            REQ_EvolveAlly(actor.Status.CHARID,On_Recv);
        }
    }


 
    private void REQ_EvolveAlly(string ally_id,Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_EvolveAlly");
		var args = new Dictionary<string, object>();
        args.Add("ally_id", ally_id);
		string url = "/evolve/ally";
        PostRequest(url, args,true, (string strJson) =>	{			
			PublicReturnHandler(strJson,On_Recv); 
		});
    }

    private void REQ_EvolveCharacter(Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_EvolveAlly");
        var args = new Dictionary<string, object>();
        
        string url = "/evolve/character";
        PostRequest(url, args,true, (string strJson) => {
            PublicReturnHandler(strJson,On_Recv);
        });
    }

    // Event
   public void REQ_EventList(Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_EventList");
        // Empty form with progress shown and error popups on.
        var args = new Dictionary<string, object>();

		string url = "/event/list";
		PostRequest(url, args,true,(string strJson)=>	{
			PublicReturnHandler(strJson,On_Recv);

		});		
	}



	public void REQ_EventAttend(string event_id, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_EventAttend");
        var args = new Dictionary<string, object>();					
		// Popups are off, so an attendance failure reaches the caller only through rcode.
		args.Add("event_id", event_id);        
        string url = "/event/attend";
		PostRequest(url, args, true,(string strJson)=>{
			PublicReturnHandler(strJson, On_Recv,false);
		});
	}

    public void REQ_BillingCheck(string product_id, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_BillingCheck");
        var args = new Dictionary<string, object>();		
        // Checks the product before purchase, with progress and popups on. The reply is passed
        // through to On_Recv when it is set.
        args.Add("product_id", product_id);        
        string url = "/billing/paymentCheck";
        PostRequest(url, args,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, (rcode, jsonObj) =>
            {
                if(On_Recv!=null)
                    On_Recv(rcode,jsonObj);
            });
        });
    }


    // 구글결제
    public void REQ_BillingPayload(Action<int, JsonData> On_Recv)
    {
        // Passes null arguments, so the form holds only the usn and auth_token PostRequest adds.
        // With neither set, no body is sent.
        PostRequest("/billing/paymentRequest", null,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }
    public void REQ_Billing(string product_id, string devPayload, string receipt,string signature, Action<int,JsonData> On_Recv = null)
	{
        // The payment_code field carries devPayload, next to the store's receipt and signature.
        var args = new Dictionary<string, object>();		
		args.Add("product_id", product_id);
        args.Add("payment_code", devPayload);
        args.Add("signature", signature);
		args.Add("receipt", receipt);

		string url = "/billing/google";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);

        });
	} 


	public void REQ_BillingTest(string product_id, Action<int,JsonData> On_Recv = null)
	{
        var args = new Dictionary<string, object>();		
		// Only product_id is sent, with progress and popups on.
		args.Add("product_id", product_id);

        string url = "/test/billing";
		PostRequest(url, args, true,(string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	} 

	// 길드 던전 일떄 호출된다
	public void REQ_PartyFieldList(Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_PartyList");
        string url = "/party/fieldList";
		// Null arguments, handled as in REQ_BillingPayload.
		PostRequest(url, null,true,(string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});		
	}

	// 파티던전 랭킹 정보
	public void REQ_PartyRanks(string party_field_id, int step_id , Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_PartyRanks");
		Dictionary<string, object> args = new Dictionary<string, object>();
		args.Add("party_field_id", party_field_id);
		// step_id is an int and becomes text when the form is built.
		args.Add("step_id", step_id);
        string url = "/party/ranks";
		PostRequest(url, args,false,(string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	} 


	//----------------------헬멧보기 처리---------------------
	public void REQ_Helmet(bool useHelmet, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_Helmet");				
        var args = new Dictionary<string, object>();
		// Lower-cased so the field reads true or false, not the True or False that bool.ToString
		// gives in other calls here.
		args.Add("helmet", useHelmet.ToString().ToLower());     
        string url = "/character/helmet";
		PostRequest(url, args,false, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	/// <summary>
	/// Posted with a null callback, so nothing handles the reply: no popup, no callback and no
	/// SET-COOKIE update.
	/// </summary>
	public void Push_CreateParty(string strDungeonId, Action<int,JsonData> On_Recv=null)
	{
		var args = new Dictionary<string, object>();
		args.Add("dungeon_id", strDungeonId);
        string url="/push/party_new";
		PostRequest(url, args,false, null);
	}

	public void Push_InviteParty(string strInviteUSN, string strDungeonId, Action<int,JsonData> On_Recv=null)
	{
		// Same null-callback posting as Push_CreateParty, with the invited usn and the dungeon id.
		var args = new Dictionary<string, object>();
		args.Add("target_usn", strInviteUSN);
		args.Add("dungeon_id", strDungeonId);
		string url="/push/party_invite";
		PostRequest(url, args,false, null);
	}

	public void Push_GuildTalk(string strMsg, Action<int,JsonData> On_Recv=null)
	{
		// Same null-callback posting; the message text is one form field.
		var args = new Dictionary<string, object>();
		args.Add("msg", strMsg);
		string url="/push/guild_msg";
		PostRequest(url, args,false, null);
	}

	//----------------------헬멧보기 처리---------------------

	// 캐릭터 검색
	public void REQ_CharacterSearch(string nick_name, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_CharacterSearch");
		var args = new Dictionary<string, object>();
		// Searches by nick name, with progress and popups on.
		args.Add("nick_name", nick_name);		
        string url = "/character/search";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	

	public void REQ_HelperList(string help_type,Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_HelperList");
		var args = new Dictionary<string, object>();
		// help_type picks the list; progress and popups are on.
		args.Add("help_type", help_type);
        string url = "/helper/list";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

    public void REQ_FriendUnfollow(string unfollow_usn, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_FriendUnfollow");
        var args = new Dictionary<string, object>();
        // Posts the usn to unfollow, with progress and popups on.
        args.Add("unfollow_usn", unfollow_usn);
		string url = "/friend/unfollow";
        PostRequest(url, args,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }

	public void REQ_FriendsRecommendList(int page, int limit, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_FriendsRecommendList");
		var args = new Dictionary<string, object>();
		// page and limit are sent as text.
		args.Add("page", page.ToString());
		args.Add("limit", limit.ToString());
		string url = "/friend/recommend";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}
 


	// 친구 목록 리스트
	public void REQ_FollowingList(int sort, Action<int,JsonData> On_Recv=null, bool isShowPrgs = true)
	{
		// Unlike most calls, progress display here follows isShowPrgs.
		A2X.Log("REQ_FollowingList");
		var args = new Dictionary<string, object>();
		args.Add("sort", sort.ToString());     
		string url = "/following/list";
		PostRequest(url, args,isShowPrgs, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}
	// 친구추가
	public void REQ_FriendFollow(string following, Action<int,JsonData> On_Recv=null, bool isShowPrgs = true)
	{
		A2X.Log("REQ_FriendFollow");
		var args = new Dictionary<string, object>();
		// Progress follows isShowPrgs; the followed id is one form field.
		args.Add("following", following);     
		string url = "/friend/follow";
		PostRequest(url, args,isShowPrgs, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	// 초대받은 리스트
	public void REQ_FollowerList(int offset,int limit,int sort,bool isShowPrgs = true, Action<int,JsonData> On_Recv=null)
	{
		// isShowPrgs comes before the callback in this signature, the reverse of REQ_FollowingList
		// and REQ_FriendFollow.
		A2X.Log("REQ_FollowerList");
		var args = new Dictionary<string, object>();		
		args.Add("offset", offset.ToString());
		args.Add("limit", limit.ToString());
		args.Add("sort", sort.ToString());
		string url = "/follower/list";
		PostRequest(url, args,isShowPrgs, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}
	//상대가 도움받은 횟수 보기
	//improve_state_type 0은 동료 3은 주인공이다
	// 현재는 다 ==0
	public void REQ_FriendsHelpeds(string helped_usns, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_FriendsHelpeds");
		var args = new Dictionary<string, object>();
		// helped_usns is sent as one string, not as a JSON array.
		args.Add("helped_usns", helped_usns);
		string url = "/friend/helpeds";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}
	



	// 퀘스트

	// 마지막 퀘스트 , 났는데...
    public void REQ_QuestLast(Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_QuestLast");
		// Empty form with progress and error popups on.
		var args = new Dictionary<string, object>();		
		string url = "/quest/last";
		PostRequest(url, args,true,(string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});		
	}


	// 퀘스트 리스트 ,,, 여기가 이제 이메일 견디니라...... 던전과 이벤트 정보
	public void REQ_QuestList(string scnenID, Action<int,JsonData> On_Recv=null,bool showPrgs=true)
	{
		A2X.Log("REQ_QuestList");
		var args = new Dictionary<string, object>();		
		// scene_id is sent as given; progress display follows showPrgs.
		args.Add("scene_id", scnenID);
		string url = "/quest/list";
		PostRequest(url, args,showPrgs,(string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});		
	}


    // 퀘스트 시작
    public void REQ_QuestStart(string quest_id, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_QuestStart");
        var args = new Dictionary<string, object>();
        // group_num is read from the player's current party group when this method is called, not
        // when the request is sent.
        args.Add("group_num", PlayerHeros.partyGroup.Index.ToString());
        args.Add("quest_id", quest_id);
        string url = "/quest/start";
        PostRequest(url, args, true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }

	// 퀘스트 업데이트 
	public void REQ_QuestUpdate(string quest_id, string objective_type, string sub_type, string sub_id, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_QuestUpdate");
		var args = new Dictionary<string, object>();
		// Hunt , Collect, TalkTo
		// Hunt -> "Monster", "Npc"
		// Collect -> "Item"
		// TalkTo -> "Npc"
		args.Add("quest_id", quest_id);
		// objective_type, sub_type and sub_id are passed through as they are.
		args.Add("objective_type", objective_type);
		args.Add("sub_type", sub_type);
		args.Add("sub_id", sub_id);
		string url = "/quest/update";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	// 퀘스트 완료
	public void REQ_QuestComplete(string quest_id, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_QuestComplete");
		var args = new Dictionary<string, object>();
		// Only the quest id is sent, with progress and popups on.
		args.Add("quest_id", quest_id);
		string url = "/quest/complete";
		PostRequest(url, args, true,(string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	// 퀘스트 포기
	public void REQ_QuestGiveUp(string quest_id, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_QuestGiveUp");
		var args = new Dictionary<string, object>();
		// Same form and options as REQ_QuestComplete, sent to the give-up endpoint.
		args.Add("quest_id", quest_id);
		string url = "/quest/giveUp";
		PostRequest(url, args, true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

    public void REQ_QuestChapterList(string chapter_id, Action<int, JsonData> On_Recv = null,bool showPrgs=true)
    {
		A2X.Log("REQ_QuestChapterList");
		var args = new Dictionary<string, object>();		
		// Progress display follows showPrgs; popups are on.
		args.Add("chapter_id", chapter_id);
		string url = "/quest/chapterList";
		PostRequest(url, args,showPrgs,(string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
    }

	// 퀘스트 확정
	public void REQ_QuestConfirm(string quest_id, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_QuestConfirm");
		var args = new Dictionary<string, object>();
		args.Add("quest_id", quest_id);
		string url = "/quest/confirm";
		// Sent without a progress indicator, but error popups are still on.
		PostRequest(url, args, false, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
	}

     
    // 퀘스트 버린거 되돌림
    public void REQ_QuestReset(Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_QuestConfirm");
        var args = new Dictionary<string, object>();
        string url = "/quest/reset";
        // Empty form, no progress indicator, popups on.
        PostRequest(url, args, false, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }

    //--------------------------------------
    //준비중이라 제품에는 들어가면 안됨
    // 자유 던전
    // 리스트
    public void REQ_FreeFieldList(Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_FreeFieldList");
        var args = new Dictionary<string, object>();
        // Empty form with progress and popups on.
        string url = "/freeField/list";
        PostRequest(url, args,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }


    // 던전(보스) 시작 (포기하면 /quest/giveUp 보내면됨
    public void REQ_FreeFieldStart(string free_field_id,string bag_id, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_FreeFieldStart");
        var args = new Dictionary<string, object>();
        args.Add("free_field_id", free_field_id);
        // Both the field id and bag id are sent as given.
        args.Add("bag_id", bag_id);
        string url = "/freeField/start";
        PostRequest(url, args,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }

    // 자유던전용 인벤리스트
    public void REQ_FreeFieldInvenList(Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_FreeInvenList");
        var args = new Dictionary<string, object>();
        // Empty form, so only the account fields go out.
        string url = "/invenBag/list";
        PostRequest(url, args,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }

    // 가방 받기
    public void REQ_FreeFieldInvenRecv(Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_FreeFieldInvenRecv");
        var args = new Dictionary<string, object>();
        string url = "/invenBag/recevieItem";
        // Empty form, with progress and popups on.
        PostRequest(url, args, true,(string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }


    // 가방 확장
    public void REQ_FreeFieldInvenExtend(bool is_extend, Action<int, JsonData> On_Recv = null)
    {
        A2X.Log("REQ_FreeFieldInvenExtend");
        var args = new Dictionary<string, object>();
		// is_extend is turned into True or False text here.
		args.Add("is_extend", is_extend.ToString());
        string url = "/invenBag/extend";
        PostRequest(url, args,true, (string strJson) =>
        {
            PublicReturnHandler(strJson, On_Recv);
        });
    }


	// 스킬 레벨업
	// 캐릭터
	// 단 Free 범위가있으므로 주의할것

    public void REQ_SkillUpgrade(CAlly actor, string skill_type,string skill_idx, Action<int, JsonData> On_Recv = null)
    {
        // Chooses the character or ally skill endpoint by comparing actor with PlayerHeros.Player.
        if (actor == PlayerHeros.Player)
        {
			REQ_SkillUpgradeCharacter(skill_type, skill_idx, On_Recv);
        }
        else
        {
			REQ_SkillUpgradeAlly(actor.Status.CHARID, skill_type, skill_idx, On_Recv);
        }
    }

	// 동료
	public void REQ_SkillUpgradeAlly(string monster_id, string skill_type, string skill_idx, Action<int, JsonData> On_Recv = null)
	{
		A2X.Log("REQ_SkillUpgradeAlly");
		var args = new Dictionary<string, object>();
		// The monster_id parameter is sent under the key ally_id.
		args.Add("ally_id", monster_id);
		args.Add("skill_type", skill_type);
		args.Add("skill_idx", skill_idx);
		string url = "/skill/upgradeAlly";
		PostRequest(url, args, true,(string strJson) => {
			PublicReturnHandler(strJson, On_Recv);

		});
	}

	// 캐릭터
	public void REQ_SkillUpgradeCharacter(string skill_type, string skill_idx, Action<int, JsonData> On_Recv = null)
	{
		A2X.Log("REQ_SkillUpgradeCharacter");
		var args = new Dictionary<string, object>();
		// Same form as the ally version without the character id.
		args.Add("skill_type", skill_type);
		args.Add("skill_idx", skill_idx);
		string url = "/skill/upgradeCharacter";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);

		});
	}


    //팀스킬 선택(캐릭터 에게만 해당된다)
	public void REQ_SkillSelectTeam(int group_num, string team_skill_id, Action<int, JsonData> On_Recv = null)
	{
		A2X.Log("REQ_SkillSelectTeam");
		var args = new Dictionary<string, object>();
		// group_num is sent as text together with the chosen team skill id.
		args.Add("group_num", group_num.ToString());
		args.Add("team_skill_id", team_skill_id);
		string url = "/skill/selectTeam";
		PostRequest(url, args, true,(string strJson) => {
			PublicReturnHandler(strJson, On_Recv);

		});
	}

	 
	// 팀 스킬 레벨업
	public void REQ_SkillUpgradeTeam(string team_skill_id, Action<int, JsonData> On_Recv = null)
	{
		A2X.Log("REQ_SkillUpgradeTeam");
		var args = new Dictionary<string, object>();
		// Only the team skill id is sent, with progress and popups on.
		args.Add("team_skill_id", team_skill_id);
		string url = "/skill/upgradeTeam";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);

		});
	}


	 
	// 팀 스킬 해금
	public void REQ_SkillOpenTeam(string team_skill_id, Action<int, JsonData> On_Recv = null)
	{
		A2X.Log("REQ_SkillOpenTeam");
		var args = new Dictionary<string, object>();
		// Same form and options as REQ_SkillUpgradeTeam, sent to the open endpoint.
		args.Add("team_skill_id", team_skill_id);
		string url = "/skill/openTeam";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);

		});
	}



    // 옵션
    public void REQ_OptionUpdate(Action<int, JsonData> On_Recv = null)
    {
        // Turns the current options into text and sends them through ClientNet.webServer, not this
        // instance. It then stores the same string as CachedOptionString straight away, before the
        // reply arrives and whether or not the request succeeds.
        string option = PlayerHeros.Account.option.ToString();
        ClientNet.webServer.REQ_OptionUpdate(option, On_Recv);
        PlayerHeros.Account.option.CachedOptionString = option;
    }

    public void REQ_OptionUpdate(string option, Action<int, JsonData> On_Recv = null)
	{
		A2X.Log("REQ_OptionUpdate");
		var args = new Dictionary<string, object>();
		args.Add("option", option);
		string url = "/option/update";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);

		});
	}

	// 상점 리스트
	public void REQ_ShopList(string category_id, Action<int,JsonData> On_Recv=null)
	{
		// Wraps a single category in an array and takes the same path as the array overload.
		string[] ar = new string[] { category_id };
		REQ_ShopList(ar, On_Recv);
	}

	public void REQ_ShopList(string[] category_ids, Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ShopList");
		var args = new Dictionary<string, object>();
		JsonData catArray = new JsonData();
		// Category ids are copied in order into a JsonData array, which goes out as its ToString
		// text.
		for (int i = 0; i < category_ids.Length; i++)
		{
			catArray.Add(category_ids[i]);	
		}

		args.Add("category_ids", catArray);
		string url = "/shop/list";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	// 구매
	public void REQ_ShopBuy(string category_id,string product_id, int product_idx,Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ShopBuy");
		var args = new Dictionary<string, object>();
		args.Add("category_id", category_id);
		args.Add("product_id", product_id);
		// product_idx is turned into text here; all three fields are sent with progress and popups
		// on.
		args.Add("product_idx", product_idx.ToString());
		string url = "/shop/buy";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	public void REQ_ShopRenew(string category_id,Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ShopRenew");
		var args = new Dictionary<string, object>();
		// Only the category id is sent.
		args.Add("category_id", category_id);
		string url = "/shop/renew";
		PostRequest(url, args, true,(string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}


	public void REQ_InvenExpand(string inven_type,Action<int,JsonData> On_Recv=null)
	{
		A2X.Log("REQ_ShopRenew");
		var args = new Dictionary<string, object>();
		// inven_type chooses which inventory to expand.
		args.Add("inven_type", inven_type);
		string url = "/inven/expand";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}



	// 업적정보 조회
	public void REQ_AchievementList(bool isBackGround,Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_AchievementList");
        var args = new Dictionary<string, object>();		
        string url = "/achievement/list";
		// A background fetch turns the progress indicator off; popups stay on.
		PostRequest(url, args, !isBackGround ,(string  strJson)=>
		{
			PublicReturnHandler(strJson,On_Recv);
		});		
	}


	// 업적보상 받기
	public void REQ_AchievementReward(string achievement_id, Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_AchievementReward");
        var args = new Dictionary<string, object>();
		// Only the achievement id is sent.
		args.Add("achievement_id", achievement_id);
        string url = "/achievement/reward";
		PostRequest(url, args,true, (string  strJson)=>
		{
			PublicReturnHandler(strJson,On_Recv);
		});		
	}

	// 메일
	public void REQ_MailList(int page, int limit, Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_MailList");
		var args = new Dictionary<string, object>();
		// page and limit are sent as text.
		args.Add("page", page.ToString());
		args.Add("limit", limit.ToString());
		string url = "/mail/list";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}

	public void REQ_MailReceive(string mail_id, Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_MailReceive");
		var args = new Dictionary<string, object>();
		// Only the mail id is sent, with progress and popups on.
		args.Add("mail_id", mail_id);
		string url = "/mail/receive";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}
	
	public void REQ_MailReceiveAll(int offset, int limit, Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_MailReceiveAll");
		var args = new Dictionary<string, object>();
		// offset and limit are sent as text.
		args.Add("offset", offset.ToString());
		args.Add("limit", limit.ToString());
		string url = "/mail/receiveAll";
		PostRequest(url, args, true,(string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		});
	}


	public void REQ_HelperSelectCard(string helper_gacha_code, string product_id, Action<int,JsonData> On_Recv = null)
	{
		A2X.Log("REQ_HelperSelectCard");
		var args = new Dictionary<string, object>();
		// Sends the helper gacha code and product id, with progress and popups on.
		args.Add("helper_gacha_code", helper_gacha_code);
		args.Add("product_id", product_id);
		string url = "/helper/selectCard";
		PostRequest(url, args,true, (string strJson) => {
			PublicReturnHandler(strJson, On_Recv);
		}); 
	} 


    // 아이템
   
    // 방치 레벨업 가능시 이벤트 체크 (서버에서 요청하면 응답해줌)
   
    public void REQ_ItemCount(string usn,string item_id, Action<int,JsonData> On_Recv = null)
    {
        // Wraps a single usn in a list and takes the list overload's path.
        List<string> _usnList = new List<string>();
        _usnList.Add(usn);
        REQ_ItemCount(_usnList, item_id, On_Recv);
    }

    public void REQ_ItemCount(List<string> usnList, string item_id, Action<int,JsonData> On_Recv = null)
    {	
		A2X.Log("REQ_ItemCount");

        var args = new Dictionary<string, object>();
		JsonData usns=new JsonData();
        // usns are copied in list order into a JsonData array and sent with the item id under the
        // key id.
        usnList.ForEach((usn)=>{
			usns.Add(usn);
        });
		args.Add("usns", usns);
		args.Add("id", item_id);
		string url = "/item/counts";
		PostRequest(url, args,true, (string strJson) =>
		{
			PublicReturnHandler(strJson, On_Recv);
		});
    }

    /// <summary>
    /// Value type holding what is needed to replay one request. Boxing it for the popup's object
    /// parameter copies it, so later changes to the local copy do not reach OnRetry. requests is
    /// the failure count the replay starts from.
    /// </summary>
    private struct web_request
    {
        public string url;
        public Dictionary<string, string> headers;
        public Dictionary<string, object> args;
        public Action<string> callback;
        public int requests;
    }
}
