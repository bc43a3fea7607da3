/*
 * Opens the full-screen shop and switches its product tabs. ShopItemInfo and ShopPropertyInfo are
 * plain field holders. Pop stores the requested category and product in statics, refreshes game
 * event data, and only then loads the prefab. Awake reads that static category to choose the
 * starting tab, so the statics must be set before the prefab exists. Tab clicks pick a product
 * list by comparing the toggle's label text with translated keys. OnDestroy takes the goods
 * display out of shop mode and may show the lobby panel again.
 */
using UnityEngine;

using System;
using fastJSON;

public class ShopItemInfo
{
	public int	product_idx;
	public string product_id;
	public int	quantity;		//구매량
	public string quality;

	public ShopItemInfo()
	{
	}
}

public class ShopPropertyInfo
{
	public string product_id;
	public string product_status;
	public int     discount_rate;
	public int     daily_count;
	public bool    is_first_buy;

	public ShopPropertyInfo()
	{
	}
}

public class PopShop : A2X_Full_Popup
{
	public ShopProductListPackage m_packageList;
	public ShopProductListCrystal    m_crystalList;
	public ShopProductListGold	   m_goldList;
	public ShopProductListETC	   m_EtcList;
	public ShopProductListFriend   m_FriendList;
	public ShopProductListElitePoint   m_ElitePointList;
	public CostumeList			   m_CostumeList;

	public UIToggle m_togPackage;
	public UIToggle    m_togCrystal;
	public UIToggle       m_togETC;
	public UIToggle       m_togFriend;
	public UIToggle       m_togElite;
	public UIToggle       m_togCostume;


	/// <summary>
	/// Static so that the value set in Pop is still there when Awake runs on the new prefab.
	/// </summary>
	private static string m_goCategory = null;
	public static string m_goProduct = null;
	
