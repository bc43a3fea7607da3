/*
 * Keeps the client's copy of a party room: the room settings, the member list, and an actor for
 * each member shown in the party-room scene. Create, join and auto-join build a fresh
 * PartyRoomData from the "party" JSON, while JoinEvent, LeaveEvent, UpdatePartyMember,
 * UpdatePartyRoom and LeaderChange patch it in place. Other members' actors come from
 * character-info replies through Recv_CharInfo, CreatePlayers and MakeCharacter, which bind each
 * actor by usn and place it. Move messages older than a member's last_move_time are dropped. Most
 * members need m_PartyRoomData set, so a room must exist first.
 */
using fastJSON;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// One party member. The member JSON is filled into the public fields, and PlayerActor is set
/// locally once an actor exists for this usn.
/// </summary>
public class PartyGamePlayer
{
    public string usn;                      // 유저 유니크 키
    public string nick_name;                // 유저 닉네임
    public bool is_leader = false;          // 리더 여부
    public int status = 0;                  // 멤버 상태 값 (0 : normal , 1 : ready, 2 : dungeon)
    public int move_type;                   // 0은 instantiate 1 창고 입고 2 타겟이동 3 제자리 멈춤
    public float move_time = 0;             // 이동 시작 시간
    public float last_move_time = 0;            // 마지막 이동 시간
    public List<float> pos;            // 이동 위치 [x,y,z]
    public List<float> tpos;           // 목표 위치 [x,y,z]
    /// <summary>
    /// What pos1 and pos2 hold depends on move_type. For 2 (target move) they are the start and the
    /// target. For 3 (stop) they are the grounded position and the facing direction, because
    /// On_MoveStop stores dir in pos2.
    /// </summary>
    public Vector3 pos1 = new Vector3();           // 이동 위치 Vector
    public Vector3 pos2 = new Vector3();           // 목표 위치 Vector
    public GameMeta meta = new GameMeta();            // 미리 생성된 캐릭터 정보
    public BattleMeta battle_meta;            // 배틀 정보

    /// <summary>
    /// The local member's entry holds PlayerHeros.Player and other members hold a created
    /// COtherHero. The field stays null until character info has been handled.
    /// </summary>
    public CHero PlayerActor = null;

    /// <summary>
    /// Copies the raw lists into vectors. pos and tpos each need at least three entries, read as x,
    /// y, z. Example: pos [1, 0, 5] gives pos1 (1, 0, 5).
    /// </summary>
    public void CalcPos()
    {
        pos1 = new Vector3(pos[0], pos[1], pos[2]);
        pos2 = new Vector3(tpos[0], tpos[1], tpos[2]);
    }

    public class BattleMeta
    {
        public int revival_count = 0;
    }

    public class Ally
    {
        public string id;
        public int level = 0;
        public int grade = 0;

        /// <summary>
        /// Copies id, level and grade from the actor's status. A null actor resets them to empty
        /// and zero, so an empty id marks a member without a follower, which AddMyPlayer checks.
        /// </summary>
        public virtual void SetMeta(CActor actor)
        {
            if (actor != null)
            {
                id = actor.Status.ID;
                level = actor.Status.LV;
                grade = actor.Status.GRADE;
            }
            else
            {
                id = string.Empty;
                level = 0;
                grade = 0;
            }
        }
    }

    public class Hero : Ally
    {
        public string gender;

        /// <summary>
        /// Runs the base copy, then replaces id with the hero's job and adds its gender, matching
        /// the hero "id" that MakeMetaData sends. The actor must be a CHero.
        /// </summary>
        public override void SetMeta(CActor actor)
        {
            base.SetMeta(actor);

            id = ((CHero)actor).Status.JOB;
            gender = ((CHero)actor).Feature.Gender;
        }
    }

    public class TeamSkill
    {
        public string team_skill_id;
        public int level = 0;
    }

    /// <summary>
    /// The per-member meta. MakeMetaData builds the same hero, ally and team_skill shape, and
    /// UpdatePartyMember fills it back from "meta".
    /// </summary>
    public class GameMeta
    {
        public Ally ally = new Ally();
        public Hero hero = new Hero();
        public TeamSkill team_skill = new TeamSkill();
    }
}

