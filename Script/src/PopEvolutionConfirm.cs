/*
 * Confirms evolving an ally to the next grade. It shows before/after icons, owned and needed
 * soulstone pieces and the gold cost. It then sends the evolve request and, on success, updates
 * local account and character data and opens the evolution result.
 */
using fastJSON;
using System;
using UnityEngine;

public class PopEvolutionConfirm : A2X_PopupBase
{
	public CharIcon			m_charIconBefore;
	public CharIcon			m_charIconAfter;
	public MaterialIconPiece m_PieceIcon;
	public UILabel			m_lblPieceNeed;
	public UILabel			m_lblPieceOwn;
	public UILabel			m_lblGold;

	CAlly m_ally;

	/// <summary>
	/// Layers the popup one depth above goUnder, or above the GUI root when none is given.
	/// </summary>
	public static PopEvolutionConfirm Pop(CAlly ally, MonoBehaviour goUnder = null)
	{
		PopEvolutionConfirm kPopup = AddUI<PopEvolutionConfirm>("Prefabs/In_Asset/NGUI/Lobby/PopEvolutionConfirm", true);
		if (goUnder != null)
			UI_Utill.SetPanelDepthUp(goUnder.gameObject, kPopup.gameObject, 1);
		else
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, kPopup.gameObject, 1);

		kPopup.SetData(ally);
		return kPopup;
	}

	// Use this for initialization
	void	Start()
	{
	}

	protected override void	OnDestroy()
	{
		base.OnDestroy();
	}

	public void	SetData(CAlly ally)
	{
		m_ally = ally;

		m_charIconBefore.SetActor(ally);
		m_charIconAfter.SetActor(ally);
		m_charIconAfter.SetGradeStar(ally.Status.GRADE + 1);

		var soulInfo = SoulStoneData.GetData(ally.Status.GRADE + 1);		// 조각은 다음 등급의 필요량만큼 있어야 한다.

		m_PieceIcon.SetActor(ally);	
		// No data for the next grade means no further evolution, so the popup destroys itself.
		if (soulInfo == null)
		{
			// 최대 진화 했을 때는 이 화면이 나오지 않아야 한다.
			Destroy(gameObject);
			return;
		}

		var material = SoulStoneData.GetMaterial(ally);
		// No owned material shows as 0.
		if (material == null)
		{
			m_lblPieceOwn.text = LM.Tr("KEY_OwnMsg", 0);
		}
		else
		{
			m_lblPieceOwn.text = LM.Tr("KEY_OwnMsg", material.Count);
		}
		m_lblPieceNeed.text = LM.Tr("KEY_UseMsg", soulInfo.EvolveSoulstone);

		string str = string.Empty;
		// When gold is short the cost shows in red NGUI color markup, e.g. a cost of 1000 with 500
		// gold gives "[ff0000]1000[-]".
		if (PlayerHeros.Gold < soulInfo.EvolveGold)
		{
			str += "[ff0000]" + soulInfo.EvolveGold + "[-]";
		}
		else
		{
			str += soulInfo.EvolveGold;
		}
		m_lblGold.text = str;
	}

	public void OnClickOk()
	{
		// Re-read for the current grade; the gold check below runs before any request is sent.
		var soulInfo = SoulStoneData.GetData(m_ally.Status.GRADE + 1);

		string msg = LM.Tr("KEY_AskEvolve") + "\n\n";

		if (PlayerHeros.Gold < soulInfo.EvolveGold)
		{
			msg += LM.Tr("KEY_NeedGold") + " : [ff0000]" + soulInfo.EvolveGold + "[-]";
		}
		else
		{
			msg += LM.Tr("KEY_NeedGold") + " : " + soulInfo.EvolveGold;
		}

		if (PlayerHeros.Gold < soulInfo.EvolveGold)
		{
			popSmallNotice.Pop(this, LM.Tr("KEY_NotEnoughGold"), 2.0f);
		}
		else
		{
			ClientNet.webServer.REQ_Evolve(m_ally, (rcode, data) =>
			{
				// On failure the callback returns without closing the popup.
				if (rcode != ErrorCode.None)
					return;

				AnalyticsTJ.TrackEvent("GoldUse", "Evolution", null, soulInfo.EvolveGold);

				if (data.ContainsKey("account"))
				{
					PlayerHeros.Account.SetData(data.GetObject("account"), true);
				}

				// The player's own character and allies are updated from different parts of the
				// reply.
				if (m_ally == PlayerHeros.Player)
				{
					PlayerHeros.UpdatePlayer(data);
				}
				else
				{
					PlayerHeros.JsonToAllyCharacter(data.GetObject("ally"), true, m_ally);
				}

				UI_Utill.MakeDeleteItemList(data, true);
				// This popup closes right after the result popup opens; the detail panels refresh
				// when that popup calls back.
				PopAllyEvolution.Pop(m_ally, this, () =>
					{
						PopMyDetailInfo.m_Instance.m_StatusInfo.UpdateData();

						PopMyDetailInfo.m_Instance.m_SkillInfo.UpdateData();

						PopMyDetailInfo.m_Instance.m_SimpleInfo.UpdateData();

						if (PopMyInfoTeamSetting.m_Instance != null)
							PopMyInfoTeamSetting.m_Instance.m_TeamList.SetData();
					});
				OnClosePopup();

				// Achievements are refetched, and lobby red dots are updated once they arrive.
				AchievementManager.ReqData(true, () =>
				{
					RedDotMgr.UpdateRedDot(LobbyUIPanel.instance);
				});
			});
		}
	}
}
