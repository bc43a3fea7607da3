using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Dalsanex.Net.Constants;

/// <summary>
/// Moves the player by itself: to the nearest field monster, quest NPC or fight in progress. The
/// finders look through the field monsters of the current map.
/// </summary>
public class AutoMoveManager : MonoSingleton<AutoMoveManager>
{
    public void init()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Path obstacles are the engine's navigation: nothing to keep here.
    /// </summary>
    public static void EnableNavMeshObstacleField(bool enable, GameObject target = null)
    {
    }

    /// <summary>
    /// Ends any automatic move; with stopCallback the player also stands still.
    /// </summary>
    public static void StopAll(bool stopCallback = true)
    {
        if (!isDestroyed())
            instance.StopAllCoroutines();

        EnableNavMeshObstacleField(false);

        CPlayer player = PlayerHeros.Player;
        if (player == null)
            return;

        player.m_TouchTarget = null;
        if (stopCallback && !BattleManager.IsBattle)
            player.FieldStand();
    }

    public void MoveToActor(CActor target, Action onArrive = null)
    {
        if (target == null || PlayerHeros.Player == null)
            return;

        PlayerHeros.Player.MoveToTouch(target.gameObject, onArrive);
    }

    public void MoveToNearestMonsterForBattle(int mapGroupId, List<string> groupMonsterIds, Action onArrive)
    {
        CMonster monster = NearestGroupFieldMonster(mapGroupId, groupMonsterIds, true, true);
        if (monster != null)
            MoveToActor(monster, onArrive);
    }

    /// <summary>
    /// Walks to the nearest free field monster and waits until the fight with it starts or the
    /// move is given up.
    /// </summary>
    public static IEnumerator eMoveToNearestMonsterForBattle()
    {
        CMonster monster = NearestGroupFieldMonster(-1, null, true, true);
        if (monster == null)
            yield break;

        instance.MoveToActor(monster);
        while (!BattleManager.IsBattle && PlayerHeros.Player != null && PlayerHeros.Player.m_TouchTarget != null)
            yield return null;
    }

    /// <summary>
    /// Nearest living field monster; "elite" takes elites only. isBattle also takes monsters
    /// already fighting.
    /// </summary>
    public static CMonster NearestMonster(string type, bool isBattle)
    {
        return Nearest(data =>
        {
            if (type == "elite" && data.Monster.Type != MonsterTypes.Elite)
                return false;

            return isBattle || !data.IsBattle;
        });
    }

    /// <summary>
    /// Nearest fight of another user that can be joined; a group id of -1 takes any group.
    /// </summary>
    public static CMonster NearestIntrudeSpot(int mapGroupId)
    {
        return Nearest(data => data.IsBattle && data.BattleEnterState == 0
            && (mapGroupId == -1 || data.GroupID == mapGroupId));
    }

    /// <summary>
    /// Nearest monster of the group whose id is listed (any id when the list is null).
    /// </summary>
    public static CMonster NearestGroupFieldMonster(int mapGroupId, List<string> groupMonsterIds, bool exceptBattle, bool exceptHelp)
    {
        return Nearest(data =>
        {
            if (mapGroupId != -1 && data.GroupID != mapGroupId)
                return false;

            if (groupMonsterIds != null && !groupMonsterIds.Contains(data.Monster.Status.ID))
                return false;

            if (exceptBattle && data.IsBattle)
                return false;

            return !(exceptHelp && data.IsHelpMe);
        });
    }

    /// <summary>
    /// The NPC who speaks the current quest's NPC lines, when it stands in the scene.
    /// </summary>
    public static CNPC GetQuestNPC()
    {
        if (QuestManager.m_progressQuestInfo == null || QuestManager.m_curQuestInfo == null)
            return null;

        QuestDialogueInfo dialogue = QuestManager.m_curQuestInfo.GetDialogue("NPC");
        if (dialogue == null)
            return null;

        foreach (CActor actor in CActor.AllActorList)
        {
            CNPC npc = actor as CNPC;
            if (npc != null && npc.gameObject.activeInHierarchy && npc.Status.ID == dialogue.NpcId)
                return npc;
        }

        return null;
    }

    static CMonster Nearest(Predicate<RandomTile.FieldMonsterData> match)
    {
        if (RandomTile.ms_Instance == null || PlayerHeros.Player == null)
            return null;

        Vector3 from = PlayerHeros.Player.Position;
        CMonster nearest = null;
        float minDist = float.MaxValue;
        foreach (RandomTile.FieldMonsterData data in RandomTile.ms_Instance.m_MapInfo.field_monsters)
        {
            if (data.Monster == null || data.Monster.Status.IsDie || !data.Monster.gameObject.activeInHierarchy)
                continue;

            if (!match(data))
                continue;

            float dist = (data.Monster.Position - from).sqrMagnitude;
            if (dist < minDist)
            {
                minDist = dist;
                nearest = data.Monster;
            }
        }

        return nearest;
    }
}