/// <summary>
/// Room settings plus the member list. players must be set, normally by filling from JSON, before
/// GetPlayer, CalcPos or ClearActor run.
/// </summary>
public class PartyRoomData
{
    public int party_id;                // 파티 방 ID
    public int public_type;             // 공개 여부 (0 : 공개 , 1 : 초대 비공개 , 2: 비공개 )
    public string party_field_id;       // 파티필드 ID
    public int difficulty;              // 파티필드 난이도
    public int min_level;               // 최소 레벨
    public int max_level;               // 최대 레벨
    public string leader_usn;           // 리더 유니크 키
    public string leader_name;          // 리더 닉네임
    public int status = 0;              // 상태 값 (ready / game)
    public List<PartyGamePlayer> players;            // 파티 멤버 목록

    /// <summary>
    /// Returns the first member with a matching usn, or null. Callers use null to ignore messages
    /// about members who are no longer in the room.
    /// </summary>
    public PartyGamePlayer GetPlayer(string usn)
    {
        return players.Find(p => p.usn == usn);
    }

    public void CalcPos()
    {
        foreach (PartyGamePlayer player in players)
        {
            player.CalcPos();
        }
    }

    /// <summary>
    /// Removes the rune-warning and ready tags from each member's actor. For other members it also
    /// removes the nickname label and destroys the actor's GameObject; the local member's actor is
    /// the player hero and is only untagged. Null entries and members without an actor are skipped,
    /// and the list itself stays.
    /// </summary>
    public void ClearActor()
    {
        foreach (PartyGamePlayer player in players)
        {
            if (player == null) continue;
            if (player.PlayerActor != null)
            {
                HasParent<CActor, PartyRuneWarningTag>.Remove(player.PlayerActor);
                HasParent<CActor, PartyReadyTag>.Remove(player.PlayerActor);

                if (player.usn != UserAccount.USN)
                {
                    HasParent<CActor, Label_Nickname>.Remove(player.PlayerActor);
                    UnityEngine.Object.Destroy(player.PlayerActor.gameObject);
                }
            }
        }
    }
}

public class PartyGameManager : MonoSingleton<PartyGameManager>
{
    /// <summary>
    /// Null whenever no party is active; IsPartyGame tests exactly this.
    /// </summary>
    PartyRoomData m_PartyRoomData;
    PartyGamePlayer m_MyPartyGamePlayer;

    static public bool IsPartyGame
    {
        // Checks isDestroyed first so it can be read while the singleton is being torn down. The
        // other two properties go straight to instance.
        get { return !isDestroyed() && instance.m_PartyRoomData != null; }
    }
    static public PartyRoomData PartyRoomData
    {
        get { return instance.m_PartyRoomData; }
    }
    static public PartyGamePlayer MyPartyRoomPlayer
    {
        get { return instance.m_MyPartyGamePlayer; }
    }

