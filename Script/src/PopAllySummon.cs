/*
 * Summons an ally with soul stones in the alchemy scene. Pop loads the full-screen popup, waits
 * for the alchemy scene, fills the popup through SetData, raises it above goUnder and runs onLoad.
 * SetData shows the soul stone material with held and needed counts plus the gold price, and
 * enables the upgrade button only when the material is held and the gold is enough. OnClickUpgrade
 * fades the popup out, starts the scene with an effect, and on the scene result shows a completion
 * box. Its OK button rewinds the scene, fades the popup back in, removes the effect and closes.
 * Awake and OnDestroy hide and restore the other UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopAllySummon : A2X_Full_Popup
{
	public UITexture	m_txtrIllust;
	public UILabel		m_lblTitle;
	public CharIcon		m_icon;
	public UIGrid		m_GridMaterialList;
	public UILabel		m_lblPrice;
	public UIButton		m_btnUpgrade;

	List<A2X_UI_Base> m_hideList;

	public static void Pop(AllyCharacterInfo itm, GameObject goUnder = null, System.Action<PopAllySummon> onLoad = null)
	{
		AddFullUI<PopAllySummon>("Prefabs/In_Asset/NGUI/PartyManager/PopAllySummon", (PopAllySummon pop) =>
		{
			//월드 재정리
			AlchemyScene.ExistCheckAndAction( ()=>{
				AlchemyScene.Show(true);
				pop.SetData(itm);
				if(goUnder != null)
				{
					UI_Utill.SetPanelDepthUp(goUnder, pop.gameObject, 1);
				}

				if(onLoad != null)
				{
					onLoad(pop);
					// Cleared after use, so this closure cannot run the captured callback a second
					// time.
					onLoad = null;
				}
			} );
		});
	}

	public override void OnClosePopup()
	{
		FadeClose();
	}

	public void OnClickHome()
	{
		MyInfo.ToLobby();
	}

	// 업그레이드 실행.
	public void OnClickUpgrade()
	{
		// The summon sequence runs only when the icon holds ally info; otherwise the click does
		// nothing.
		if( m_icon.GetAllyInfo() != null )
		{
			// Fades the popup from alpha 1 to 0 over 0.8 seconds, so the scene shows through
			// during the summon.
			UI_Tweener.TweenAlpha(gameObject, 0.8f, 1f, 0f);

			var efftAsset = ResourceDB.GetResource("Prefabs/In_Asset/Effect/EF_Alchemy");
			var efft = GameObject.Instantiate(efftAsset) as GameObject;
			AlchemyScene.Instance.StartScene();
			AlchemyScene.Instance.OnSetResult(() =>
			{
				var pop = PopTitleMsgBox.Pop("", "SummonComplete!", PopTitleMsgBox.MT_OK, (object o)=>
                {
					AlchemyScene.Instance.RewindScene();
				    UI_Tweener.TweenAlpha(gameObject, 0.8f, 0f, 1f);
					GameObject.Destroy(efft);
				    OnClosePopup();
				});

				UI_Tweener.TweenAlpha(pop.gameObject, 0.8f, 0f, 1f);
				// Puts the completion box one depth above this popup, so it is not drawn behind
				// it.
				UI_Utill.SetPanelDepthUp(gameObject, pop.gameObject, 1);

				var popIllustBook = UI_Utill.GetComponentFromRoot<PopIllustBook>();
				if(popIllustBook != null)
				{
					// Refreshes an open illustration book list, so it shows the summoned ally.
					popIllustBook.m_bookChar.m_ListView.Refresh();
				}
			} );
		}
	}

	void Awake()
	{
		var hideList = new A2X_UI_Base[]{ LobbyUIPanel.instance , this };
		m_hideList = UI_Utill.HideAll_A2X_UI(hideList);
	}

	void Start ()
	{
		// The illustration book is hidden while this popup is up; OnDestroy shows it again.
		UI_Utill.SetActive<PopIllustBook>(false);
	}

	protected override void OnDestroy()
	{
		UI_Utill.Recover_A2X_UI(m_hideList);

		base.OnDestroy();

		UI_Utill.SetActive<PopIllustBook>(true);
		AlchemyScene.DestroyRoom();

		PopMyDetailInfo popMyInfo = UI_Utill.GetComponentToParent<PopMyDetailInfo>(NGUIScene.guiRoot);
		if(popMyInfo != null)
		{
			popMyInfo.m_EquipInfo.m_ListView.Refresh();
		}
	}

	// 캐릭터 설정
	public void SetData(AllyCharacterInfo itm)
	{
		m_icon.SetAlly(itm);
		m_lblTitle.text = itm.Name;

		// 최고 등급에서 버튼 Disable
		// -금액문제 Disable
		var canUpgrade = true;

		// 머테리얼 Description
		UI_Utill.DestroyAllChild(m_GridMaterialList.gameObject);

		// The row for the ally's grade supplies both the needed soul stone count and the gold cost
		// used below.
		SoulStoneInfo evolveInfo = SoulStoneData.GetData(itm.Grade);

		// 진화 재료 ( 건)
		var matItem = SoulStoneData.GetMaterial(itm);

		// 타이틀
		var mtrlIcon = MaterialIcon.Create(SoulStoneData.GetMaterialInfo(itm), m_GridMaterialList.transform);
		mtrlIcon.GetComponent<UIButton>().enabled = true;


		// 보유, 필요 갯수 비교
		if(matItem != null)
		{
			// 보유중
			mtrlIcon.SetData(matItem);
			// The label reads held/needed; for example, 3 held against 10 needed shows "3/10".
			mtrlIcon.m_lblCount.text = matItem.Count + "/" + evolveInfo.SummonSoulstone;
		}
		else
		{
			// 미 보유
			canUpgrade = false;
			var mtrlItem = SoulStoneData.GetMaterialInfo(itm);
			if(mtrlItem != null)
			{
				mtrlIcon.SetData(mtrlItem, 0);
			}
			// With no material held, the count shows 0 over the needed amount, and the price turns
			// red even if the gold would be enough.
			mtrlIcon.m_lblCount.text = "0" + "/" + evolveInfo.SummonSoulstone;

			m_lblPrice.color = Color.red;
		}

		// 하이퍼링크 클릭
		UIEventListener.Get(mtrlIcon.gameObject).onClick += OnClickMaterial;

		// 그리드 리포지션
		DelayedCall.onFrameCountCall(1, ()=>
		{
	        m_GridMaterialList.Reposition();
		});

		// 금액
		m_lblPrice.text = evolveInfo.EvolveGold.ToString();

		// For example, 500 gold against a cost of 800 disables the button and turns the price red;
		// an equal amount passes.
		if(PlayerHeros.Gold < evolveInfo.EvolveGold)
		{
			canUpgrade = false;
			m_lblPrice.color = Color.red;
		}

		// 진화가능여부 확인
		if(!canUpgrade)
		{
			UI_Utill.ButtonEnable(m_btnUpgrade, false, Color.gray);
		}
		else
		{
			UI_Utill.ButtonEnable(m_btnUpgrade, true, UI_Utill.HexToColor("dbc672"));
		}
	}

	// 재료 터치.
	public void OnClickMaterial(GameObject kBtn)
	{
	}
}
