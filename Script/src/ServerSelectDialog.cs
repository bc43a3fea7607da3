/*
 * Lets the user pick a server from a JSON list in the "ConnectURL" text resource before the Login
 * scene loads. Start connects the list view's callbacks and then LoadURL, which fills a
 * nick-to-entry map and the row list and preselects the entry matching the build's ConnectServer.
 * Clicking a row finds its entry by the label text through SelectButton, which stores the chosen
 * service, shows its web_url and redraws the rows. OK saves the choice, clears the base URL and a
 * ResourceDB flag, and reloads Login.
 */
using UnityEngine;

using System.Collections.Generic;

using fastJSON;

public class ServerSelectDialog : MonoBehaviour
{
    public CUIListView          m_ListView;
    public UILabel              server;

    private List<JsonData>      m_List = new List<JsonData>();
    private Dictionary<string, JsonData> dic = new Dictionary<string, JsonData>();
    /// <summary>
    /// This initial value stays selected if no entry's service matches the build's ConnectServer.
    /// </summary>
    private ServerConnect       selected_conn = ServerConnect.Service_jp_local_dev;

    public static void Create()
    {
        string prefabPath = "Prefabs/UI_Rsc/Login/ServerSelectDialog";
        GameObject obj = NGUIScene.AddChildFromRsc(prefabPath);
        // The dialog's panel depth is raised relative to the UI root so that it draws on top.
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, obj);
    }

    void LoadURL()
    {
        dic.Clear();

        TextAsset file = Resources.Load("ConnectURL") as TextAsset;
        JsonData load_data = JSON.Parse(file.text);
        List<object> data_list = load_data.m_ListData;

        foreach (JsonData data in data_list)
        {
            // Entries without a "service" key are skipped and never shown.
            if (!data.ContainsKey("service"))
                continue;

            string nick     = data.GetString("nick");
            string service  = data.GetString("service");
            ServerConnect svc   = service.ParseEnum<ServerConnect>();

            // A repeated nick makes Dictionary.Add throw, so every nick in the file must be
            // unique.
            dic.Add(nick, data);

            m_List.Add(data);

            if (svc == EditedBuildOption.ConnectServer)
            {
                SelectButton(nick);
            }
        }

        m_ListView.Reset();
        m_ListView.RefreshInitPanelPos();
    }
    
	void Start()
    {
        // The callbacks are attached before Init and before any data is loaded, so the list asks
        // for the count and rows only after they are in place.
        m_ListView.OnGetItemCount    += OnGetItemCount;
        m_ListView.OnUpdateItem      += OnUpdateItem;
        m_ListView.Init(-1);

        LoadURL();
	}

    public int OnGetItemCount()
    {
        return m_List.Count;
    }
    
    public void OnUpdateItem(int index, GameObject go)
    {
        UILabel _label = UI_Utill.GetComponentRecursively<UILabel>(go);
        _label.text = m_List[index].GetString("nick");

        string service  = m_List[index].GetString("service");
        ServerConnect svc   = service.ParseEnum<ServerConnect>();

        // Highlighting compares services, not nicks, so two entries with the same service are both
        // highlighted.
        if (svc == selected_conn)
        {
            go.GetComponent<UISprite>().spriteName = "btn_square_01";
            go.GetComponent<UIButton>().normalSprite = "btn_square_01";
        }
        else
        {
            go.GetComponent<UISprite>().spriteName = "btn_brown_square";
            go.GetComponent<UIButton>().normalSprite = "btn_brown_square";
        }
    }

    public void OnClickBtn()
    {
        // The row's label text is the entry's nick, which is the key SelectButton uses in dic.
        UILabel _label = UI_Utill.GetComponentRecursively<UILabel>(UIButton.current.gameObject);
        A2X.Log(string.Format("Click {0}",_label.text));

        SelectButton(_label.text);
    }

    void WriteIP(string ip)
    {
        server.text = ip;
    }

    private void SelectButton(string nick)
    {
        // An unknown nick throws KeyNotFoundException from the dictionary indexer.
        string service  = dic[nick].GetString("service");
        ServerConnect svc   = service.ParseEnum<ServerConnect>();

        selected_conn = svc;

        string web_url  = dic[nick].GetString("web_url");
        WriteIP( web_url );
        
        // Redrawing the rows lets OnUpdateItem move the highlight to the new selection.
        m_ListView.Refresh(false);
    }

    public void OnBtnClose()
    {
        Destroy(gameObject);
    }

    public void OnBtnOK()
    {
        // The base URL is cleared, and the new selection is saved before the Login scene reloads.
        ClientNet.webServer.BaseURL = string.Empty;
        GameSetting.SaveServerURL(selected_conn);
        ResourceDB.ClearFlag();
        AutoFade.LoadLevel("Login", 0f, 0.5f, 0.5f, Color.black, null);
    }
}
