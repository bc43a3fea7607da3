/*
 * Runs the full-screen gacha (random draw) shop: tabs for ally, weapon, armor and a collaboration
 * event, buttons for ticket, free, single and ten draws, and a preview that changes every 12 timer
 * ticks. Pop first loads event data and, when step-up events exist, the player's step progress,
 * then builds the prefab, hides lobby characters and raises panel depth. OnDestroy undoes each of
 * those changes. A tab toggle calls SetData to draw badges and price buttons, then SetPreviewActor
 * to build a random preview. A confirmed button press runs OnClickGachaE, which sends the request,
 * reloads step progress, plays the scene animation and then ResuleSequence to reveal each result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;

/// <summary>
/// Lives as one instance while open. Tab and button state is rebuilt from account, event and
/// product data on every tab change and after every draw.
/// </summary>
public class PopGacha : A2X_Full_Popup
{
	/// <summary>
	/// Shows the rotating 3D preview. For allies it swaps with m_txtrIllust through OnClick2D3D.
	/// </summary>
	public ModelFrame3D m_3dFrame;
	public UITexture m_txtrIllust;
	public ActorSimpleInfo m_SimpleInfo;
	public EquipItemBookInfo m_itemInfo;
	public UILabel m_LabelGachaDesc;

	public UIGrid m_gridToggle;
	public UIToggle m_togAlly;
	public UIToggle m_togWeapon;
	public UIToggle m_togArmor;
	public UIToggle m_togCollabo;

	public UIGrid m_gridBtn;
	public UIButton m_btnFree4Star;
	public UIButton m_btnFree;
	public UIButton m_btnOne;
	public UIButton m_btnTen;

	public GameObject m_UI_root;
	public GameObject m_PreviewInfoRoot;

	public UIButton m_btnTenSkip;

	/// <summary>
	/// These four vectors hold the illustration and 3D frame transforms captured on the first
	/// OnClick2D3D call. Vector3.zero in m_vOrgTxtrPos means "not captured yet".
	/// </summary>
	Vector3 m_vOrgTxtrPos = Vector3.zero;
	Vector3 m_vOrg3D_Pos = Vector3.zero;
	Vector3 m_vOrgTxtrScale = Vector3.zero;
	Vector3 m_vOrg3D_Scale = Vector3.zero;

	/// <summary>
	/// The preview objects are owned here and destroyed both when the preview is rebuilt and in
	/// OnDestroy.
	/// </summary>
	CAlly m_previewActor = null;
	GameObject m_previewModel = null;

	/// <summary>
	/// Set once the prefab has loaded inside Pop and cleared in OnDestroy, so it is null both
	/// before loading and after closing.
	/// </summary>
	public static PopGacha m_Instance = null;
	/// <summary>
	/// Tab requested by the caller. SetToggles reads it only when no collaboration event is open,
	/// and OnDestroy resets it.
	/// </summary>
	public static string OpenTab = string.Empty;

	/// <summary>
	/// Gacha type of the selected tab, set by SetBtn. The click handlers use it to look up
	/// products.
	/// </summary>
	string m_curType = null;

	/// <summary>
	/// One row of the server's "gacha_step" array, filled by FillObject from the matching JSON
	/// field names. step counts the step-up stages the player has already used for that gacha and
	/// product pair.
	/// </summary>
	public class GachaStep {
		public string gacha_id;
		public string product_id;
		public int step;
	}
	/// <summary>
	/// Static, so it survives between openings. Pop clears it, and it is refilled after a
	/// successful step request, both on opening and after each draw.
	/// </summary>
	static List<GachaStep> GachaStepList = new List<GachaStep>();
	/// <summary>
	/// Set by the skip button. The start wait loop and ResuleSequence poll it each frame to cut the
	/// reveal short.
	/// </summary>
	bool m_passTenEffect = false;

	/// <summary>
	/// Holds null until the first tab has been selected.
	/// </summary>
	public string CurType {
		get { return m_curType; }
	}
	
	/// <summary>
	/// Opens the popup only after event data has arrived. If step-up events exist, it also waits
	/// for a step request with result 0; on any other result the popup is not opened.
	/// </summary>
	public static void Pop( string openTab, MonoBehaviour goUnder = null, System.Action<PopGacha> onLoad = null)
	{
		OpenTab = openTab;

		// Cleared before any request, so stale step progress from an earlier opening can never
		// price a button.
		GachaStepList.Clear();

		// Deferred so that both event branches below can open the popup with the same setup.
		var popUp = new System.Action(()=> {
			A2X_Full_Popup.AddFullUI< PopGacha >("Prefabs/In_Asset/NGUI/Gacha/PopGacha" , (pop)=>{
				m_Instance = pop;
				
				// Lobby changes are applied only once the gacha scene exists, so each one runs
				// before onLoad sees the instance.
				GachaScene.ExistCheckAndAction( ()=>{
					GachaScene.Show(true);

					UI_Utill.ChangeLayerMask( PlayerHeros.Player.gameObject , "Character");
					MonoSingleton< OtherPlayerManager >.instance.ShowOtherPlayer(false);
					PlayerAllyCharacterList.HideAll(true);

					if(goUnder!=null)
						UI_Utill.SetPanelDepthUp(goUnder.gameObject , pop.gameObject , 1 , true );
					else
						UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot , pop.gameObject , 1 , true );

					//Bottom 밑에서는 OnDestroy에서 Depth 원복보정
					UserGoodsInfo.AdjustGoodsDepthOver( pop.gameObject , "PopGacha destroy" );
					
					// Done after the depth changes so the lobby position is saved while the popup
					// is already on top.
					UI_Utill.SaveLobbyPlayerPlace(true);

					if(onLoad!=null)
					{
						onLoad(m_Instance);
						// Nulled after the call so the callback runs at most once, even if the
						// exist-check action fires again.
						onLoad = null;
					}
				});
			}, true);
		});

		MonoSingleton< GameEventManager >.instance.ReqData( ()=>{
			// Passing null asks for step-up events of every gacha type. Any count above zero makes
			// the step progress required before pricing.
			if( GameEventManager.GetGachaStepUpInfo(null).Count > 0 )
			{
				ClientNet.webServer.REQ_ShopGachaStep((rcode, data)=>{
					// On a non-zero code the closure returns without calling popUp, so nothing is
					// shown.
					if( rcode != 0 )
						return;

					// Each array element becomes one GachaStep, appended to the list cleared
					// above.
					JsonData jdGachaStep = data.GetObject("gacha_step");
					for(int i=0; i<jdGachaStep.Count; ++i)
					{
						JsonData jd = (JsonData)jdGachaStep[i];

						GachaStep step = new GachaStep();
						jd.FillObject(step);
						GachaStepList.Add(step);
					}

					popUp();
				});
			}
			else
			{
				popUp();
			}
		});
	}

	public override void OnClosePopup()
	{
		FadeClose(null);
	}

	public void OnClickHome()
	{
		MyInfo.ToLobby(true, null);
	}

	/// <summary>
	/// Runs before Start and before the toggle callbacks, so the skip button is hidden until a draw
	/// actually starts.
	/// </summary>
	void Awake()
	{
		m_btnTenSkip.gameObject.SetActive(false);
		
		// Lobby의 경우 full popup이 떠 있으면 안된다
		UI_Utill.CloseAllPopUp();
	}

	// Use this for initialization
	void Start ()
	{
		//Set Player Control Off
		PlayerControlManager.SetMainCameraEnable( false );
		// Start turns off the main camera and nickname labels. OnDestroy turns them back on,
		// restoring nicknames to the player's lobby option.
		HasParent<CActor, Label_Nickname>.Show( false );

		// Other code can listen for "GachaOpen". OnDestroy sends the matching "PopGacha destroy",
		// and SetResultPop sends "GachaFinish".
		EventManager.dispatchEvent("GachaOpen", null);

		AudioLive.PlayBgMusic("envir_common", 1f, 1f);
	}

	/// <summary>
	/// Restores every lobby change made by Pop and Start. It also drops both timer listeners, so no
	/// callback can touch this popup's labels after it is gone.
	/// </summary>
	protected override void OnDestroy()
	{
		AudioLive.PlayBgMusic("bgm_Main", 1f, 1f);

		base.OnDestroy();

		// Reset here so a later Pop without a tab starts from an empty request.
		OpenTab = string.Empty;
		PlayerControlManager.SetMainCameraEnable( true );
		LobbyUIPanel.SetVisible(true);

		// Preview objects are not children of the popup, so they must be destroyed here
		// explicitly.
		if(m_previewActor!=null)
			Destroy(m_previewActor.gameObject);
		if(m_previewModel!=null)
			Destroy(m_previewModel);

		// Runs after the preview objects are destroyed and before the lobby UI and players are
		// shown again.
		GachaScene.DestroyRoom();

		LobbyUIPanel.ShowUserGoods("normal");
		HasParent<CActor, Label_Nickname>.Show( PopGameOptionLobby.showNickName );

		//Restore Control
		PlayerControlManager.Resume();
		MonoSingleton< OtherPlayerManager >.instance.ShowOtherPlayer(true);
		PlayerAllyCharacterList.HideAll(false);

		m_Instance = null;
		// Removes the free-countdown listener by its string tag and the preview timer by this
		// instance as tag, matching how each was added.
		EventManager.removeEventListenerByTag("SecTimerUnScaled" , "free_gacha_timer");
		EventManager.removeEventListenerByTag("SecTimer" , this);

		// Dispatched last, once every restore above is done. It uses the same tag that Pop passed
		// to AdjustGoodsDepthOver.
		EventManager.dispatchEvent("PopGacha destroy", null);
	}

	/// <summary>
	/// Redraws badges first, then prices. SetResultPop calls the same pair after a draw to pick up
	/// new tickets and step progress.
	/// </summary>
	void SetData(string type)
	{
		SetToggles();
		SetBtn(type);
	}

	/// <summary>
	/// Decides which buttons are visible from free status and ticket counts, then fills each
	/// visible button through the overload below.
	/// </summary>
	void SetBtn(string type)
	{
		m_curType = type;

		int ticket_4star = 0;
		int ticket_free = 0;
		bool isFreeOnce = false;

		// A free draw is available only when the account has free info for this type and its
		// countdown has reached 0.
		AccountInfo.FreeGacha freeInfo = PlayerHeros.Account.GetFreeGachaInfo(type);
		if(freeInfo!=null && freeInfo.next_free_sec==0)
			isFreeOnce = true;

		AccountInfo.TicketGachaInfo tmp = null;
		// "ThreeGrade" tickets drive the 4-star button. A count of 0 or missing ticket info hides
		// it.
		tmp = PlayerHeros.Account.GetTicketGachaInfo(type, "ThreeGrade");
		if(tmp!=null)
			ticket_4star = tmp.count;

		tmp = null;
		tmp = PlayerHeros.Account.GetTicketGachaInfo(type, "Free");
		if(tmp!=null)
			ticket_free = tmp.count;

		if(ticket_4star>0)
			m_btnFree4Star.gameObject.SetActive(true);
		else
			m_btnFree4Star.gameObject.SetActive(false);

		// The free-once state hides the ticket-free button, because the one-draw button then shows
		// the price 0.
		if(isFreeOnce)
		{
			m_btnFree.gameObject.SetActive(false);
			m_btnOne.gameObject.SetActive(true);
		}
		else
		{
			if(ticket_free>0)
			{
				m_btnFree.gameObject.SetActive(true);
				m_btnOne.gameObject.SetActive(false);
			}
			else
			{
				m_btnFree.gameObject.SetActive(false);
				m_btnOne.gameObject.SetActive(true);
			}
		}

		// Both paid buttons are switched on here, whatever the branch above chose, before the
		// overload may switch one off again.
		m_btnOne.gameObject.SetActive(true);
		m_btnTen.gameObject.SetActive(true);

		// The overload hides a button whose product is missing. That is why the activeSelf checks
		// come first and the grid reposition comes last.
		if(m_btnFree4Star.gameObject.activeSelf)
			SetBtn(m_btnFree4Star, type, "ThreeGrade", ticket_4star);
		if(m_btnFree.gameObject.activeSelf)
			SetBtn(m_btnFree, type, "Free", ticket_free);
		if(m_btnOne.gameObject.activeSelf)
			SetBtn(m_btnOne, type, "Once" , 0);
		if(m_btnTen.gameObject.activeSelf)
			SetBtn(m_btnTen, type, "Ten" , 0);

		// Repositioned after every visibility change so hidden buttons leave no gap.
		m_gridBtn.Reposition();
	}

	/// <summary>
	/// For each fixed tab, the sale badge means a discount event exists for that gacha id. The
	/// event badge means a step-up or rate-up event exists.
	/// </summary>
	void SetToggles()
	{
		// All three lists are fetched once and searched with Find, which returns null when no
		// entry matches.
		var gachaDiscountData = GameEventManager.GetGachaDiscountEvent();
		var gachaStepData = GameEventManager.GetGachaStepUpInfo(null);
		var gachaRateUpData = GameEventManager.GetGachaRateUpInfo();

		bool isSale = null != gachaDiscountData.Find( im => im.GachaId == "Armor" );
		bool isEvent = null != gachaStepData.Find( im => im.GachaId == "Armor" );
		
		// Rate-up data is checked only when no step-up entry was found, because either one turns
		// on the same badge.
		if( !isEvent )
			isEvent = null != gachaRateUpData.Find( im => im.GachaId == "Armor" );
		
		SetToggle ( m_togArmor, isSale, isEvent );

		//--------------------------------------------------------------------


		isSale = null != gachaDiscountData.Find( im => im.GachaId == "Weapon" );
		isEvent = null != gachaStepData.Find( im => im.GachaId == "Weapon" );
		
		if( !isEvent )
			isEvent = null != gachaRateUpData.Find( im => im.GachaId == "Weapon" );

		SetToggle ( m_togWeapon, isSale, isEvent );

		//-------------------------------------------------------------------------

		isSale = null != gachaDiscountData.Find( im => im.GachaId == "Ally" );
		isEvent = null != gachaStepData.Find( im => im.GachaId == "Ally" );
		
		if( !isEvent )
			isEvent = null != gachaRateUpData.Find( im => im.GachaId == "Ally" );

		SetToggle ( m_togAlly, isSale, isEvent );

		//--------------------------------------------------------------------
		
		if( GameEventManager.GetEventInfos("CollaboGacha" , true /* is opened */).Count == 0 )
		{
			// With no open collaboration event, the collaboration tab is hidden and the starting
			// tab follows OpenTab. A value other than "Ally", "Armor" or "Weapon" leaves every
			// startsActive unchanged.
			m_togCollabo.gameObject.SetActive(false);

			if(OpenTab=="Ally")
			{
				m_togCollabo.startsActive = false;
				m_togArmor.startsActive = false;
				m_togWeapon.startsActive = false;
				m_togAlly.startsActive = true;
			}
			else if(OpenTab=="Armor")
			{
				m_togCollabo.startsActive = false;
				m_togArmor.startsActive = true;
				m_togWeapon.startsActive = false;
				m_togAlly.startsActive = false;
			}
			else if(OpenTab=="Weapon")
			{
				m_togCollabo.startsActive = false;
				m_togArmor.startsActive = false;
				m_togWeapon.startsActive = true;
				m_togAlly.startsActive = false;
			}
		}
		else if( !TutorialManager.isMainTutorialInprogress() ) // 튜토리얼 진행중에는 오픈되지 않도록 수정
		{
			// Shown only outside the main tutorial. Its event badge is forced on, and it becomes
			// the default tab, ignoring OpenTab. If the event is open during the tutorial, neither
			// branch runs and the tab keeps its prefab state.
			m_togCollabo.gameObject.SetActive(true);

			// The sale check for this tab looks for the gacha id "CallaboFairy", not "Collabo".
			isSale = null != gachaDiscountData.Find(im => im.GachaId == "CallaboFairy");
			SetToggle(m_togCollabo , isSale , true );

			//Default Set
			m_togCollabo.startsActive = true;
			m_togArmor.startsActive = false;
			m_togWeapon.startsActive = false;
			m_togAlly.startsActive = false;
		}

		// Repositioned after 0.1 seconds rather than at once, so the grid lays out after the tab
		// activations above.
		DelayedCall.delayCall(0.1f , ()=>{
			m_gridToggle.Reposition();
		} , null);
	}

	/// <summary>
	/// Both child sprites must exist under the toggle, since GetComponent is called on the result
	/// of each search.
	/// </summary>
	void SetToggle(UIToggle tog, bool isSale, bool isEvent)
	{
		UISprite seventy = UI_Utill.findGameObjectRecursively(tog.gameObject, "SpriteEvent").GetComponent< UISprite >();
		UISprite sale = UI_Utill.findGameObjectRecursively(tog.gameObject, "SpriteSale").GetComponent< UISprite >();

		if(isEvent)
			seventy.gameObject.SetActive(true);
		else
			seventy.gameObject.SetActive(false);

		if(isSale)
			sale.gameObject.SetActive(true);
		else
			sale.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills one button's title and price labels for a product. The product is looked up by the tab
	/// type and subType; a missing product hides the button.
	/// </summary>
	void SetBtn(UIButton btn, string type, string subType, int freeTicket )
	{
		// The title child is searched only among direct children, while every other label is
		// searched by name below the button.
		UILabel lblTitle = btn.transform.Find("LabeTitle").GetComponent< UILabel >();
		UILabel lblDiscount = UI_Utill.FindGameObjectGetComponent< UILabel >(btn.gameObject, "LabelDiscount");
		UILabel lblPrice = UI_Utill.FindGameObjectGetComponent< UILabel >(btn.gameObject, "LabePrice");
		UILabel lblBeforePrice = UI_Utill.FindGameObjectGetComponent< UILabel >(btn.gameObject, "LabelBeforePrice");
		UILabel lblAfterPrice = UI_Utill.FindGameObjectGetComponent< UILabel >(btn.gameObject, "LabelAfterPrice");
		UILabel lblEvent = UI_Utill.FindGameObjectGetComponent< UILabel >(btn.gameObject, "LabelEvent");
		UILabel lblSubDesc = UI_Utill.FindGameObjectGetComponent< UILabel >(btn.gameObject, "LabelSubDesc");
		UISprite spFreeGacha = UI_Utill.FindGameObjectGetComponent< UISprite >(btn.gameObject, "SpriteFreeGacha");

		// The free marker starts hidden and is turned back on only for an available free single
		// draw.
		if(spFreeGacha != null)
			spFreeGacha.gameObject.SetActive(false);

		GachaProductInfo ginfo = null;

		ginfo = GachaProductData.GetData(type, subType);
		// With no product for this type and subType, the button is hidden and its labels keep
		// whatever they showed before.
		if(ginfo==null)
		{
			A2X.LogError("Can`t find : " + type + "  " + subType);
			btn.gameObject.SetActive(false);
			return;
		}

		A2X.Log("find : " + type + "  " + subType);
		btn.gameObject.SetActive(true);

		// 무료 무료 1회 여부
		var isFreeOnce = false;

		lblTitle.text = ginfo.Name;
		if("ThreeGrade"==subType)
		{
			// Ticket buttons show the count on a second line, for example a title plus "\nx3" for
			// three tickets. They return before any pricing, so their price labels are never
			// updated.
			lblTitle.text = lblTitle.text + "\nx" + freeTicket.ToString();
			return;
		}
		else if("Free"==subType)
		{
			lblTitle.text = lblTitle.text + "\nx" + freeTicket.ToString();
			return;
		}
		else if("Once"==subType)
		{
			// Only the single-draw button shows the free countdown. If the account has no free
			// info, the sub-description keeps its earlier state.
			AccountInfo.FreeGacha freeInfo = PlayerHeros.Account.GetFreeGachaInfo(type);
			if(freeInfo!=null && freeInfo.next_free_sec==0)
			{
				lblSubDesc.gameObject.SetActive(false);
				isFreeOnce = true;

				if(spFreeGacha != null)
					spFreeGacha.gameObject.SetActive(true);
			}
			else if(freeInfo!=null)
			{
				// The label is set once here and then refreshed every unscaled second by the
				// listener below.
				lblSubDesc.gameObject.SetActive(true);
				lblSubDesc.text = LM.Tr("KEY_NextFree") + " : " + (UI_Utill.SecToTimeStr(freeInfo.next_free_sec,true));
				
				// The old listener is removed first, so repeated SetBtn calls leave at most one
				// free-gacha timer running.
				EventManager.removeEventListenerByTag("SecTimerUnScaled" , "free_gacha_timer");
				EventManager.addEventListener("SecTimerUnScaled" , (e)=>{
					lblSubDesc.text = LM.Tr("KEY_NextFree") + " : " + (UI_Utill.SecToTimeStr(freeInfo.next_free_sec,true));	// UnscaledTimeGameTimer 컴포넌트에 의해 1초당 -1씩 감소된 수치를 사용해야하므로 변수를 들고잇지 않음
				}, "free_gacha_timer");
			}
		}

		// Prices follow a fixed priority: an available free draw, then an unfinished step-up
		// event, then a plain discount, then the list cost.
		var gachaDiscountData = GameEventManager.GetGachaDiscountEvent();
		var gachaStepData = GameEventManager.GetGachaStepUpInfo(type);

		var discountGachaData = gachaDiscountData.Find(im => im.ProductId == ginfo.Id);
		// The step-up entry must match both the product id and this tab's gacha type.
		var stepGachaData = gachaStepData.Find(im => im.ProductId == ginfo.Id && im.GachaId == type);	// gacha type이 필요함
		var rateupGachaData = GameEventManager.GetGachaRateUpInfo().Find(im => im.ProductId == ginfo.Id);

		lblEvent.text = string.Empty;

		GachaStep myGachaStepData = null;
		// A step-up whose stages are used up counts as absent. For example, with 3 stages and a
		// recorded step of 3, the code falls through to the plain discount or the list cost.
		if(stepGachaData != null)
		{
			myGachaStepData = GachaStepList.Find(info=> info.gacha_id == ginfo.GachaId && info.product_id == ginfo.Id);
			if(myGachaStepData != null && stepGachaData.Steps.Count <= myGachaStepData.step)
				stepGachaData = null;
		}

		// The event label is hidden by default and shown again only for a step-up stage with no
		// discount.
		lblEvent.gameObject.SetActive(false);
		// A free single draw shows the price 0 and hides the discount and before-price labels.
		if(isFreeOnce)
		{
			lblDiscount.gameObject.SetActive(false);
			lblPrice.gameObject.SetActive(true);
			lblBeforePrice.gameObject.SetActive(false);

			lblPrice.text = "0";
		}
		else if(stepGachaData != null)
		{
			int index = 1;
			int discountRate = 0;
			
			// With no recorded progress the first stage is used. Otherwise the recorded step
			// indexes the stage, and the check above keeps it below Steps.Count.
			if(myGachaStepData == null)
				index = 0;
			else
				index = myGachaStepData.step;
			
			discountRate = stepGachaData.Steps[index].DiscountRate;
			
			// A stage with a 0 discount shows its description in the event label next to the
			// normal price.
			if(discountRate == 0)
			{
				lblEvent.gameObject.SetActive(true);
				lblEvent.text = stepGachaData.Steps[index].Desc;
				
				lblDiscount.gameObject.SetActive(false);
				lblPrice.gameObject.SetActive(true);
				lblBeforePrice.gameObject.SetActive(false);
				
				lblPrice.text = ginfo.Cost.ToString();
			}
			else
			{
				lblDiscount.gameObject.SetActive(true);
				lblDiscount.text = discountRate.ToString() + "%\nOff";
				
				lblPrice.gameObject.SetActive(false);
				lblBeforePrice.gameObject.SetActive(true);
				
				lblBeforePrice.text = ginfo.Cost.ToString();
				// The discount is truncated toward zero. For example, cost 250 at 15 gives 250 -
				// (int)37.5 = 213.
				lblAfterPrice.text = (ginfo.Cost - (int)(ginfo.Cost * discountRate / 100f)).ToString();
			}
		}
		else if(discountGachaData != null)
		{
			// A plain discount event uses the same truncation. Cost 300 at 10 shows 300 as before
			// and 270 as after.
			var discountRate = discountGachaData.DiscountRate;
			
			lblDiscount.gameObject.SetActive(true);
			lblDiscount.text = discountRate.ToString() + "%\nOff";
			
			lblPrice.gameObject.SetActive(false);
			lblBeforePrice.gameObject.SetActive(true);
			
			lblBeforePrice.text = ginfo.Cost.ToString();
			lblAfterPrice.text = (ginfo.Cost - (int)(ginfo.Cost * discountGachaData.DiscountRate / 100f)).ToString();
		}
		else
		{
			lblDiscount.gameObject.SetActive(false);
			lblPrice.gameObject.SetActive(true);
			lblBeforePrice.gameObject.SetActive(false);
							
			lblPrice.text = ginfo.Cost.ToString();
		}
	}

	/// <summary>
	/// Replaces the preview with a new random ally, weapon or armor for the given tab. It then arms
	/// a timer that calls this method again after 12 timer seconds, so the preview keeps changing
	/// while the tab stays selected.
	/// </summary>
	public void SetPreviewActor(bool isCollabo , string type)
	{
		// Both old preview objects are destroyed and nulled first, so at most one preview exists
		// at a time.
		if(m_previewActor!=null)
			Destroy(m_previewActor.gameObject);
		
		if(m_previewModel!=null)
			Destroy(m_previewModel);
		
		m_previewModel = null;
		m_previewActor = null;
		
		if(type=="Ally")
		{
			// isCollabo selects the collaboration pool. If no character comes back, nothing is
			// shown, but the timer below is still armed.
			AllyCharacterInfo cInfo = GachaRecommandData.GetRandomCharInfo(isCollabo);
			if(cInfo!=null)
			{				
				m_LabelGachaDesc.gameObject.SetActive(true);
				m_itemInfo.gameObject.SetActive(false);
				m_SimpleInfo.gameObject.SetActive(true);
				m_SimpleInfo.SetActorInfo(cInfo.ElementId , cInfo.JobId , 1 , cInfo.ClassId , cInfo.Name , cInfo.Grade );
				
				// The actor gets a random weapon of its own grade and job before it is handed to
				// the 3D frame.
				m_previewActor = ActorManager.CreateAllyCharacter(cInfo.Id , true);

				WeaponInfo itemWpn = WeaponData.GetRandom(cInfo.Grade, cInfo.JobId , true);

				m_previewActor.ChangeWeapon( itemWpn );
				UI_Utill.SetJobTexture(m_txtrIllust , m_previewActor , "illust");
				// The illustration is turned on and the frame off right below. The OnClick2D3D
				// call at the end then flips them, so an ally preview ends up showing the 3D
				// frame.
				m_3dFrame.setActor(m_previewActor, isBoss:true, isStable:true);

				m_txtrIllust.gameObject.SetActive(true);
				m_3dFrame.gameObject.SetActive(false);
				
				// Placed at local z 3000, the same depth used for the weapon and armor model
				// roots.
				m_previewActor.transform.localPosition = new Vector3(0 , 0 , 3000);
				m_previewActor.InstantAnimation("idle_01", null, 0f);

				//Show Illust Case
				OnClick2D3D();
			}
		}
		else if(type=="Weapon")
		{
			m_LabelGachaDesc.gameObject.SetActive(false);
			m_txtrIllust.gameObject.SetActive(false);
			m_3dFrame.gameObject.SetActive(true);
			m_itemInfo.gameObject.SetActive(true);
			m_SimpleInfo.gameObject.SetActive(false);
			
			string dummyName = null;
			
			// Each weapon type maps to a dummy prefab with hand bones. An unknown type logs an
			// error and returns before the timer is armed, so the rotation stops there.
			WeaponInfo wpn = GachaRecommandData.GetRandomWeaponInfo();
			if(wpn.Type=="Sword")
				dummyName = "Dummy_Wpn_Sword";
			else if(wpn.Type=="Bow")
				dummyName = "Dummy_Wpn_Bow";
			else if(wpn.Type=="Blade")
				dummyName = "Dummy_Wpn_Blade";
			else if(wpn.Type=="Pistol")
				dummyName = "Dummy_Wpn_Pistol";
			else if(wpn.Type=="Wand")
				dummyName = "Dummy_Wpn_Wand";
			else if(wpn.Type=="Stick")
				dummyName = "Dummy_Wpn_Stick";
			else if(wpn.Type=="Polearm")
				dummyName = "Dummy_Wpn_Polearm";
			else if(wpn.Type=="Dagger")
				dummyName = "Dummy_Wpn_Dagger";
			
			if(dummyName.IsNullOrEmpty())
			{
				A2X.LogError("dummyName.IsNullOrEmpty() " +wpn.Type);
				return;
			}
			
			m_itemInfo.SetData(wpn);
			
			GameObject origObj = ResourceDB.GetResource( "Prefabs/In_Asset/Effect/Gacha/GachaDummy/"+dummyName );
			GameObject dummy = GameObject.Instantiate(origObj) as GameObject;
			
			Transform rHand = dummy.transform.Find("Rhand");
			Transform lHand = dummy.transform.Find("Lhand");
			
			// A fresh root is created each time. Both it and the dummy under it are owned through
			// m_previewModel.
			m_previewModel = new GameObject();
			m_previewModel.name = "ModelRoot";
			m_previewModel.transform.localPosition = new Vector3(0 , 0 , 3000);
			
			dummy.transform.parent = m_previewModel.transform;
			
			// A weapon may have a left-hand model, a right-hand model or both. Each is attached
			// only if the dummy has the matching bone.
			if(!wpn.LHandPrefab.IsNullOrEmpty() && lHand!=null)
			{
				GameObject model = ResourceDB.CreateInstance( wpn.LHandPrefab , null );
				
				// Setting transform.parent keeps the world pose, so the prefab's local pose is
				// saved first and restored after reparenting to keep its offsets relative to the
				// hand bone.
				Vector3 pos = model.transform.localPosition;
				Quaternion rot = model.transform.localRotation;
				Vector3 scale = model.transform.localScale;
				
				model.transform.parent = lHand;
				model.transform.localPosition = pos;
				model.transform.localRotation = rot;
				model.transform.localScale = scale;
			}
			if(!wpn.RHandPrefab.IsNullOrEmpty() && rHand!=null)
			{
				GameObject model = ResourceDB.CreateInstance( wpn.RHandPrefab , null );
				
				Vector3 pos = model.transform.localPosition;
				Quaternion rot = model.transform.localRotation;
				Vector3 scale = model.transform.localScale;
				
				model.transform.parent = rHand;
				model.transform.localPosition = pos;
				model.transform.localRotation = rot;
				model.transform.localScale = scale;
			}
			
			// The frame rotates the dummy, not the root. The dummy is then reset to the root's
			// origin.
			m_3dFrame.setModel(m_previewModel, isBoss:true, isStable:true);
			m_3dFrame.SetRotRoot(dummy);
			dummy.transform.localPosition = Vector3.zero;
		}
		else if(type=="Armor")
		{
			m_LabelGachaDesc.gameObject.SetActive(false);
			m_txtrIllust.gameObject.SetActive(false);
			m_3dFrame.gameObject.SetActive(true);
			m_itemInfo.gameObject.SetActive(true);
			m_SimpleInfo.gameObject.SetActive(false);
			
			string dummyName = null;
			
			GameObject origObj = null;
			Transform body = null;
			
			// Only "Body", "Helmet" and "Pants" have dummies. Each dummy is instantiated at once
			// and its attach bone is looked up by a lowercase child name.
			ArmorInfo armor = GachaRecommandData.GetRandomArmorInfo();
			if(armor.Type=="Body")
			{
				origObj = ResourceDB.GetResource( "Prefabs/In_Asset/Effect/Gacha/GachaDummy/Dummy_Armor_Body" );
				origObj = GameObject.Instantiate(origObj) as GameObject;
				body = origObj.transform.Find("body");
			}
			else if(armor.Type=="Helmet")
			{
				origObj = ResourceDB.GetResource( "Prefabs/In_Asset/Effect/Gacha/GachaDummy/Dummy_Armor_Helmet" );
				origObj = GameObject.Instantiate(origObj) as GameObject;
				body = origObj.transform.Find("helmet");
			}
			else if(armor.Type=="Pants")
			{
				origObj = ResourceDB.GetResource( "Prefabs/In_Asset/Effect/Gacha/GachaDummy/Dummy_Armor_Pants" );
				origObj = GameObject.Instantiate(origObj) as GameObject;
				body = origObj.transform.Find("pants");
			}
			
			if(UnityEngine.Random.Range(0,1)==1)
				dummyName = armor.Model + "_m";
			else
				dummyName = armor.Model + "_w"; // 임시
			
			// No attach bone, whether from an unknown type or a missing child, logs and returns
			// before the timer is armed.
			if(body==null)
			{
				A2X.LogError("dummyName.IsNullOrEmpty() " +armor.Type);
				return;
			}
			
			// The item info panel is filled before the model is built.
			m_itemInfo.SetData(armor);
			
			m_previewModel = new GameObject();
			m_previewModel.name = "ModelRoot";
			m_previewModel.transform.localPosition = new Vector3(0 , 0 , 3000);
			
			origObj.transform.parent = m_previewModel.transform;
			
			// The armor model is attached only when the load returns an object. The same
			// pose-keeping reparent is used as for weapons.
			if(!dummyName.IsNullOrEmpty() && body!=null)
			{
				GameObject model = ResourceDB.CreateInstance( dummyName , null );
				if(model!=null)
				{
					Vector3 pos = model.transform.localPosition;
					Quaternion rot = model.transform.localRotation;
					Vector3 scale = model.transform.localScale;
					
					model.transform.parent = body;
					model.transform.localPosition = pos;
					model.transform.localRotation = rot;
					model.transform.localScale = scale;
				}	
			}
			
			m_3dFrame.setModel(m_previewModel, isBoss:true, isStable:true);
			m_3dFrame.SetRotRoot(origObj);
			origObj.transform.localPosition = Vector3.zero;
		}
		
		// The countdown lives in the closure, so each call to this method starts again from 12.
		int nSec = 12;
		// Removing by this instance as tag leaves only the newest preview timer active.
		EventManager.removeEventListenerByTag("SecTimer" , this);
		EventManager.addEventListener("SecTimer" , (e)=>{
			// Each event carries the number of seconds that passed. Twelve events of 1, or four of
			// 3, reach zero.
			int n = (int)e._data;
			nSec -= n;

			if(nSec<=0)
			{
				nSec=0;
				EventManager.removeEventListener(e);

				// Fades the info out over 0.3 seconds, rebuilds the preview (which arms a new
				// timer), then fades back in.
				UI_Tweener.TweenAlpha(m_PreviewInfoRoot , 0.3f , 1 , 0 , ()=>{
					SetPreviewActor(isCollabo , type);
					UI_Tweener.TweenAlpha(m_PreviewInfoRoot , 0.3f , 0 , 1 , ()=>{} , UITweener.Method.EaseIn);
				} , UITweener.Method.EaseIn);
			}
		},this);
	}

	/// <summary>
	/// NGUI fires toggle callbacks both when a toggle turns off and when one turns on. Returning on
	/// false means only the newly selected tab rebuilds its content.
	/// </summary>
	public void OnToggleChar()
	{
		if(UIToggle.current.value==false)
			return;
		
		SetData("Ally");
		SetPreviewActor(false, "Ally");
		RedDotMgr.UpdateList(this);
	}
	public void OnToggleWeapon()
	{
		if(UIToggle.current.value==false)
			return;
		
		SetData("Weapon");
		SetPreviewActor(false, "Weapon");
		RedDotMgr.UpdateList(this);
	}
	public void OnToggleArmor()
	{
		if(UIToggle.current.value==false)
			return;

		SetData("Armor");
		SetPreviewActor(false, "Armor");
		RedDotMgr.UpdateList(this);
	}
	public void OnToggleCollabo()
	{
		if(UIToggle.current.value==false)
			return;
	
		// The collaboration tab prices "Collabo" products but previews from the collaboration ally
		// pool.
		SetData("Collabo");
		SetPreviewActor(true, "Ally");
		RedDotMgr.UpdateList(this);
	}
	
	/// <summary>
	/// Every draw button asks for confirmation first. Only OK starts the draw, using the product
	/// found for the current tab.
	/// </summary>
	public void OnClick4StarFree()
	{
		GachaProductInfo ginfo = null;
		ginfo = GachaProductData.GetData(m_curType, "ThreeGrade");

		// Ticket draws pass true, which sends the ticket request unless the product is an
		// available free single draw.
		var pop = PopTitleMsgBox.Pop( this ,  string.Empty , LM.Tr("KEY_1GachaAsk") , PopTitleMsgBox.MT_OK_CANCEL ,
	                               (op)=>{
			OnClickGacha(ginfo, true);
			RedDotMgr.UpdateList(this);
		},null);
		pop.SetCancelButtonLabel(LM.Tr("KEY_CancelGacha"));
		pop.SetOkButtonLabel(LM.Tr("KEY_Revolve"));
	}
	
	public void OnClickFree()
	{
		GachaProductInfo ginfo = null;
		ginfo = GachaProductData.GetData(m_curType, "Free");
		
		var pop = PopTitleMsgBox.Pop( this ,  string.Empty , LM.Tr("KEY_1GachaAsk") , PopTitleMsgBox.MT_OK_CANCEL ,
		                             (op)=>{
			OnClickGacha(ginfo, true);
		},null);
		pop.SetCancelButtonLabel(LM.Tr("KEY_CancelGacha"));
		pop.SetOkButtonLabel(LM.Tr("KEY_Revolve"));
	}
	
	public void OnClickOnce()
	{
		GachaProductInfo ginfo = null;
		ginfo = GachaProductData.GetData(m_curType, "Once");

		var pop = PopTitleMsgBox.Pop( this ,  string.Empty , LM.Tr("KEY_1GachaAskCrystal") , PopTitleMsgBox.MT_OK_CANCEL ,
		                             (op)=>{
			OnClickGacha(ginfo, false);
		},null);
		pop.SetCancelButtonLabel(LM.Tr("KEY_CancelGacha"));
		pop.SetOkButtonLabel(LM.Tr("KEY_Buy"));
	}
	
	public void OnClickTen()
	{
		GachaProductInfo ginfo = null;
		ginfo = GachaProductData.GetData(m_curType, "Ten");
		
		var pop = PopTitleMsgBox.Pop( this ,  string.Empty , LM.Tr("KEY_11GachaAskCrystal") , PopTitleMsgBox.MT_OK_CANCEL ,
		                             (op)=>{
			OnClickGacha(ginfo, false);
		},null);
		pop.SetCancelButtonLabel(LM.Tr("KEY_CancelGacha"));
		pop.SetOkButtonLabel(LM.Tr("KEY_Buy"));
	}
	
	/// <summary>
	/// Only sets a flag. The start loop and ResuleSequence notice it on their next frame.
	/// </summary>
	public void OnClickTenSkip()
	{
		m_passTenEffect = true;
		m_btnTenSkip.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reveals the drawn items one at a time, in the order of ids, with a grade sound and a result
	/// popup for each. It then shows the summary list and calls onEnd. The skip flag may end it
	/// early at several points.
	/// </summary>
	IEnumerator ResuleSequence(JsonData data, List<object> ids, string gachaID, System.Action onEnd)
	{
		// Tracks ids already revealed in this batch. A second copy of the same ally in a ten-draw
		// is therefore not marked new, even if the player did not own it before.
		List<object> idsTemp = new List<object>();
		GameObject efftPrefab = ResourceDB.GetResource("Prefabs/In_Asset/Effect/EF_Summon_02");

		// The loop index also tells the scene which ball to open.
		for(int i=0; i<ids.Count; ++i)
		{
			GachaScene.Instance.StopAnimation();
			GachaScene.Instance.GachaResult(i);
			AudioLive.PlayFxMusic("spark", false);

			// Checked after the ball opens, so a skip breaks straight to the summary after the
			// loop.
			if(m_passTenEffect == true)
				break;

			var efft = Instantiate(efftPrefab) as GameObject;
			efft.transform.parent = NGUIScene.guiRoot.transform;
			efft.transform.localPosition = Vector3.zero;

			// wait upper
			var isOneEnd = false;
			// Grade comes from ally data for ally draws and from the item's static info for
			// equipment. Grades 2 to 4 each have their own sound, and other grades play none.
			int nGrade = 0;
			if(gachaID == "Ally" || gachaID == "Collabo")
			{
				AllyCharacterInfo cInfo = AllyCharacterData.GetData((string)ids[i]);
				nGrade = cInfo.Grade;
				
			}else if(gachaID=="Weapon" || gachaID == "Armor" || gachaID == "Accessory")
			{
				EquipInvenItem itm = ids[i] as EquipInvenItem;
				EquipItemBase info = itm.GetStaticInfo<EquipItemBase>();
				nGrade = info.Grade;
			}
			if(nGrade == 2)
			{
				AudioLive.PlayFxMusic("U_marble_exp1", false);
			}else if(nGrade == 3)
			{
				AudioLive.PlayFxMusic("U_marble_exp2", false);
			}else if(nGrade == 4)
			{
				AudioLive.PlayFxMusic("U_marble_exp3", false);
			}

			// The scene calls this back when the ball animation for one item ends. The coroutine
			// waits on isOneEnd until the result popup closes.
			GachaScene.Instance.OnOneGachaEnd( ()=>{
				GachaScene.Instance.StopAnimation();
				
				// pass all
				if(m_passTenEffect == true)
				{
					// On skip, the wait is released and the effect is removed without opening a
					// result popup.
					isOneEnd = true;
					Destroy(efft);
					return;
				}
				
				if(gachaID == "Ally" || gachaID == "Collabo")
				{
					// An item counts as new only if it has not appeared earlier in this batch and
					// is not already owned.
					bool isNew =true;
					if( idsTemp.Contains(ids[i]) || (PlayerAllyCharacterList.FindByID((string)ids[i])!=null) )
						isNew = false;

					var iPop = PopCharGachaResult.Pop( (string)ids[i] , isNew , ()=>{
						isOneEnd = true;
					} , m_UI_root );
					UI_Tweener.TweenAlpha(iPop.gameObject , 0.4f , 0 , 1 , null , UITweener.Method.EaseIn );
					
					// Added after the check, so the first copy in a batch can still be reported as
					// new.
					idsTemp.Add(ids[i]);
				}else if(gachaID=="Weapon" || gachaID == "Armor" || gachaID == "Accessory")
				{
					EquipInvenItem item = (EquipInvenItem)ids[i];
					
					bool isNew = true;
					if( idsTemp.Contains(ids[i]) || PlayerInventory.IsOwnedItem( InvenItem.GetType(item) ,  item.GetStaticInfo().Id ) )
						isNew = false;

					var iPop = PopItemGachaResult.Pop( (EquipInvenItem)ids[i] , isNew ,  gachaID ,()=>{
						isOneEnd = true;
					} , m_UI_root );
					UI_Tweener.TweenAlpha(iPop.gameObject , 0.4f , 0 , 1 , null , UITweener.Method.EaseIn );
					
					idsTemp.Add(ids[i]);
				}
			});
			
			// Polled every frame. A skip during a result popup removes both popup types, opens the
			// summary and ends the coroutine.
			while(isOneEnd == false)
			{
				if(m_passTenEffect == true)
				{
					UI_Utill.Destroy<PopCharGachaResult>(false);
					UI_Utill.Destroy<PopItemGachaResult>(false);
					SetResultPop(data , ids);
					Destroy(efft);
					if(onEnd!=null)
						onEnd();
					m_btnTenSkip.gameObject.SetActive(false);
					UserGoodsInfo.instance.gameObject.SetActive(true);
					// This early exit skips the achievement refresh that the normal path runs
					// after the loop.
					yield break;
				}
				yield return null;
			}

			Destroy(efft);
		}

		// After the last item, any remaining result popups are removed before the summary list
		// opens.
		UI_Utill.Destroy<PopCharGachaResult>(false);
		UI_Utill.Destroy<PopItemGachaResult>(false);
		
		SetResultPop(data , ids);
		m_btnTenSkip.gameObject.SetActive(false);
		UserGoodsInfo.instance.gameObject.SetActive(true);

		// Achievement data is reloaded, and the lobby red dots are refreshed when it arrives.
		AchievementManager.ReqData( true,
			()=> RedDotMgr.UpdateRedDot(LobbyUIPanel.instance));

		if(onEnd!=null)
			onEnd();
	}
	
	/// <summary>
	/// Clears the scene balls, then either just fades the UI back in (no data) or opens the summary
	/// list. The summary fades the UI back only once it is closed.
	/// </summary>
	public void SetResultPop(JsonData data, List<object> ids)
	{
		GachaScene.Instance.ClearBall();

		if(data==null)
		{
			UI_Tweener.TweenAlpha(m_UI_root , 0.8f , 0 , 1  , null , UITweener.Method.EaseIn);
		}
		else
		{
			UI_Utill.Destroy<PopCharGachaResult>(false);
			UI_Utill.Destroy<PopItemGachaResult>(false);
			
			// Opened under this popup and raised above the goods bar by the depth call below.
			var pop = PopItemGetList.popBig(LM.Tr("KEY_GachaResultDesc") , gameObject );
			// The callback hides the wait indicator. When the count is 0 the list confirms itself,
			// so an empty result does not wait for the player.
			pop.SetGachaDataAndRecv(data , (nCount) => {
				WaitPrgs.hide();
				if(nCount == 0)
					pop.OnClickConfirm();
			});
			
			// PopItemGetList_Close ////////////
			EventManager.addEventListener("PopItemGetList_Close", (e)=>{
				// The listener removes itself on the first close, so each draw rewinds the scene
				// only once.
				EventManager.removeEventListener(e);
				GachaScene.Instance.RewindScene();
				UI_Tweener.TweenAlpha(m_UI_root , 0.8f , 0 , 1  , null , UITweener.Method.EaseIn);
			}, null);
			
			UI_Utill.SetPanelDepthUp(UserGoodsInfo.instance.gameObject  , pop.gameObject , 1 , true );
			
			// Refreshed here so badges and prices reflect the updated ticket counts and step list.
			SetToggles();
			SetBtn(m_curType);
		}
		
		EventManager.dispatchEvent("GachaFinish", null);
	}

	/// <summary>
	/// Opens the rate table as a web page built from the configured site address plus "gacha".
	/// </summary>
	public void OnClickRatio()
	{
		var pop = PopWebView.Pop(GameSetting.WebSite + "gacha" , LM.Tr("KEY_GachaRatio") , this );
	}

	/// <summary>
	/// Starts the draw as a coroutine, because it waits on two server replies and on the
	/// animations.
	/// </summary>
	void OnClickGacha(GachaProductInfo ginfo, bool isFreeTicket)
	{
		StartCoroutine(OnClickGachaE(ginfo, isFreeTicket));
	}
	
	/// <summary>
	/// Sends the draw request, handles errors, reloads step progress, sends analytics, then runs
	/// the opening animation and ResuleSequence. Buttons and the back key stay disabled until the
	/// sequence ends.
	/// </summary>
	IEnumerator OnClickGachaE(GachaProductInfo ginfo, bool isFreeTicket)
	{
		// Only collaboration draws send an event id. It comes from the open event's "CollaboId"
		// metadata and stays empty otherwise.
		string collaboID = string.Empty;
		if (ginfo.GachaId == "Collabo")
		{
			GameEventInfo eventInfo = GameEventManager.GetEventInfo("CollaboGacha" , true /* is opened */);
			if(eventInfo != null && eventInfo.MetaData != null && eventInfo.MetaData.ContainsKey("CollaboId"))
				collaboID = eventInfo.MetaData.GetString("CollaboId");
		}

		// The free path is chosen when the product id is "Once" and the countdown has reached 0.
		// This takes priority over the ticket flag.
		bool isFreeOnceGacha = false;
		if(ginfo.Id=="Once")
		{
			AccountInfo.FreeGacha freeInfo = PlayerHeros.Account.GetFreeGachaInfo(ginfo.GachaId);
			if(freeInfo!=null && freeInfo.next_free_sec==0)
				isFreeOnceGacha = true;
		}

		// -1 marks "no reply yet". Each request callback overwrites both values, and the loop
		// below polls until then.
		int recvCode = -1;
		JsonData recvData = null;

		if(isFreeOnceGacha)
		{
			// The two free calls differ only in the flag passed, which is true while the main
			// tutorial is running.
			if( TutorialManager.isMainTutorialInprogress() )
			{
				ClientNet.webServer.REQ_GachaFree(ginfo.GachaId, ginfo.Id , collaboID , true , (rcode, data)=>{

					recvCode = rcode;
					recvData = data;
				});
			}
			else
			{
				ClientNet.webServer.REQ_GachaFree(ginfo.GachaId, ginfo.Id , collaboID , false , (rcode, data)=>{
				
					recvCode = rcode;
					recvData = data;
				});
			}
		}
		else if(isFreeTicket)
		{
			ClientNet.webServer.REQ_GachaTicket(ginfo.GachaId, ginfo.Id , collaboID , (rcode, data)=>{
				
				recvCode = rcode;
				recvData = data;
			});
		}
		else
		{
			ClientNet.webServer.REQ_Gacha(ginfo.GachaId, ginfo.Id , collaboID , (rcode, data)=>{

				recvCode = rcode;
				recvData = data;
			});
		}
		
		while(recvCode == -1)
			yield return null;
		
		// Code 2000 shows its localized message with a shop button that opens the crystal tab. Any
		// other non-zero code shows the generic error box. Both end the coroutine before any local
		// state changes.
		if(recvCode == 2000)
		{
			string msg = LocalizeManager.GetErrorString(recvCode, string.Empty);
			var pop = PopTitleMsgBox.Pop( this , string.Empty , msg , PopTitleMsgBox.MT_OK_CANCEL ,
			                             (o)=>{
				PopShop.Pop(this , null , "Crystal");
			},(o)=>{
			});
			
			pop.SetOkButtonLabel(LM.Tr("KEY_Shop"));
			
			yield break;
		}
		
		if(recvCode!=0)
		{
			ClientNet.popErrorMsgBox(recvCode);
			yield break;
		}

		// Decrease Ticket //////////////////////
		var tmp = PlayerHeros.Account.GetTicketGachaInfo(ginfo.GachaId, ginfo.Id);
		// The local ticket count is lowered right away instead of waiting for a reload. Info is
		// looked up by gacha id and product id, and a count already at 0 stays at 0.
		if(tmp!=null)
		{
			tmp.count--;
			if(tmp.count<0)
				tmp.count = 0;

			RedDotMgr.UpdateList<LobbyUIPanel>();
			RedDotMgr.UpdateList(this);
		}

		// The UI fades out while the step reload below is in flight.
		UI_Tweener.TweenAlpha(m_UI_root , 0.8f , 1 , 0  , null , UITweener.Method.EaseIn);


		// 천장 채크를 위한 API 호출 /////////////////////////////////////////////////////
		int recvCode2 = -1;
		// Same -1 polling pattern as the draw request.
		JsonData recvData2 = null;

		// This second request reloads the step-up progress after a successful pull, so the next
		// price shown uses the new stage. If it fails, the previous step list is kept and the
		// reveal still plays, since the pull itself succeeded.
		ClientNet.webServer.REQ_ShopGachaStep((rcode1, data1)=>{

			recvCode2 = rcode1;
			recvData2 = data1;
		});

		while(recvCode2 == -1)
			yield return null;
		
		if(recvCode2 == 0)
		{
			//천장 데이타 매핑
			GachaStepList.Clear();
			// The list is cleared only on success, then rebuilt row by row the same way Pop does.
			JsonData jdGachaStep = recvData2.GetObject("gacha_step");
			for(int i=0; i<jdGachaStep.Count; ++i)
			{
				JsonData jd = (JsonData)jdGachaStep[i];
				
				GachaStep step = new GachaStep();
				jd.FillObject(step);
				
				GachaStepList.Add(step);
			}
		}
		
		//Get Gacha Array
		var itmList = new List<object>();
		// Ally and collaboration results are character id strings from "show_gachas". Equipment
		// results are item objects gathered from "list" and then "mail_items". ResuleSequence
		// casts each entry according to this split.
		if(ginfo.GachaId == "Ally"  || ginfo.GachaId == "Collabo")
		{
			JsonData show = recvData.GetArray("show_gachas");
			for(var i=0; i<show.Count; ++i)
			{
				var jj = show[i] as JsonData;
				itmList.Add(jj.GetString("id"));
			}
		}
		else
		{
			PopItemGetList.MakeItemList(recvData, "list" , ref itmList);
			PopItemGetList.MakeItemList(recvData, "mail_items" , ref itmList);
		}

		// The analytics label depends on whether more than one item came back: the "10" label for
		// many, the "1" label for one.
		if(ginfo.GachaId == "Collabo")
		{
			if(itmList.Count>1)
				AnalyticsTJ.TrackEvent("CyrtalUse" , "AllyCollabo10" , null , ginfo.Cost);
			else
				AnalyticsTJ.TrackEvent("CyrtalUse" , "AllyCollabo1" , null , ginfo.Cost);
		}
		else if(ginfo.GachaId == "Ally")
		{
			if(itmList.Count>1)
				AnalyticsTJ.TrackEvent("CyrtalUse" , "AllyGacha10" , null , ginfo.Cost);
			else
				AnalyticsTJ.TrackEvent("CyrtalUse" , "AllyGacha1" , null , ginfo.Cost);
		}
		else if(ginfo.GachaId == "Weapon")
		{
			if(itmList.Count>1)
				AnalyticsTJ.TrackEvent("CyrtalUse" , "WeaponGacha10" , null , ginfo.Cost);
			else
				AnalyticsTJ.TrackEvent("CyrtalUse" , "WeaponGacha1" , null , ginfo.Cost);
		}
		else if(ginfo.GachaId == "Armor")
		{
			if(itmList.Count>1)
				AnalyticsTJ.TrackEvent("CyrtalUse" , "ArmorGacha10" , null , ginfo.Cost);
			else
				AnalyticsTJ.TrackEvent("CyrtalUse" , "ArmorGacha1" , null , ginfo.Cost);
		}
		
		// Back key and buttons are blocked during the animation. They are restored only after
		// ResuleSequence reports the end.
		UnsubscribeBackKeyHandler();
		m_btnFree4Star.enabled = false;
		m_btnFree.enabled = false;
		m_btnOne.enabled = false;
		m_btnTen.enabled = false;
		
		UI_Tweener.TweenAlpha(m_UI_root , 0.8f , 1 , 0  , null , UITweener.Method.EaseIn);

		// A short delay before the skip button appears.
		yield return new WaitForSeconds(0.1f);
		
		//Tweenning
		m_btnTenSkip.gameObject.SetActive(true);
		// Reset just before the animation starts, so a skip from an earlier draw cannot cut this
		// one short.
		m_passTenEffect = false;
		UserGoodsInfo.instance.gameObject.SetActive(false);

		GachaScene.Instance.StartGacha(itmList, ginfo.GachaId);

		GameObject efftPrefab = ResourceDB.GetResource("Prefabs/In_Asset/Effect/EF_Summon_01");
		var efft = Instantiate(efftPrefab) as GameObject;
		efft.transform.parent = NGUIScene.guiRoot.transform;
		efft.transform.localPosition = Vector3.zero;
		
		// More than one item plays the multi-draw sound.
		if(itmList.Count > 1)
			AudioLive.PlayFxMusic("U_marblemove2", false);
		else
			AudioLive.PlayFxMusic("U_marblemove", false);

		bool isEnd = false;
		// The scene reports when its opening animation ends. A skip instead stops every scene
		// coroutine and the animation, and moves straight on to the reveal.
		GachaScene.Instance.OnStartEnd( ()=>{
			isEnd = true;
		});
		
		while(isEnd == false)
		{
			if(m_passTenEffect == true)
			{
				GachaScene.Instance.StopAllCoroutines();
				GachaScene.Instance.StopAnimation();
				break;
			}
			yield return null;
		}
		isEnd = false;
		// The reveal gets the original reply data for the summary and the item list for the
		// per-item popups.
		StartCoroutine(ResuleSequence(recvData , itmList , ginfo.GachaId, ()=>{
			isEnd = true;	
		}));
		while(isEnd == false)
		{
			yield return null;
		}
		Destroy(efft);
		m_btnFree4Star.enabled = true;
		m_btnFree.enabled = true;
		m_btnOne.enabled = true;
		m_btnTen.enabled = true;
		
		// The back-key handler comes back last, after the buttons are enabled again.
		SubscribeBackKeyHandler();
		yield return null;
	}
	
	/// <summary>
	/// Switches between the illustration and the 3D frame. It does nothing without an ally preview
	/// actor, so weapon and armor previews never toggle.
	/// </summary>
	public void OnClick2D3D()
	{
		if(m_previewActor==null)
			return;

		// The original transforms are captured once, the first time this runs.
		if(m_vOrgTxtrPos == Vector3.zero)
		{
			m_vOrgTxtrPos = m_txtrIllust.transform.localPosition;
			m_vOrg3D_Pos = m_3dFrame.transform.localPosition;
			
			m_vOrgTxtrScale = m_txtrIllust.transform.localScale;
			m_vOrg3D_Scale = m_3dFrame.transform.localScale;
		}
		
		// Whichever of the two is active gets hidden and the other is shown.
		if(m_txtrIllust.gameObject.activeSelf==false)
		{
			m_txtrIllust.gameObject.SetActive(true);
			m_3dFrame.gameObject.SetActive(false);
		}
		else
		{
			m_txtrIllust.gameObject.SetActive(false);
			m_3dFrame.gameObject.SetActive(true);
		}
	}
}
