/*
 * Builds another player's hero and allies from JSON under one hidden root object and groups them
 * into a party, and defines the records kept for other users in the lobby and the field. Create
 * parents every character under m_root and lays them out for the UI. It then fills the party slots
 * from the "group" data and sets the hero's element from the team skill before handing the hero to
 * onLoad. ReturnField clears the battle state and then either resumes the stored movement or
 * stands the actor on the ground.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using System.Collections.Generic;
public class OtherPlayerInfo
{
    public COtherHero m_Player;
    public List<CAlly> m_allyCharacterList = new List<CAlly>();
    public PartyGroup m_partyGroup;

    private fastJSON.JsonData _PlayerData;
    private GameObject m_root;

	public OtherPlayerInfo()
	{

	}
	public void Clear()
	{
        // Hero and allies are parented under m_root, so destroying it also destroys every
        // character Create built.
        Object.Destroy(m_root);
	}

    public void Create(fastJSON.JsonData PlayerData, System.Action<COtherHero> onLoad)
    {
        _PlayerData = PlayerData;
        // The root exists before the load starts, so the callback can parent the characters to it.
        m_root = new GameObject();

        bool bAsync = true;

        if (bAsync)
        {
            OtherPlayerManager.CreatePlayerAsync(_PlayerData, (COtherHero hero) =>
                {
                    m_Player = hero;
                    // Characters stay inactive after loading, and showing them is left to whoever
                    // receives onLoad.
                    m_Player.SetActive(false);
                    m_Player.gameObject.transform.parent = m_root.transform;
                    m_root.name = "Other_" + m_Player.Status.NAME;

                    // 동료들 붙여서... 
                    fastJSON.JsonData allys = _PlayerData.GetArray("allys");

                    for (int i = 0; i < allys.Count; i++)
                    {
                        // Each entry of the "allys" array becomes one CAlly, kept in the same
                        // order as the array.
                        CAlly ally = PlayerHeros.JsonToOtherAllyCharacter((fastJSON.JsonData)allys[i], true);
                        m_allyCharacterList.Add(ally);
                        ally.SetActive(false);
                        ally.gameObject.transform.parent = m_root.transform;

                    }
                    // Layout runs only after every ally has been added, so it sees the full list.
                    UI_Utill.PlaceCharListForUI(m_Player, m_allyCharacterList);
                    // 캐릭터를 다 동들었다. 

                    // 예약 정보 설정
                    fastJSON.JsonData group = _PlayerData.GetObject("group");
                    int group_num = group.GetInt("group_num");
                    fastJSON.JsonData monsters = group.GetArray("monsters");
                    // The single group_num value is passed twice, once as an int and once as its
                    // string form.
                    m_partyGroup = new PartyGroup(group_num, group_num.ToString());

                    m_partyGroup.team_skill_id = group.GetString("team_skill");
                    for (int i = 0; i < monsters.Count; i++)
                    {
                        fastJSON.JsonData group_monster = monsters[i] as fastJSON.JsonData;

                        int idx = group_monster.GetInt("idx");
                        bool is_hero = group_monster.GetBool("is_hero");
                        string id = group_monster.GetString("id");

                        if (is_hero)
                        {
                            // idx indexes Members directly. For example, {idx:2, is_hero:false,
                            // id:"x"} puts the ally whose CHARID is "x" in slot 2, and List.Find
                            // leaves null there if no ally matches.
                            m_partyGroup.Members[idx] = m_Player;
                        }
                        else
                        {
                            m_partyGroup.Members[idx] = m_allyCharacterList.Find(a => a.Status.CHARID == id);
                        }
                    }
                    // 팀 스킬 지정.
                    TeamSkillInfo kTeamSkillInfo = GameData_EX<TeamSkillData, TeamSkillInfo>.GetData(m_partyGroup.team_skill_id);

                    // If the team skill id has no data entry, an error is logged and the hero's
                    // ATTR falls back to "Tree".
                    if (kTeamSkillInfo != null)
                    {
                        m_Player.Status.ATTR = kTeamSkillInfo.ElementId;
                    }
                    else
                    {
                        A2X.LogError("TeamSkillInfo error!");
                        m_Player.Status.ATTR = "Tree";
                    }
   
                    if(onLoad != null)
                    {
                        onLoad(m_Player);
                        // Clearing the captured delegate means a second run of this callback would
                        // not invoke onLoad again.
                        onLoad = null;
                    }

                });
        }
        else 
        {
            // This branch does the same steps in the same order as the callback, but builds the
            // hero synchronously.
            m_Player = OtherPlayerManager.CreatePlayer(_PlayerData);
            m_Player.SetActive(false);
            m_Player.gameObject.transform.parent = m_root.transform;
            m_root.name = "Other_" + m_Player.Status.NAME;

            // 동료들 붙여서... 
            fastJSON.JsonData allys = _PlayerData.GetArray("allys");

            for (int i = 0; i < allys.Count; i++)
            {
                CAlly ally = PlayerHeros.JsonToOtherAllyCharacter((fastJSON.JsonData)allys[i], true);
                m_allyCharacterList.Add(ally);
                ally.SetActive(false);
                ally.gameObject.transform.parent = m_root.transform;

            }
            UI_Utill.PlaceCharListForUI(m_Player, m_allyCharacterList);
            // 캐릭터를 다 동들었다. 

            // 예약 정보 설정
            fastJSON.JsonData group = _PlayerData.GetObject("group");
            int group_num = group.GetInt("group_num");
            fastJSON.JsonData monsters = group.GetArray("monsters");
            m_partyGroup = new PartyGroup(group_num, group_num.ToString());

            m_partyGroup.team_skill_id = group.GetString("team_skill");
            for (int i = 0; i < monsters.Count; i++)
            {
                fastJSON.JsonData group_monster = monsters[i] as fastJSON.JsonData;

                int idx = group_monster.GetInt("idx");
                bool is_hero = group_monster.GetBool("is_hero");
                string id = group_monster.GetString("id");

                if (is_hero)
                {
                    m_partyGroup.Members[idx] = m_Player;
                }
                else
                {
                    m_partyGroup.Members[idx] = m_allyCharacterList.Find(a => a.Status.CHARID == id);
                }
            }
            // 팀 스킬 지정.
            TeamSkillInfo kTeamSkillInfo = GameData_EX<TeamSkillData, TeamSkillInfo>.GetData(m_partyGroup.team_skill_id);

            if (kTeamSkillInfo != null)
            {
                m_Player.Status.ATTR = kTeamSkillInfo.ElementId;
            }
            else
            {
                A2X.LogError("TeamSkillInfo error!");
                m_Player.Status.ATTR = "Tree";
            }

            if (onLoad != null)
            {
                onLoad(m_Player);
            }
        }
    }

    /// <summary>
    /// Returns the JSON given to Create, or null if Create has not been called.
    /// </summary>
    public fastJSON.JsonData PlayerData
    {
        get
        {
            return _PlayerData;
        }
    }
}

/// <summary>
/// 접속한 다른 유저 정보입니다.
/// </summary>
public class OtherPlayer {
    public string usn;
    public COtherHero Actor;
    /// <summary>
    /// Stays -1 until something assigns an instance field.
    /// </summary>
    public int InstanceFieldID = -1;

    public MovingTypes MoveType;
    /// <summary>
    /// ReturnField uses Pos1, Pos2 and last_move_time together to rebuild a move in progress.
    /// </summary>
    public Vector3 Pos1;
    public Vector3 Pos2;
    public float last_move_time;
}

/// <summary>
/// 로비에 있는 플레이어 정보입니다.
/// </summary>
public class LobbyOtherPlayer : OtherPlayer {
    public LobbyOtherPlayer()
    {
    }

    /// <summary>
    /// Only the id and the two positions are set here, and Actor stays null.
    /// </summary>
    public LobbyOtherPlayer(string t_usn, Vector3 pos1, Vector3 pos2)
    {
        usn = t_usn;
        Pos1 = pos1;
        Pos2 = pos2;
    }

}

/// <summary>
/// 필드에 있는 플레이어 정보입니다.
/// </summary>
public class FieldOtherPlayer : OtherPlayer {
    public int ObjectId;
    public int battleMonsterObjectId;
    /// <summary>
    /// Battle is signalled only by a positive monster object id, so 0 or a negative value both
    /// count as not in battle.
    /// </summary>
    public bool IsBattle { get { return battleMonsterObjectId > 0; } }
    public bool IsWipeout;

    public void ReturnField()
    {
        // Resetting to 0 makes IsBattle false before the movement is restored.
        battleMonsterObjectId = 0;

        // A player who was moving toward a target gets Pos1 recomputed from Pos1, Pos2 and
        // last_move_time, and the move to Pos2 is issued again from that point.
        if(MoveType == MovingTypes.MOVING_TARGET) 
        {
                // 필드로 복귀시 마지막 진행방향으로 이동.
                Pos1 = ActorMoveController.CalcPlayerPosition(Pos1, Pos2, last_move_time, 5f);
                OtherPlayerManager.instance.On_MoveToTarget(usn, Pos1, Pos2, last_move_time);
        }
        else // stop
        {
                // A stopped player is snapped to the ground and then set standing.
                CActor.SetGroundY(Actor, false, 0.01f);
                this.Actor.FieldStand();
        }
    }
}
