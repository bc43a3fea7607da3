/*
 * Plays a full-screen evolution sequence for an ally inside the gacha scene. Pop loads the popup
 * and waits until the gacha scene exists, then passes the ally and the end callback to SetData.
 * SetData runs the scene animation, an effect object and a delayed sound. When the scene reports
 * that the evolution has ended, a result popup opens, with OnClosePopup as its close action. Awake
 * hides the HP bars and the other A2X UI; OnDestroy restores them, refreshes any open detail, team
 * and quest popups, tears down the gacha room and runs the stored end callback last.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopAllyEvolution : A2X_Full_Popup
{
	private CAlly m_actor;
	private System.Action m_onEnd;
	/// <summary>
	/// Holds the panels hidden in Awake, so that OnDestroy can show exactly those again.
	/// </summary>
	List<A2X_UI_Base> m_hideList;

	/// <summary>
	/// Test
	/// </summary>
	[ContextMenu("Test")]
	public virtual void Test()
	{
		var popEvolve = UI_Utill.GetA2XComponent<PopAllyEvolution>();
		if(popEvolve == null)
		{
			Pop(null);
		}
		else
		{
			popEvolve.SetData(null, null);
		}
	}

	/// <summary>
	/// 진화연출
	/// </summary>
	public static void Pop(CAlly actor, MonoBehaviour goUnder = null, System.Action onEnd = null)
	{
		// Setup runs in the load callback, and only once GachaScene.ExistCheckAndAction fires, so
		// SetData never touches GachaScene.Instance before the scene exists.
		AddFullUI<PopAllyEvolution>("Prefabs/In_Asset/NGUI/PartyManager/PopAllyEvolution", (PopAllyEvolution pop) =>
		{
			GachaScene.ExistCheckAndAction( ()=>{
				WaitPrgs.hide();
				GachaScene.Show(true);
				UI_Utill.SetActive<PopMyDetailInfo>(false);

				pop.SetData(actor, onEnd);
				if(goUnder != null)
				{
					// Raises this popup one depth above goUnder, so the evolution panel draws over
					// the popup that opened it.
					UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject, 1);
				}
			} );
		});
	}

	void Awake()
	{
		HasParent<CActor, BattleHP>.Show(false);

		// LobbyUIPanel and this popup are passed as the set to leave visible; the other A2X panels
		// are hidden and returned.
		var hideList = new A2X_UI_Base[]{ LobbyUIPanel.instance , this };
		m_hideList = UI_Utill.HideAll_A2X_UI(hideList);
	}

	protected override void OnDestroy()
	{
		HasParent<CActor, BattleHP>.Show(true);
		UI_Utill.Recover_A2X_UI(m_hideList);

		base.OnDestroy();

		if( PopMyDetailInfo.m_Instance != null)
		{
			PopMyDetailInfo.m_Instance.gameObject.SetActive(true);
			PopMyDetailInfo.m_Instance.UpdateData();
		}
		if(PopMyInfoTeamSetting.m_Instance != null)
		{
			PopMyInfoTeamSetting.m_Instance.UpdateData();
			PopMyInfoTeamSetting.m_Instance.m_TeamList.Refresh();
		}

		var popQuestDetail = UI_Utill.GetA2XComponent<PopQuestDetail>();
		if(popQuestDetail != null)
		{
			popQuestDetail.SetCurrentTeamSlot();
		}

		GachaScene.DestroyRoom();


		// Runs after every restore and refresh above, so the caller sees the recovered UI.
		if(m_onEnd != null)
		{
			m_onEnd();
		}
	}

	public override void OnClosePopup()
	{
		FadeClose();
	}

	public void SetData(CAlly actor, System.Action onEnd)
	{
		m_onEnd = onEnd;

		m_actor = actor;
		actor.SetActive(true);

		GachaScene.Instance.StopAnimation();
		GachaScene.Instance.SetCharacter(actor);
		GachaScene.Instance.EvolveResult();

		// 애니메이션 재생
		var efftAsset = ResourceDB.GetResource("Prefabs/In_Asset/Effect/EF_Evolve_01");
		var efft = GameObject.Instantiate(efftAsset) as GameObject;
		efft.transform.parent = NGUIScene.guiRoot.transform;
		efft.transform.localPosition = Vector3.zero;

		// 배니시 시점에 사운드 재생
		DelayedCall.delayCall(1.3f, ()=>{
			AudioLive.PlayFxMusic("B_Skillstart", false);
		});

		// 애니메이션 완료됨
		GachaScene.Instance.OnEvolveEnd(()=>{
			GachaScene.Instance.StopAnimation();
			WaitPrgs.hide();
			m_actor.PlayVoice("Evolution");

			RedDotMgr.UpdateAllList();

			GameObject.Destroy(efft);

			// Closing the result popup calls OnClosePopup, which fades this popup out as well.
			PopCharEvolveResult.Pop( m_actor, ()=>{OnClosePopup();}, this );

			EventManager.dispatchEvent("CharEvolveFinish", null);
		});
	}
}