	public static void Pop(
		MonoBehaviour goUnder=null,Action<PopShop> onLoad = null,
		string goCategory = null, string goProduct = null) 
	{
		m_goCategory = goCategory;
		
		if (m_goCategory == "Package")
		{
			// A product target is kept only for "Package". Other categories clear it, so an
			// earlier target does not carry into later opens.
			m_goProduct = goProduct;
		}
		else
		{
			m_goProduct = null;
		}
		
		// 리스트 들어와있어도 갱신을 시켜줘야지!!
		{
			// The prefab is added only inside the ReqData callback, so the shop is built after
			// event data has been fetched.
			MonoSingleton<GameEventManager>.instance.ReqData(() => 
			{
				PopShop.AddFullUI<PopShop>("Prefabs/In_Asset/NGUI/Lobby/PopShop", (pop) =>
				                           {
					if (goUnder != null)
						UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject, 1);
					else
					{
						UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
					}
					
					if (onLoad != null)
					{
						onLoad(pop);
						// Cleared after the first call so this closure can invoke onLoad at most
						// once.
						onLoad = null;
					}
				}
				);
			});
		}
	}

	/// <summary>
	/// For each of the five known categories, one tab starts active. Null or unknown categories
	/// leave the prefab's own toggle settings.
	/// </summary>
	void Awake()
	{
		// 패키지는 가이드로 들어간 경우엔 패키지로..

		if(m_goCategory == "Crystal"){
			m_togPackage.startsActive = false;
			m_togCrystal.startsActive = true;
			m_togETC.startsActive	  = false;
			m_togFriend.startsActive	  = false;
			m_togElite.startsActive	  = false;
			m_togCostume.startsActive	  = false;
		}
		else if(m_goCategory == "ItemShop"){
			m_togPackage.startsActive = false;
			m_togCrystal.startsActive = false;
			m_togETC.startsActive	  = true;
			m_togFriend.startsActive = false;
			m_togElite.startsActive	 = false;
			m_togCostume.startsActive	  = false;
		}
		else if(m_goCategory == "FriendShop"){
			m_togPackage.startsActive = false;
			m_togCrystal.startsActive = false;
			m_togETC.startsActive	  = false;
			m_togFriend.startsActive	  = true;
			m_togElite.startsActive	 = false;
			m_togCostume.startsActive	  = false;
		}
		else if(m_goCategory == "EliteShop"){
			m_togPackage.startsActive = false;
			m_togCrystal.startsActive = false;
			m_togETC.startsActive	  = false;
			m_togFriend.startsActive	  = false;
			m_togElite.startsActive	 = true;
			m_togCostume.startsActive	  = false;
		}
		else if(m_goCategory == "Package"){
			m_togPackage.startsActive = true;
			m_togCrystal.startsActive = false;
			m_togETC.startsActive	  = false;
			m_togFriend.startsActive	  = false;
			m_togElite.startsActive	 = false;
			m_togCostume.startsActive	  = false;
		}

		if (UserGoodsInfo.instance != null) //유저가 골드와 크리스탈을 가지고 있는 정보에 상점 설정
			UserGoodsInfo.instance.ShopMenu(true);

		//상점 icon 갱신 필요 검사 신호 설정 시간 기록
		ShopCategoryData.isChecked = true;
		// The check time is kept in ShopCategoryData and also saved as a string in PlayerPrefs
		// under "shop_renewal_checkTime".
		ShopCategoryData.checkTime = System.DateTime.Now;
		PlayerPrefs.SetString("shop_renewal_checkTime", ShopCategoryData.checkTime.ToString());

	}

	void Start()
	{
				
		// The "PopShop destroy" label here matches the event that OnDestroy dispatches.
		UserGoodsInfo.AdjustGoodsDepthOver(this.gameObject, "PopShop destroy");

		AnalyticsTJ.ShowAd(true);
	}

	protected override void OnDestroy()
	{
		
		AnalyticsTJ.ShowAd(false);
		base.OnDestroy();

		if (UserGoodsInfo.instance != null)
			UserGoodsInfo.instance.ShopMenu(false);

		EventManager.dispatchEvent("PopShop destroy");

		// The lobby panel is shown again only when neither MyInfo nor PopGacha has a live
		// instance.
		if (MyInfo.m_Instance == null && PopGacha.m_Instance == null)
			LobbyUIPanel.SetVisible(true);


		UI_Utill.Destroy<PopSelectChar>(false);

		AnalyticsTJ.ShowAd(false);
	}

	public void OnClickHome()
	{
		MyInfo.ToLobby(true, null);
	}

	public override void OnClosePopup()
	{
		FadeClose(null);
	}
	
	void HideAllList()
	{
		m_packageList.gameObject.SetActive(false);
		m_crystalList.gameObject.SetActive(false);
		m_goldList.gameObject.SetActive(false);
		m_EtcList.gameObject.SetActive(false);
		m_FriendList.gameObject.SetActive(false);
		m_ElitePointList.gameObject.SetActive(false);
		m_CostumeList.gameObject.SetActive(false);
	}

	/// <summary>
	/// Ignores the deselect event. The tab is identified by the first UILabel found under the
	/// toggle, so changing label text or translations changes the routing. All lists are hidden
	/// before the chosen one is requested.
	/// </summary>
	public void OnClickToggle()
	{
		if (UIToggle.current.value == false)
			return;

		UILabel lblTitle = UI_Utill.GetComponentRecursively<UILabel>(UIToggle.current.gameObject);

		string currTitle = lblTitle.text;
		
		HideAllList();

		if( currTitle == LM.Tr("KEY_Package") )
		{
			m_packageList.ReqData("Package", true, (data) =>
		    {
		    });
		}
		else if( currTitle == LM.Tr("KEY_Crystal") )
		{
			m_crystalList.ReqData("Crystal", true, (data) =>
            {
			});
		}
		else if( currTitle == LM.Tr("KEY_Gold") )
		{
			m_goldList.ReqData("Gold", true, (data) =>
            {
			});
		}
		else if( currTitle == LM.Tr("KEY_ShopETC") )
		{
			// The ETC, Friend and Elite tabs pass false and read refresh info from the first
			// element of the reply. Package, Crystal and Gold pass true with empty callbacks.
			m_EtcList.ReqData("ItemShop", false, (data) =>
            {
				JsonData recvData = (JsonData)data[0];
				m_EtcList.SetRefreshInfo(recvData);
			});
		}
		else if( currTitle == LM.Tr("KEY_ShopFriend") )
		{
			m_FriendList.ReqData("FriendShop", false, (data) =>
            {
				JsonData recvData = (JsonData)data[0];
				m_FriendList.SetRefreshInfo(recvData);
			});
		}
		else if( currTitle == LM.Tr("KEY_ShopElitePoint") )
		{
			m_ElitePointList.ReqData("EliteShop", false, (data) =>
            {
				JsonData recvData = (JsonData)data[0];
				m_ElitePointList.SetRefreshInfo(recvData);
			});
		}
		else if( currTitle == LM.Tr("KEY_Costume") )
		{
			// The costume tab is only shown. No request is sent for it.
			m_CostumeList.gameObject.SetActive(true);
		}
	}
}
