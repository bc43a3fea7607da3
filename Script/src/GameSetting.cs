/*
 * Holds process-wide game settings as static fields and loads them once at startup. Init reads
 * debug flags and saved player preferences, picks the server to connect to, and sets the language
 * and frame rate. It then fills the connection URLs from the ConnectURL text resource by matching
 * the server name against each entry's service field. SaveServerURL and the Battle_Auto property
 * save later changes to player preferences as they happen.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using fastJSON;

public class GameSetting
{
    #region Public Method

    /// <summary>
    /// Runs only on its first call. The saved language, when present, is applied after the
    /// server-based default, so it overrides it. LoadConnectURL and ForceFrameRate come last
    /// because they depend on the server and flags chosen above.
    /// </summary>
    public static void Init()
    {
        if (isInit == true)
            return;
        isInit = true;
        //-------------------------------------------------------

        IsFPS = A2X.isLog();
        if (Debug.isDebugBuild)
            IsFPS = true;
        IsTEST = false;
        IsForceFrameRate = true;
        IsEffectToolScene = false;
        //-------------------------------------------------------
        ms_isBattleAuto = ExtendPlayerPrefs.GetBool("Battle_Auto");
        //-------------------------------------------------------
        JsonData jsonData = LoadConnecInfo();

        // With server selection enabled, the saved name is used as is. Otherwise it is adopted
        // only when the ConnectURL list has a matching entry, and if not, the build's default
        // server stays in place.
        if (IsSeverSelect == true)
        {
            string svrName = PlayerPrefs.GetString("ConnectServer", EditedBuildOption.ConnectServer.ToString());
            EditedBuildOption.ConnectServer = svrName.ParseEnum<ServerConnect>();
        }
        else
        {
            string savesvrName = PlayerPrefs.GetString("ConnectServer", EditedBuildOption.ConnectServer.ToString());
            if (string.IsNullOrEmpty(savesvrName) == false)
            {

                savesvrName.ParseEnum<ServerConnect>();
                if (isHaveConnectURL(savesvrName.ParseEnum<ServerConnect>(), jsonData))
                {
                    EditedBuildOption.ConnectServer = savesvrName.ParseEnum<ServerConnect>();
                }
            }

            // Two servers set a default language here, which the saved language below can still
            // replace.
            if (EditedBuildOption.ConnectServer == ServerConnect.Service_jp_biz)
            {
                LocalizeManager.CurrentLanguage = "kor";
            }
            else if (EditedBuildOption.ConnectServer == ServerConnect.Service_tw_live)
            {
                LocalizeManager.CurrentLanguage = "twn";
            }
        }

        string lang = ExtendPlayerPrefs.GetString("language", string.Empty);
        if (lang.IsNullOrEmpty() == false)
            LocalizeManager.CurrentLanguage = lang;

        BattleCameraType = PlayerPrefs.GetString("BattleCameraType", "T1");
        IsPlaySkillCut = ExtendPlayerPrefs.GetBool("IsPlaySkillCut", true);

        //-------------------------------------------------------
        LoadConnectURL(EditedBuildOption.ConnectServer, jsonData);

        ForceFrameRate();
    }

    /// <summary>
    /// Parses the ConnectURL text asset from Resources. Returns null and logs an error when the
    /// asset is missing.
    /// </summary>
    public static JsonData LoadConnecInfo()
    {
        TextAsset bindata = Resources.Load("ConnectURL") as TextAsset;

        if (bindata == null)
        {
            A2X.LogError("Load Failed!!! = not found ConnectURL");
            return null;
        }

        return JSON.Parse(bindata.text);
    }

    /// <summary>
    /// Matches the enum name against each entry's service value, ignoring case; for example,
    /// Service_tw_live matches "SERVICE_TW_LIVE". Entries that are not objects or lack service are
    /// skipped.
    /// </summary>
    public static bool isHaveConnectURL(ServerConnect server, JsonData data)
    {
        string serviceName = string.Empty;
        string setServer = server.ToString();
        setServer = setServer.ToLower();
        for (int i = 0; i < data.Count; i++)
        {
            JsonData urlData = data[i] as JsonData;

            if (urlData != null && urlData.ContainsKey("service"))
            {
                serviceName = urlData.GetString("service");
                serviceName = serviceName.ToLower();

                if (setServer == serviceName)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool LoadConnectURL(ServerConnect server)
    {
        JsonData jsonData = LoadConnecInfo();
        return LoadConnectURL(server, jsonData);
    }

    /// <summary>
    /// Copies four URLs from the first matching entry. With no match it logs an error, returns
    /// false and leaves the previous URL values unchanged. ConnectWebURL is not set here.
    /// </summary>
    public static bool LoadConnectURL(ServerConnect server, JsonData data)
    {
        bool suc = false;

        string serviceName = string.Empty;

        string setServer = server.ToString();
        setServer = setServer.ToLower();

        for (int i = 0; i < data.Count; i++)
        {
            JsonData urlData = data[i] as JsonData;

            if (urlData != null && urlData.ContainsKey("service"))
            {
                serviceName = urlData.GetString("service");
                serviceName = serviceName.ToLower();
                if (setServer == serviceName)
                {
                    ConnectPatchURL = urlData.GetString("editor_asset_bundle_cdn");

                    ConnectUploadURL = urlData.GetString("editor_asset_bundle_upload_url");

                    ConnectInitURL = urlData.GetString("web_url");

                    WebSite = urlData.GetString("web_link");

                    suc = true;
                    break;
                }
            }
        }

        if (suc == false)
        {
            A2X.LogError("not found Connect URL ");
        }

        return suc;
    }

    /// <summary>
    /// Does nothing when the FPS counter instance does not exist yet. Forced mode caps the rate at
    /// 45 frames per second; otherwise forcing is turned off.
    /// </summary>
    static void ForceFrameRate()
    {
        if (CodeStage.AdvancedFPSCounter.AFPSCounter.Instance == null)
            return;

        if (IsForceFrameRate == true)
        {
            CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForceFrameRate = true;
            CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = 45;
        }
        else
        {
            CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForceFrameRate = false;
            CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = -1;
        }
    }


    /// <summary>
    /// Saves the choice under the same key Init reads, so it applies on the next start, and reloads
    /// the URLs right away. Init itself is not rerun.
    /// </summary>
    public static void SaveServerURL(ServerConnect service)
    {
        PlayerPrefs.SetString("ConnectServer", service.ToString());
        EditedBuildOption.ConnectServer = service;
        LoadConnectURL(service);
    }
    #endregion

    #region Public Property

    /// <summary>
    /// Subscriber called with the new value each time Battle_Auto is set, even when the value is
    /// unchanged.
    /// </summary>
    public static Action<bool> ms_BattleAutoModifier;


    public static bool Battle_Auto
    {
        get { return ms_isBattleAuto; }
        // The value is saved to preferences before the subscriber is notified.
        set
        {
            ms_isBattleAuto = value;
            ExtendPlayerPrefs.SetBool("Battle_Auto", ms_isBattleAuto);

            if (ms_BattleAutoModifier != null)
                ms_BattleAutoModifier(ms_isBattleAuto);
        }
    }

    #endregion

    public static string ConnectPatchURL = string.Empty;
    public static string ConnectUploadURL = string.Empty;
    public static string ConnectInitURL = string.Empty;
    public static string ConnectWebURL = string.Empty;

    public static string WebSite = "http://www.mobirum.com/";
    public static string URLOfficial = "elchronica";
    public static string URLNotices = "article/list?bbsId=1746&cafeId=elchronica&sort=DATE";
    public static string URLTips = "article/list?bbsId=1762&cafeId=elchronica";
    public static string URLFAQ = "article/list?bbsId=1763&cafeId=elchronica";
    public static string WebURLConsult = "http://support.example/help/consult";
    public static string URLRules = "article/detail?cafeId=elchronica&bbsId=1774&id=756464";
    public static string URLPrivacy = "article/detail?cafeId=elchronica&bbsId=1774&id=756470";

    public static string MyExternalIP = string.Empty;

    // Update 이후 정상 실행됐을 경우 마크를 남기는 용도.
    public static int ApkBuildNumber = 0;

    /// <summary>
    /// The build date and build number are joined with no separator; for example, "abc" and 12 give
    /// "abc12".
    /// </summary>
    public static string BuildVersion { get { return string.Format("{0}{1}", EditedBuildOption.ApkBuildDate, ApkBuildNumber); } }

    public static string ServiceType = string.Empty;


    static bool ms_isBattleAuto = false;

    public static bool IsFPS = false;
    public static bool IsTEST = false;

    public static bool IsForceFrameRate = true;
    public static bool IsEffectToolScene = false;

    public static bool IsSeverSelect = false;

    /// <summary>
    /// Guard that makes Init run once per process.
    /// </summary>
    static bool isInit = false;

    public static string BundleVersion = "0.0.7";
    public static int BundleVersionCode = 19;

    public static List<string> gesiIPs = new List<string>();

    public static string BattleCameraType = "T1";

    public static bool IsPlaySkillCut = true;

    /// <summary>
    /// Fills the list only while it is empty, then checks for an exact match with MyExternalIP.
    /// While MyExternalIP is still empty, it returns false.
    /// </summary>
    public static bool isGesiIP()
    {
        if (gesiIPs.Count == 0)
        {
            gesiIPs.Add("203.0.113.1");
            gesiIPs.Add("203.0.113.2");
            gesiIPs.Add("203.0.113.3");
            gesiIPs.Add("203.0.113.4");
            gesiIPs.Add("203.0.113.5");
            gesiIPs.Add("203.0.113.6");
            gesiIPs.Add("203.0.113.7");
            gesiIPs.Add("203.0.113.8");
            gesiIPs.Add("203.0.113.9");
            gesiIPs.Add("203.0.113.10");
            gesiIPs.Add("203.0.113.11");
            gesiIPs.Add("203.0.113.12");
            gesiIPs.Add("203.0.113.13");
            gesiIPs.Add("Gesi");
        }

        if (gesiIPs.Contains(MyExternalIP))
        {
            return true;
        }

        return false;
    }
}
