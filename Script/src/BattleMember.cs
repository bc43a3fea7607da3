/*
 * Tracks one actor's place in a battle: the per-turn flags StartTurn, HitEnd, EndTurn and
 * TurnReady, the BattleReady flag, and the index of the battle cell the member occupies. Derived
 * properties combine these flags with the actor's death state and its paralysis effect flag. They
 * decide whether the member may act, has finished acting, or still counts in the battle.
 * InitStatus resets the three per-turn flags, and RetryBattle calls it before bringing the actor
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleMember
{	
	public CActor Actor;

	public bool	BattleReady;
	public bool	TurnReady;
	public bool	StartTurn;
	public bool	HitEnd;
	public bool	EndTurn;
	public bool	IsPlayerMember;

	public string UserName = string.Empty;
	/// <summary>
	/// Stays -1 until SetBattleDeploy assigns a cell, so the first deploy looks up the cell at
	/// index -1 as the previous cell.
	/// </summary>
	public int Cell_Index = -1;

	public bool IsBattleOut;
	public bool IsViewer;
	
	public BattleMember() {}

	/// <summary>
	/// 액터의 배틀 오브젝트 아이디다.
	/// 배틀 그룹테이블에서 쓰인다.
	/// </summary>
	public int BattleObjectId
	{
		get{return Actor.BattleObjectId;}	
		set{Actor.BattleObjectId = value;}
	}

	#region Property

	/// <summary>
	/// The member cannot act while dead, while any of TurnReady, StartTurn or EndTurn is set, or
	/// while the PARALYZE flag is set.
	/// </summary>
	public bool IsCanAction {
		get {
			if (Actor == null || Actor.Status.IsDie)
				return false;

			if (TurnReady ||
				EndTurn   ||
				StartTurn)
			{
				return false;
			}
			
			if(Actor.StateEffect.IsUsedEffectFlag(Dalsanex.Net.Constants.EffectFlags.PARALYZE))
				return false;

			return true;
		}
	}

	public bool IsEndAction {
		get {
			// 죽은 경우
			if (IsDied)
				return true;

			// A living member is done only when all three turn flags are set, unless paralysis
			// ends its action at once.
			if ((StartTurn && EndTurn && HitEnd) || Actor.StateEffect.IsUsedEffectFlag(Dalsanex.Net.Constants.EffectFlags.PARALYZE))
			{
				return true;
			}
			return false;
		}
	}
	public bool IsValid
	{
		get
		{
			if (IsDied)
				return false;
			
			return BattleReady;
		}
	}
	#endregion
	
	public void InitStatus(bool initValue = false)
	{
		StartTurn	= initValue;
		HitEnd		= initValue;
		EndTurn		= initValue;
	}
	
	public void SetBattleDeploy(BattleCell cell)
	{
		// 이전 배틀셀의 멤버를 null로 해준다.
		BattleCell lastCell = BattleManager.instance.GetCell(BattleCell.TeamTypes.Ally, Cell_Index);
		if (lastCell != null)
			lastCell.Member = null;
		
		cell.Member = this;
		
		Cell_Index = cell.m_CellIndex;
		Actor.MoveCell(cell);
	}

	public BattleCell GetBattleCell()
	{
		// Any IFF other than Enemy maps to the ally side.
		BattleCell.TeamTypes teamType = Actor.Status.IFF == IFFType.Enemy ? BattleCell.TeamTypes.Enemy : BattleCell.TeamTypes.Ally;
		return BattleManager.instance.GetCell(teamType, Cell_Index);
	}

	public bool IsDied { get { return Actor.Status.IsDie; } }

	public void RetryBattle(int hp)
	{
		InitStatus(false);
		
		Actor.SetActive(true);
		
		// change layer
		if (Actor.VisualModel != null)
			UI_Utill.ChangeAllLayerMask(Actor.VisualModel.gameObject, LayerMask.NameToLayer("Character"));

		Actor.RetryBattle(hp);

		// return position
		Actor.ReturnBattlePosition();
		Actor.BattleStand();

		Actor.ShowBattleHP(true);
		
		Tomb.Remove(Actor) ;

		// battle cell select icon
		if (IsPlayerMember)
		{
			BattleCell cell = GetBattleCell();
			cell.Show(BattleCell.ShowTypes.Select);
			cell.SetAlpha(BattleCell.UsableAlpha);
		}
	}
}
