/*
 * Runs a tutorial battle whose attack, skill, team skill and attack-end requests are answered
 * locally. Each handler builds the matching response packet with random damage, feeds it to
 * BattleManager's normal handler and clears the wait for that response. Listeners are added in
 * PrepareBattle and removed in OnDestroy. Attack end switches turns, and when the monster turn
 * opens, each living enemy basic-attacks a random player member.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using Dalsanex.Net.Client;
using fastJSON;

public class TutorialBattleManager : BattleManager
{
	void Awake()
	{
		// Registers this manager as the shared instance and builds the battle groups; OnDestroy
		// clears the instance.
		instance = this;
		m_BattleSequence = BattleSequence.None;

		InitBattleGroup();
	}

	protected override void InitBattleGroup()
	{
		base.InitBattleGroup();
		// The enemy group's end-of-action callback is set after the base groups exist.
		m_EnemyGroup.On_EndAction = OnEndEnemyAction;
	}

	void OnDestroy()
	{
		instance = null;

		EventManager.removeEventListener( PacketIds.ZP_BASIC_ATTACK.ToString(), On_ZP_BASIC_ATTACK );
		EventManager.removeEventListener( PacketIds.ZP_CAST_SKILL.ToString(), On_ZP_CAST_SKILL );
		EventManager.removeEventListener( PacketIds.ZP_CAST_TEAM_SKILL.ToString(), On_ZP_CAST_TEAM_SKILL );
		EventManager.removeEventListener( PacketIds.ZP_ATTACK_END.ToString(), On_ZP_ATTACK_END );
	}


	public override void PrepareBattle(BattleType type)
	{
		base.PrepareBattle(type);

		{
			// Listeners are added here and removed in OnDestroy.
			EventManager.addEventListener(PacketIds.ZP_BASIC_ATTACK.ToString()		, On_ZP_BASIC_ATTACK);
			EventManager.addEventListener(PacketIds.ZP_CAST_SKILL.ToString()		, On_ZP_CAST_SKILL);
			EventManager.addEventListener(PacketIds.ZP_CAST_TEAM_SKILL.ToString()	, On_ZP_CAST_TEAM_SKILL);
			EventManager.addEventListener(PacketIds.ZP_ATTACK_END.ToString()		, On_ZP_ATTACK_END);
		}
	}

	protected override void SEQ_StartBattle_Step1()
	{
		BattleStateTool.DrawSeprate( Color.magenta , "BattleStart");
		EventManager.dispatchEvent("BattleOpen");
	}
	protected override IEnumerator SEQ_StartBattle_Step2()
	{
		// Waits one fixed update before opening the player's turn and marking the sequence as
		// Battle.
		yield return new WaitForFixedUpdate();
		PlayerTurnStart();
		m_BattleSequence = BattleSequence.Battle;
	}


	//════════════════════════════════════════════════════════════════════════
	// 배틀
	//════════════════════════════════════════════════════════════════════════
	void On_ZP_BASIC_ATTACK( ZEvent z )
	{
		// packet.TargetObjectId is used as an enemy cell index; the single result targets that
		// cell's member with 70 to 149 damage and is handled as if it had been received.
		var packet = z._data as ZP_BASIC_ATTACK;

		var attackFixPacket = new ZSP_BASIC_ATTACK();
		attackFixPacket.ActorObjectId = packet.ActorObjectId;
		attackFixPacket.TargetObjectId = packet.TargetObjectId;

		attackFixPacket.SkillId = "BasicAttack";
		attackFixPacket.SkillLevel = 1;
		attackFixPacket.TurnType = (byte)TurnType_Local;

		PB_TARGET_RESULT targetResult = new PB_TARGET_RESULT();

		var teamType = BattleCell.TeamTypes.Enemy;			//0은 아군 1은 적군
		BattleCell targetCell = GetCell(teamType, packet.TargetObjectId);

		targetResult.EffectIndex = 1;
		targetResult.ObjectId = targetCell.Member.BattleObjectId;
		targetResult.IsActualApply = true;
		targetResult.IsTarget = true;
		targetResult.ExtJson = MakeExtJson(targetCell.Member, 70, 150);
		attackFixPacket.AddTarget(targetResult);

		OnAttackPacket(attackFixPacket);

		WebSocket.UnregisterPacketWaiting(PacketIds.ZSP_BASIC_ATTACK);
	}
	
	void On_ZP_CAST_SKILL(ZEvent z)
	{
		var packet = z._data as Dalsanex.Net.Protobuf.ZP_CAST_SKILL;

		var skillFixPacket = new ZSP_CAST_SKILL();
		skillFixPacket.ActorObjectId = packet.ActorObjectId;
		skillFixPacket.TargetObjectId = packet.TargetObjectId;
		skillFixPacket.SkillId = packet.SkillId;

		BattleMember member = GetBattleMember(packet.ActorObjectId);
		CSkill team = member.Actor.Skill.GetActiveSkill(packet.SkillId);
		skillFixPacket.SkillLevel = team.Level;
		skillFixPacket.TurnType = (byte)TurnType_Local;

		SkillInfo skillInfo = team.SkillInfo;
		SkillLevelEffect effectInfo = team.LevelEffect;

		// The side follows the main effect: ally-targeting skills hit side 0, others side 1. Every
		// occupied cell in MainScope gets a result with 200 to 399 damage.
		var teamType = (BattleCell.TeamTypes)(effectInfo.GetMainEffect().IsAllyTarget ? 0 : 1);//0은 아군 1은 적군
		var hitCells = GetHitCells(teamType, packet.TargetObjectId, effectInfo.MainScope);
		foreach (BattleCell cell in hitCells)
		{
			if (!cell.IsOnTheMember) continue;

			var targetResult = new PB_TARGET_RESULT();
			targetResult.EffectIndex = 1;
			targetResult.ObjectId = cell.Member.BattleObjectId;
			targetResult.IsActualApply = true;
			targetResult.IsTarget = true;
			targetResult.ExtJson = MakeExtJson(cell.Member, 200, 400);
			skillFixPacket.AddTarget(targetResult);
		}

		OnCastSkill(skillFixPacket);

		WebSocket.UnregisterPacketWaiting(PacketIds.ZSP_CAST_SKILL);
	}

	void On_ZP_CAST_TEAM_SKILL(ZEvent z)
	{
		var packet = z._data as ZP_CAST_TEAM_SKILL;

		var teamSkillFixPacket = new ZSP_CAST_TEAM_SKILL();
		// Every non-null play member becomes a caster, and the current team skill's id and level
		// are used; occupied enemy cells in the level's MainScope get 1000 to 1499 damage.
		foreach(CActor actor in PlayerHeros.PlayMember)
        {
			if (actor == null)
				continue;

			teamSkillFixPacket.Casters.Add(actor.BattleObjectId);
		}

		teamSkillFixPacket.Target = packet.Target;

		//팀스킬 번호를 찾고.. -
		var team = PlayerTeamSkillList.GetCurrentTeamSkill();
		teamSkillFixPacket.TeamSkillId = team.Id;
		teamSkillFixPacket.TeamSkillLevel = team.Level;

		TeamSkillInfo teamSkillInfo = TeamSkillData.GetData(teamSkillFixPacket.TeamSkillId);
		SkillLevelEffect effectInfo = teamSkillInfo.GetLevelEffect(teamSkillFixPacket.TeamSkillLevel);
		
		BattleCell.TeamTypes teamType = BattleCell.TeamTypes.Enemy;//0은 아군 1은 적군
		var hitCells = GetHitCells(teamType, packet.Target, effectInfo.MainScope);
		foreach (BattleCell cell in hitCells)
		{
			if (!cell.IsOnTheMember) continue;

			var targetResult = new PB_TARGET_RESULT();
			targetResult.EffectIndex = 1;
			targetResult.ObjectId = cell.Member.BattleObjectId;
			targetResult.IsActualApply = true;
			targetResult.IsTarget = true;
			targetResult.ExtJson = MakeExtJson(cell.Member, 1000, 1500);
			teamSkillFixPacket.AddTarget(targetResult);
		}

		OnCastTeamSkill(teamSkillFixPacket);

		// Fury is updated with 0, 100 and TEAM_SKILL after the cast has been handled.
		m_PlayerGroup.UpdateFury(0, 100, FuryModTypes.TEAM_SKILL);
		WebSocket.UnregisterPacketWaiting(PacketIds.ZSP_CAST_TEAM_SKILL);
	}

	void On_ZP_ATTACK_END( ZEvent z )
	{
		var packet = (z._data as JsonData);

		// A turn_type of 1 ends that turn and opens the monster turn with one basic attack per
		// living enemy; any other value opens the player turn.
		int turnType = packet.GetInt("turn_type");

		OnTurnEnd(null, (BattleTurnTypes)turnType);

		if (turnType == 1)
		{
			OnTurnStart(null, BattleTurnTypes.MONSTER_TURN);
			foreach (BattleMember enemy in m_EnemyGroup.m_BattleMembers)
			{
				if (enemy.IsDied) continue;
				ZSP_BASIC_ATTACK enemyAttackPacket = MakeEnemyAttack(enemy);

				OnAttackPacket(enemyAttackPacket);
			}
		}
		else
		{
			OnTurnStart(null, BattleTurnTypes.PLAYER_TURN);
		}
	}

	/// <summary>
	/// Builds the result JSON. Damage is an integer from minDamage up to maxDamage - 1, hp is the
	/// current HP minus that damage and may go negative, and is_died is hp &lt;= 0. Example: HP 100
	/// with damage 120 gives hp -20 and is_died true.
	/// </summary>
	string MakeExtJson(BattleMember target, int minDamage = 100, int maxDamage = 300)
	{
		JsonData returnJson = new JsonData();
		returnJson.Add("is_resist", false);

		int calcDamage = UnityEngine.Random.Range(minDamage, maxDamage);
		returnJson.Add("damage", calcDamage);

		int calcMyHp = target.Actor.Stats.HP - calcDamage;
		returnJson.Add("hp", calcMyHp);
		returnJson.Add("is_died", (calcMyHp <= 0));
		returnJson.Add("is_fury_dirty", false);

		return returnJson.ToString();
	}

	/// <summary>
	/// Picks a random player-group target. TargetObjectId takes the target's cell index while the
	/// result's ObjectId takes its battle object id; the attack uses the monster's basic skill and
	/// deals 20 to 39 damage.
	/// </summary>
	ZSP_BASIC_ATTACK MakeEnemyAttack(BattleMember enemy)
	{
		//대상은 내 팀원들 중 하나를 때린다
		BattleMember target = m_PlayerGroup.SelectRandomTarget( Dalsanex.Net.Constants.ElementIds.None, BattleGroup.DefaultAutoAttackType );
		MonsterEnemyInfo enemyInfo = MonsterEnemyData.GetData(enemy.Actor.Status.ID);

		ZSP_BASIC_ATTACK attackFixPacket = new ZSP_BASIC_ATTACK();
		attackFixPacket.ActorObjectId = enemy.BattleObjectId;
		attackFixPacket.TargetObjectId = target.Cell_Index;

		attackFixPacket.SkillId = enemyInfo.BasicSkillId;
		attackFixPacket.SkillLevel = 1;
		attackFixPacket.TurnType = (byte)BattleTurnTypes.MONSTER_TURN;

		PB_TARGET_RESULT targetResult = new PB_TARGET_RESULT();

		targetResult.EffectIndex = 1;
		targetResult.ObjectId = target.BattleObjectId;
		targetResult.IsActualApply = true;
		targetResult.IsTarget = true;
		targetResult.ExtJson = MakeExtJson(target, 20, 40);
		attackFixPacket.AddTarget(targetResult);

		return attackFixPacket;
	}
}