    /// <summary>
    /// Calls OnEnter(true) at once when the party service is already entered. Otherwise it requests
    /// entry and reports true only for rcode 0. OnEnter must not be null.
    /// </summary>
    static public void EnterPartyService(Action<bool> OnEnter)
    {
        if (!WebSocket.IsEnteredService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_PARTY))
        {
            ClientNet.webSocket.REQ_EnterService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_PARTY, (rcode, data) =>
            {
                if (rcode == 0)
                {
                    OnEnter(true);
                }
                else
                {
                    OnEnter(false);
                }
            });
        }
        else
        {
            OnEnter(true);
        }
    }

    /// <summary>
    /// Fills the room from "party" but takes the leader name and usn from the local hero, then
    /// appends the local member and marks it leader. The reply's member list must be present so
    /// AddMyPlayer can append to it.
    /// </summary>
    public void CreatePartyRoom(JsonData data)
    {
        // room 정보 생성
        m_PartyRoomData = new PartyRoomData();
        JsonData roomData = data.GetObject("party");
        roomData.FillObject(m_PartyRoomData);
        m_PartyRoomData.leader_name = PlayerHeros.Player.Status.NAME;
        m_PartyRoomData.leader_usn = PlayerHeros.Player.Status.USN;

        // 멤버 추가
        PartyGamePlayer player = AddMyPlayer();
        player.is_leader = true;     // 자기자신 리더로 표시
    }

    /// <summary>
    /// Collects usns of members in status 0 or 1, skipping status 2 (dungeon). The local member is
    /// added after this, so its own usn is never requested. Character info is requested only when a
    /// usn remains; Recv_CharInfo then creates those actors.
    /// </summary>
    public void JoinPartyRoom(JsonData data)
    {
        m_PartyRoomData = new PartyRoomData();
        JsonData roomData = data.GetObject("party");
        roomData.FillObject(m_PartyRoomData);

        // 멤버들 리스트 추가
        List<string> usns = new List<string>();
        foreach (PartyGamePlayer player in m_PartyRoomData.players)
        {
            if (player.status == 0 || player.status == 1)
                usns.Add(player.usn);
        }

        // 자신 추가
        AddMyPlayer();

        // 캐릭터 정보를 조회
        if (usns.Count > 0)
            ClientNet.webServer.REQ_CharacterInfo("Summary", usns, false, false, Recv_CharInfo);
    }

    /// <summary>
    /// Ends the party dungeon on the server, then requests character info for other members in
    /// status 0 or 1. Their entry-item count is requested only inside that reply, after the actors
    /// were bound, so CheckEntryItemCount can tag them. The local member's rune count is checked at
    /// once from the inventory.
    /// </summary>
    public void ReturnPartyRoom()
    {
        ClientNet.webSocket.REQ_DungeonEndParty(null);

        List<string> usns = new List<string>();
        foreach (PartyGamePlayer player in m_PartyRoomData.players)
        {
            if (player.usn == UserAccount.USN) continue;
            if (player.status == 0 || player.status == 1)
                usns.Add(player.usn);
        }

        if (usns.Count > 0)
        {
            ClientNet.webServer.REQ_CharacterInfo("Summary", usns, false, false, (rcode, data) =>
            {
                Recv_CharInfo(rcode, data);

                REQ_ItemCount(usns);
            });
        }

        int rune_count = PlayerInventory.GetRuneCount();
        CheckEntryItemCount(UserAccount.USN, rune_count);
    }


    /// <summary>
    /// Looks up the field step for the room's field id and difficulty to get the entry item id. It
    /// then asks how many of that item each usn holds and passes each (usn, count) pair to
    /// CheckEntryItemCount. Failed replies are ignored.
    /// </summary>
    public void REQ_ItemCount(List<string> usns)
    {
        PartyFieldInfo finfo = PartyFieldData.GetData(m_PartyRoomData.party_field_id);
        PartyFieldInfo.FieldStep stepInfo = finfo.GetStep(m_PartyRoomData.difficulty);

        // Each returned entry is matched back to a member by usn.
        ClientNet.webServer.REQ_ItemCount(usns, stepInfo.EntryItem.Id, (rcode2, data2) =>
        {
            if (rcode2 == 0)
            {
                JsonData infos = data2.GetArray("material_infos");

                foreach (JsonData item_info in infos.ListData)
                {
                    string rs_usn = item_info.GetString("usn");
                    int count = item_info.GetInt("count");

                    CheckEntryItemCount(rs_usn, count);
                }
            }
        });
    }

    /// <summary>
    /// Shows the entry-item warning when count is below the step's required amount. Example: with
    /// an amount of 2, a count of 1 adds the tag and a count of 2 adds nothing. A usn of no member
    /// (one who left meanwhile) is ignored; a member's actor must already be set.
    /// </summary>
    public void CheckEntryItemCount(string usn, int count)
    {
        PartyFieldInfo finfo = PartyFieldData.GetData(m_PartyRoomData.party_field_id);
        PartyFieldInfo.FieldStep stepInfo = finfo.GetStep(m_PartyRoomData.difficulty);

        if (count >= stepInfo.EntryItem.Amount)
        {
            return;
        }

        PartyGamePlayer player = m_PartyRoomData.GetPlayer(usn);
        if (player == null)
            return;
        PartyRuneWarningTag.Create(player.PlayerActor);
    }

    /// <summary>
    /// Builds the room only after the user confirms. The local member is located in the server's
    /// list rather than added, marked status 2, its hero model hidden, and the party field entered
    /// at once. Cancel leaves the party on the server.
    /// </summary>
    public void AutoJoinPartyRoom(JsonData data)
    {
        Action<object> yes = (o) =>
        {
            m_PartyRoomData = new PartyRoomData();
            JsonData roomData = data.GetObject("party");
            roomData.FillObject(m_PartyRoomData);
            m_MyPartyGamePlayer = m_PartyRoomData.GetPlayer(UserAccount.USN);
            m_MyPartyGamePlayer.PlayerActor = PlayerHeros.Player;
            m_MyPartyGamePlayer.status = 2;
            PlayerHeros.Player.ToggleVisualModel(false);
            EnterPartyField();
        };
        Action<object> no = (o) => { ClientNet.webSocket.REQ_LeaveParty(null); };

        PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_ProgressPartyConfirm"),
            PopTitleMsgBox.MT_OK_CANCEL, yes, no);
    }

    /// <summary>
    /// Builds the local member from the hero and follower slot 1, hides the hero model, appends the
    /// member and stores it as m_MyPartyGamePlayer. When slot 1 is empty, the ally FindBestOne
    /// picks with a level-then-grade comparer goes into slot 1 and is sent as a group change; a
    /// failed reply clears the slot again. Fixes to the follower and the team skill resend the meta
    /// only after the server accepts them.
    /// </summary>
    PartyGamePlayer AddMyPlayer()
    {
        PartyGamePlayer player = new PartyGamePlayer();

        player.usn = PlayerHeros.Player.Status.USN;
        player.nick_name = PlayerHeros.Player.Status.NAME;
        player.status = 0;
        player.PlayerActor = PlayerHeros.Player;
        player.meta.hero.SetMeta(PlayerHeros.Player);
        // Slot 1 of the party game group is the follower and may be null, which SetMeta turns into
        // an empty id.
        player.meta.ally.SetMeta(PlayerPartyManager.PartyGameGroup.Members[1]);
        PlayerHeros.Player.ToggleVisualModel(false);

        m_PartyRoomData.players.Add(player);
        m_MyPartyGamePlayer = player;

        // 팔로워 없으면 세팅
        if (player.meta.ally.id.IsNullOrEmpty())
        {
            CAlly follower = PlayerAllyCharacterList.FindBestOne((ally1, ally2) =>
            {
                return (ally1.Status.LV == ally2.Status.LV) ? ally1.Status.GRADE.CompareTo(ally2.Status.GRADE) :
                ally1.Status.LV.CompareTo(ally2.Status.LV);
            });

            PlayerPartyManager.PartyGameGroup.Members[1] = follower;
            ClientNet.webServer.REQ_GroupChange(PlayerPartyManager.PartyGameGroup, (rcode, data) =>
            {
                if (rcode == 0)
                {
                    REQ_PartyAllyChange(null);
                }
                else
                {
                    PlayerPartyManager.PartyGameGroup.Members[1] = null;
                }
            });
        }

        //팀스킬 없으면
        if (PlayerPartyManager.PartyGameGroup.team_skill_id.IsNullOrEmpty())
        {
            // Copies the team skill id of the group from GetPartyGroup. Only after the server
            // accepts is it stored on the party game group and the meta resent.
            ClientNet.webServer.REQ_SkillSelectTeam(PlayerPartyManager.PartyGameGroup.Index,
                PlayerPartyManager.GetPartyGroup().team_skill_id, (rcode, data) =>
            {
                if (rcode == 0)
                {
                    PlayerPartyManager.PartyGameGroup.team_skill_id = PlayerPartyManager.GetPartyGroup().team_skill_id;
                    REQ_PartyTeamskillChange(null);
                }
            });
        }

        // change chat list
        if (ChatDialog._instance)
        {
            // Switches chat to the party list and writes a local system message that carries the
            // room id.
            ChatDialog._instance.ChangeChatList(ChatListType.Party);

            string txt = LocalizeManager.Translate("KEY_EnterPartyGame", m_PartyRoomData.party_id);
            ChatManager.WriteOfflineMessage(txt, Dalsanex.Net.Constants.ChatTypes.CHAT_SYSTEM, true);
        }

        return player;
    }

    public void UpdatePartyRoom(JsonData data)
    {
        JsonData roomData = data.GetObject("party");

        // 룸정보 갱신
        if (PartyRoomData == null) return;
        // Only these settings and status are copied. Party id, field id, leader and members stay
        // as they are.
        PartyRoomData.public_type = roomData.GetInt("public_type");
        PartyRoomData.difficulty = roomData.GetInt("difficulty");
        PartyRoomData.min_level = roomData.GetInt("min_level");
        PartyRoomData.max_level = roomData.GetInt("max_level");
        PartyRoomData.status = roomData.GetInt("status");

        if (PartyRoomPanel.Instance)
        {
            PartyRoomPanel.Instance.UpdateRoomData(PartyRoomData);
        }
    }

    /// <summary>
    /// Unknown usns are ignored. Only 0→1 (ready tag shown, created the first time), 1→0 (tag
    /// hidden) and 2→0 (back from the dungeon) react. For 2→0, another member gets character info
    /// and an item-count check while the party-room scene exists. Other changes just store the
    /// status. Meta and the panel are refreshed in every case.
    /// </summary>
    public void UpdatePartyMember(JsonData data)
    {
        JsonData player = data.GetObject("plr");
        string usn = player.GetString("usn");

        PartyGamePlayer roomPlayer = PartyRoomData.GetPlayer(usn);
        if (roomPlayer == null) return;

        // 상태 변화 있는지 체크
        int oldStatus = roomPlayer.status;
        int newStatus = player.GetInt("status");
        roomPlayer.status = newStatus;

        // 준비중
        if (oldStatus == 0 && newStatus == 1)
        {
            PartyReadyTag tag = HasParent<CActor, PartyReadyTag>.Find(roomPlayer.PlayerActor);
            if (tag == null)
            {
                PartyReadyTag.Create(roomPlayer.PlayerActor);
            }
            else
            {
                tag.gameObject.SetActive(true);
            }
        }
        // 준비중 취소
        else if (oldStatus == 1 && newStatus == 0)
        {
            PartyReadyTag tag = HasParent<CActor, PartyReadyTag>.Find(roomPlayer.PlayerActor);
            if (tag != null)
            {
                tag.gameObject.SetActive(false);
            }
        }
        // 파티 던전 종료
        else if (oldStatus == 2 && newStatus == 0)
        {
            // 필드 : 다른 유저 캐릭터 정보 & 룬 체크
            if (PartyRoomScene.Instance && roomPlayer.usn != UserAccount.USN)
            {
                ClientNet.webServer.REQ_CharacterInfo("Summary", roomPlayer.usn, false, false, (rcode, data2) =>
                {
                    Recv_CharInfo(rcode, data2);

                    List<string> usns = new List<string>();
                    usns.Add(roomPlayer.usn);
                    REQ_ItemCount(usns);
                });
            }
        }

        // meta 변화 저장
        JsonData metaData = player.GetObject("meta");
        metaData.FillObject(roomPlayer.meta);

        // 파티룸 UI 갱신
        if (PartyRoomPanel.Instance)
        {
            PartyRoomPanel.Instance.UpdateMember(roomPlayer);
        }
    }

    /// <summary>
    /// Clears every is_leader flag, sets only the new leader's, updates the room's leader fields
    /// and moves the new leader to index 0. wasMyLeader is read before the flags are cleared, so
    /// only the client that lost leadership drops its leader controls. The usn must belong to a
    /// member.
    /// </summary>
    public void LeaderChange(JsonData data)
    {
        JsonData player = data.GetObject("plr");
        string newLeader_usn = player.GetString("usn");

        PartyGamePlayer newLeader = m_PartyRoomData.GetPlayer(newLeader_usn);
        bool wasMyLeader = m_MyPartyGamePlayer != null && m_MyPartyGamePlayer.is_leader;
        foreach (PartyGamePlayer p in m_PartyRoomData.players)
            p.is_leader = false;
        newLeader.is_leader = true;

        PartyRoomData.leader_name = newLeader.nick_name;
        PartyRoomData.leader_usn = newLeader.usn;

        // 리스트에서 찾아서 제일 앞으로 보내기
        m_PartyRoomData.players.Remove(newLeader);
        m_PartyRoomData.players.Insert(0, newLeader);

        // 리더가 뭔지 체크
        if (newLeader.usn == UserAccount.USN && PartyRoomPanel.Instance)
        {
            PartyRoomPanel.Instance.SetLeader(true);
        }
        else if (wasMyLeader && PartyRoomPanel.Instance)
        {
            PartyRoomPanel.Instance.SetLeader(false);
        }
    }

    public void LeavePartyRoom()
    {
        // Actors are cleared while the member list still exists. Then the room and the local
        // member are dropped, chat returns to All and the hero model is shown again.
        m_PartyRoomData.ClearActor();
        m_PartyRoomData = null;
        m_MyPartyGamePlayer = null;

        // end party chat
        if (ChatDialog._instance)
        {
            string txt = LocalizeManager.Translate("KEY_LeavePartyGame");
            ChatManager.WriteOfflineMessage(txt, Dalsanex.Net.Constants.ChatTypes.CHAT_SYSTEM, true);
            ChatDialog._instance.ChangeChatList(ChatListType.All);
        }

        PlayerHeros.Player.ToggleVisualModel(true);
    }

    // 누가 들어옴
    public void JoinEvent(JsonData data)
    {
        // create joiner data
        JsonData player = data.GetObject("plr");
        // The joiner is appended before its character info arrives, so CreatePlayers can bind the
        // new actor by usn.
        PartyGamePlayer newPlayer = new PartyGamePlayer();
        player.FillObject(newPlayer);
        m_PartyRoomData.players.Add(newPlayer);

        // get character info
        ClientNet.webServer.REQ_CharacterInfo("Summary", newPlayer.usn, false, false, Recv_CharInfo);
    }

    // 플레이어가 나감
    public void LeaveEvent(JsonData data)
    {
        string leave_usn = data.GetString("usn");
        PartyGamePlayer leavePlayer = m_PartyRoomData.GetPlayer(leave_usn);
        // Unknown usns are ignored. Otherwise the actor is untagged and destroyed, the member
        // removed, and the room panel refreshed, or the member list when no panel is open.
        if (leavePlayer == null) return;

        // remove Actor
        if (leavePlayer.PlayerActor != null)
        {
            HasParent<CActor, Label_Nickname>.Remove(leavePlayer.PlayerActor);
            HasParent<CActor, PartyReadyTag>.Remove(leavePlayer.PlayerActor);
            HasParent<CActor, PartyRuneWarningTag>.Remove(leavePlayer.PlayerActor);
            UnityEngine.Object.Destroy(leavePlayer.PlayerActor.gameObject);
        }

        m_PartyRoomData.players.Remove(leavePlayer);

        // update ui
        if (PartyRoomPanel.Instance)
        {
            PartyRoomPanel.Instance.UpdateMember(PartyRoomData);
        }
        else
        {
            PartyMemberList list = UI_Utill.GetComponentFromRoot<PartyMemberList>();
            if (list)
            {
                list.SetData(m_PartyRoomData, false);
            }
        }
    }

    /// <summary>
    /// Drops only the room. Unlike LeavePartyRoom, it neither destroys actors nor clears
    /// m_MyPartyGamePlayer.
    /// </summary>
    public void ClearPartyInfo()
    {
        m_PartyRoomData = null;
    }

    /// <summary>
    /// Ignores failed replies. Otherwise it runs CreatePlayers on this component with the list of
    /// character records.
    /// </summary>
    void Recv_CharInfo(int rcode, JsonData data)
    {
        if (rcode != 0) return;
        StartCoroutine(CreatePlayers(data));
    }

    /// <summary>
    /// Actors are created and bound to members synchronously, before any yield. Lookups by usn see
    /// them right away. The heavier model build then runs one character at a time. A returned
    /// usn that matches no member (one who left meanwhile) is dropped.
    /// </summary>
    IEnumerator CreatePlayers(JsonData data)
    {
        List<COtherHero> others = new List<COtherHero>();

        // 캐릭터 생성 (비동기 처리 불가)
        foreach (JsonData player in data.ListData)
        {
            COtherHero other = OtherPlayerManager.CreateOtherHero(player);
            // Parents each created hero under this manager's transform.
            other.transform.parent = transform;
            PartyGamePlayer partyPlayer = m_PartyRoomData.GetPlayer(other.Status.USN);
            if (partyPlayer == null)
            {
                UnityEngine.Object.Destroy(other.gameObject);
                continue;
            }
            partyPlayer.PlayerActor = other;
            others.Add(other);
        }

        // UI 갱신
        if (PartyRoomPanel.Instance)
        {
            PartyRoomPanel.Instance.UpdateMember(PartyRoomData);
        }

        // 비동기 캐릭터 생성
        foreach (COtherHero other in others)
        {
            yield return StartCoroutine(MakeCharacter(other));
        }
    }

    /// <summary>
    /// Builds the model asynchronously, then looks the member up again because it may have left
    /// meanwhile; in that case the actor is destroyed. Outside the party-room scene the actor is
    /// hidden. Inside it, the actor is placed, labelled and given a ready tag when status is 1.
    /// </summary>
    IEnumerator MakeCharacter(COtherHero other)
    {
        bool isAsync = true;
        if (isAsync == false)
        {
            OtherPlayerManager.MakeCharacter(other);
            yield return null;
        }
        else
        {
            yield return StartCoroutine(OtherPlayerManager.eMakeCharacterAsync(other));
        }

        PartyGamePlayer partyPlayer = m_PartyRoomData.GetPlayer(other.Status.USN);

        if (partyPlayer != null)
        {
            // Recomputes pos1 and pos2 from the member's raw server lists before placement.
            partyPlayer.CalcPos();

            if (PartyRoomScene.Instance == null)
            {
                other.SetActive(false);
            }
            else
            {
                SetInitPostion(partyPlayer);

                Label_Nickname.Create(other, true);

                if (partyPlayer.status == 1)
                    PartyReadyTag.Create(other);
            }

            other.WeaponEffect();
        }
        else
        {
            UnityEngine.Object.Destroy(other.gameObject);
        }
    }

    /// <summary>
    /// For move_type 2, estimates the current point between pos1 and pos2 from last_move_time and
    /// move speed, grounds it and replays the move from there. For 0 or 3, the actor spawns at the
    /// grounded pos1 with identity rotation, and a pos1 of exactly zero inside the party-room scene
    /// is replaced by the scene's position. Other types, such as 1, are not placed.
    /// </summary>
    public void SetInitPostion(PartyGamePlayer player)
    {
        if (player.move_type == 2)  //타겟으로 이동중 : 중간 위치 계싼
        {
            Vector3 pos = ActorMoveController.CalcPlayerPosition(player.pos1, player.pos2, player.last_move_time, player.PlayerActor.MoveSpeed);
            pos = CActor.GetGroundY(pos);
            On_MoveToTarget(player, pos, player.pos2, player.last_move_time);
        }
        else if (player.move_type == 0 || player.move_type == 3)
        {
            // 파티룸에 입장한 유저의 초기위치는 파티룸 존의 입장 위치
            if (player.pos1 == Vector3.zero && PartyRoomScene.Instance)
            {
                player.pos1 = PartyRoomScene.Instance.transform.position;
            }

            player.PlayerActor.StartSpawn(CActor.GetGroundY(player.pos1));
            player.PlayerActor.transform.rotation = Quaternion.identity;
        }
    }

    public void On_MoveToTarget(string usn, Vector3 pos1, Vector3 pos2, float fMoveTime)
    {
        // Messages for usns not in the room are ignored.
        PartyGamePlayer player = m_PartyRoomData.GetPlayer(usn);
        if (player == null) return;
        On_MoveToTarget(player, pos1, pos2, fMoveTime);
    }

    /// <summary>
    /// Drops messages older than the stored last_move_time; equal times apply. Example: with 12.5
    /// stored, 12.0 is logged and ignored while 12.5 applies. The state is recorded for any member,
    /// but only a COtherHero actor is moved.
    /// </summary>
    public void On_MoveToTarget(PartyGamePlayer partyRoomPlayer, Vector3 pos1, Vector3 pos2, float fMoveTime)
    {
        if (partyRoomPlayer.last_move_time > fMoveTime)
        {
            A2X.LogWarning(string.Format("[party] plr={0} ignore last_move_time={1} moveTime={2}",
                partyRoomPlayer.PlayerActor.Status.NAME, partyRoomPlayer.last_move_time, fMoveTime));
            return;
        }

        partyRoomPlayer.move_type = 2;
        partyRoomPlayer.pos1 = pos1;
        partyRoomPlayer.pos2 = pos2;
        partyRoomPlayer.last_move_time = fMoveTime;

        COtherHero other = partyRoomPlayer.PlayerActor as COtherHero;
        if (other != null)
        {
            other.Move(pos1, pos2);
        }
    }

    public void On_MoveStop(string usn, Vector3 pos, Vector3 dir, float fMoveTime, bool foreceStop = false)
    {
        PartyGamePlayer player = m_PartyRoomData.GetPlayer(usn);
        if (player == null) return;
        On_MoveStop(player, pos, dir, fMoveTime, foreceStop);
    }

    /// <summary>
    /// Uses the same staleness check, then records move_type 3, the grounded position and the
    /// direction. pos.y is set to the actor's height, so the squared distance is horizontal. Above
    /// 9 (3 units) or when forced, the actor is teleported and turned; above 1 it walks; closer, it
    /// just stands. Example: an offset of (2, 0, 2) gives 8, so it walks.
    /// </summary>
    public void On_MoveStop(PartyGamePlayer partyRoomPlayer, Vector3 pos, Vector3 dir, float fMoveTime, bool foreceStop = false)
    {
        if (partyRoomPlayer.last_move_time > fMoveTime)
        {
            A2X.LogWarning(string.Format("[party] plr={0} ignore last_move_time={1} moveTime={2}",
                partyRoomPlayer.PlayerActor.Status.NAME, partyRoomPlayer.last_move_time, fMoveTime));
            return;
        }

        partyRoomPlayer.move_type = 3;
        partyRoomPlayer.pos1 = CActor.GetGroundY(pos);
        partyRoomPlayer.pos2 = dir;
        partyRoomPlayer.last_move_time = fMoveTime;

        COtherHero other = partyRoomPlayer.PlayerActor as COtherHero;
        if (other != null)
        {
            pos.y = other.transform.position.y;

            float dist = (other.transform.position - pos).sqrMagnitude;
            if (dist > 9f || foreceStop)
            {
                other.transform.position = CActor.GetGroundY(pos);
                other.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
                other.FieldStand();
            }
            else if (dist > 1f)
            {
                other.Move(other.Position, CActor.GetGroundY(pos));
            }
            else
            {
                other.FieldStand();
            }
        }
    }

    /// <summary>
    /// Each status update carries freshly built meta, so the current hero, follower and team skill
    /// always go with it.
    /// </summary>
    public void REQ_MemberStatusUpdate(int status, Action<int, JsonData> recvCallBack = null)
    {
        // 팔로워 정보 세팅
        JsonData metaData = MakeMetaData();
        ClientNet.webSocket.REQ_MemberUpdateParty(status, metaData, recvCallBack);
    }

    /// <summary>
    /// Both change requests resend the current status unchanged; only the meta, read from the
    /// current group, differs. m_MyPartyGamePlayer must be set.
    /// </summary>
    public void REQ_PartyAllyChange(Action<int, JsonData> recvCallBack = null)
    {
        REQ_MemberStatusUpdate(m_MyPartyGamePlayer.status, recvCallBack);
    }

    public void REQ_PartyTeamskillChange(Action<int, JsonData> recvCallBack = null)
    {
        REQ_MemberStatusUpdate(m_MyPartyGamePlayer.status, recvCallBack);
    }

    /// <summary>
    /// Hero fields are always filled, with the job as "id" to match Hero.SetMeta. The ally and
    /// team_skill objects stay empty when slot 1 has no follower or no team skill matches the
    /// group's id.
    /// </summary>
    public JsonData MakeMetaData()
    {
        JsonData metaData = new JsonData();
        JsonData heroData = new JsonData();
        JsonData allyData = new JsonData();
        JsonData teamSkillData = new JsonData();

        metaData.Add("hero", heroData);
        metaData.Add("ally", allyData);
        metaData.Add("team_skill", teamSkillData);

        heroData.Add("id", PlayerHeros.Player.Status.JOB);
        heroData.Add("grade", PlayerHeros.Player.Status.GRADE);
        heroData.Add("level", PlayerHeros.Player.Status.LV);
        heroData.Add("gender", PlayerHeros.Player.Feature.Gender);

        CActor ally = PlayerPartyManager.PartyGameGroup.Members[1];
        if (ally != null)
        {
            allyData.Add("id", ally.Status.ID);
            allyData.Add("level", ally.Status.LV);
            allyData.Add("grade", ally.Status.GRADE);
        }

        TeamSkill tskill = PlayerTeamSkillList.GetTeamSkill(PlayerPartyManager.PartyGameGroup.team_skill_id);
        if (tskill != null)
        {
            teamSkillData.Add("team_skill_id", tskill.Id);
            teamSkillData.Add("level", tskill.Level);
        }

        return metaData;
    }

    /// <summary>
    /// On success, the reply becomes the random-tile map data, and the field step's map picks the
    /// dungeon scene and the battle scene. The dungeon scene then loads behind a loading screen
    /// with the battle scene added and preloaders registered, control ends, the party group becomes
    /// active and room actors are cleared. On failure, the entry timer UI is removed and the error
    /// shown. A room must exist.
    /// </summary>
    public static void EnterPartyField()
    {
        ClientNet.webSocket.REQ_EnterPartyField(PartyRoomData, (rcode, data) =>
        {
            if (rcode == 0)
            {
                OtherPlayerManager.instance.ClearOtherUsers_LobbyToDungeon();
                WebSocket.lobbyClient.EnterService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_BATTLE);

                PartyFieldInfo info = PartyFieldData.GetData(PartyRoomData.party_field_id);
                PartyFieldInfo.FieldStep stepInfo = info.GetStep(PartyRoomData.difficulty);

                // store partyfield map data
                RandomTile.ms_MapDataJson = data;
                MapInfo mapInfo = MapData.GetData(stepInfo.MapId);
                DungeonScene.ms_MapInfo = mapInfo;
                LoadingScene.ms_MapInfo = mapInfo;

                string nowScene = mapInfo.SceneName;
                string nextScene = mapInfo.BattleSceneName;
                AutoFade.LoadLevelWithLoadingScene(nowScene, 0f, 1f, 0f, Color.black);
                LoadingScene.AddAdditiveScene(nextScene);
                LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
                LoadingScene.AddLoadingInterface(OtherPlayerManager.instance);

                DungeonSceneAttacher.DungeonSceneScriptType = DungeonSceneAttacher.Type.DungeonScene;
                DungeonScene.IsInstanceDungeon = false;
                PlayerControlManager.EndControl();

                PlayerHeros.ChangePartyGroup(PlayerPartyManager.PartyGameGroup.Index);
                PartyRoomData.ClearActor();

                A2X.Log(nowScene + "로 입장합니다");
            }
            else
            {
                UI_Utill.Destroy<PartyFieldEnterTimer>(false);

                ClientNet.popErrorMsgBox(rcode);
            }
        });
    }
}
