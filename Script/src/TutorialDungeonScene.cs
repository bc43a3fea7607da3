/*
 * Runs the tutorial dungeon scene: it places the hero and two temporary allies on a random tile
 * map, starts a battle when the hero touches a monster, and restores the player's real data when
 * the scene is destroyed. InitScene builds everything in a fixed order, since the start position
 * comes from the tile map and the battle end callback needs the battle manager. Battles flow from
 * OnCollision to OnHitMonster, which dispatches "BattleReq". Res_BattleStart then leads to
 * BattleStart and BattlePrepare, and BattleEnd leads to BattleEndFadeOut and On_EndBattleFade.
 * m_BackupData carries the hero grade and team skill scope from setup to OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using fastJSON;

public class TutorialDungeonScene : Scene
{    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is non-null only while this scene object is
    /// alive.
    /// </summary>
    public static TutorialDungeonScene Instance = null;

    // Grade the tutorial party plays at; the hero is set to the same grade.
    const int START_GRADE_DUNGEON = 7;
    
    // Battle
    #region Battle
    Transform m_BattleField;
    public TutorialBattleManager m_BattleManager;    
    #endregion

    public RandomTile m_RandomTile;

    DungeonPanel m_DungeonPanel;

    BattlePanel m_BattlePanel;

    /// <summary>
    /// Monster the hero collided with; held from OnHitMonster until On_EndBattleFade kills and
    /// clears it.
    /// </summary>
    CMonster m_BattleMonster;

    void Awake()
    {
        Instance = this;
        GameSetting.Battle_Auto = false;

        // Keys are party slot indices and values are ally data ids; InitPlayerHero creates these
        // allies and OnDestroy removes them.
        m_TempAllys.Add(1, "Rowin");
        m_TempAllys.Add(2, "Tyre");
    }

    public override void SceneStart(System.Action onInitEnd)
    {
        Initialize(onInitEnd);
    }

    protected override void InitScene(System.Action onInitEnd)
    {
        // The tutorial runs offline, so the socket is closed before any setup.
        ClientNet.webSocket.Disconnect();

        InitBattleObject();
        InitBattleManager();

        InitRandomTile();
        ResetShader();

        // Must follow InitRandomTile, because the hero's start position is read from the tile map.
        InitPlayerHero();

        InitTeamSkill();
        CreateDungeonUIs();

        PlayerControlManager.StartControl();
        PlayerControlManager.StartCameraView(GetComponent<SceneSetting>());

        DungeonScene.PlayDungeonSound("World");

        EventManager.dispatchEvent("OpenTutoDungeon", null);
        A2X.Log("OpenTutoDungeon");
        
        if(onInitEnd != null)
            onInitEnd();
    }
    
    void OnDestroy()
    {
        DungeonDataPreLoading.Clear();
        Instance = null;

        // Undoes InitPlayerHero's grade override using the value backed up there.
        PlayerHeros.Player.Status.GRADE = m_BackupData.GetInt("HeroGrade");

        var teamSkill = PlayerTeamSkillList.GetCurrentTeamSkill();
        SkillLevelEffect lvInfo = teamSkill.GetLvInfo();
        TargetEffect effect = lvInfo.GetMainEffect();
        // Restores the team skill scope that InitTeamSkill replaced with "all".
        effect.ScopeId = m_BackupData.GetString("TeamSkillScopeId");

        foreach (var kv in m_TempAllys)
        {
            var index = kv.Key;
            // Ally character ids are slot index plus one, matching InitAllyCharacter; slot 1 gives
            // "2" and slot 2 gives "3".
            var charId = (index + 1).ToString();
            PlayerAllyCharacterList.Remove(charId);
        }
    }

    // Battle
    #region Battle

    void InitBattleObject()
    {
        // If no "Battle/Battle" object exists, m_BattleField stays null and no battle dummies are
        // made.
        var go = GameObject.Find("Battle/Battle");
        if(go == null)
            return;

        m_BattleField = go.transform;
        CreateObject("Prefabs/In_Asset/_Camera/P_Dummy", m_BattleField.transform.parent);
        CreateObject("Prefabs/In_Asset/_BattlePos/pos", m_BattleField);

        AssetBundleManager.RefreshShader(m_BattleField.gameObject);
        PlayerControlManager.InitBattleCamera();
    }

    /// <summary>
    /// Instantiates a resource under parent at its local origin and names it after the last path
    /// segment, e.g. "Prefabs/In_Asset/_BattlePos/pos" becomes "pos".
    /// </summary>
    GameObject CreateObject(string path, Transform parent)
    {
        var go = GameObject.Instantiate(ResourceDB.GetResource(path)) as GameObject;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;

        var parts = path.Split('/');
        go.name = parts[parts.Length - 1];

        return go;
    }

    void CreateDungeonUIs()
    {        
        m_DungeonPanel = DungeonPanel.Create();
        m_BattlePanel = BattlePanel.Create();
        // The battle panel stays hidden until a battle starts; On_EndBattleFade hides it again
        // afterwards.
        m_BattlePanel.gameObject.SetActive(false);

        NGUIScene.ResetNGUI();
    }

    void InitBattleManager()
    {
        m_BattleManager = gameObject.AddComponent<TutorialBattleManager>();
        // Every battle end reaches BattleEnd, which runs the result toast and the fade back to the
        // field.
        m_BattleManager.On_BattleEnd = BattleEnd;
    }

    #endregion

    void InitRandomTile()
    {
        m_RandomTile = gameObject.AddComponent<RandomTile>();
        m_RandomTile.ClearMap();
        m_RandomTile.Init();
    }

    void InitPlayerHero()
    {
        Label_Nickname.Create(PlayerHeros.Player, true);
        PlayerHeros.StartDungeon();
        PlayerHeros.DeactivateMember(true);
        PlayerHeros.Player.SetActive(true);
        // Looks up a start transform by these two names and puts the hero there with the same
        // rotation.
        var start = m_RandomTile.GetStartPosition("Tutorial_Start_Position", "Start_Position");
        PlayerHeros.Player.Position = start.position;
        PlayerHeros.Player.Rotation = start.rotation;
        // Field collisions now reach OnCollision, the entry point of the battle flow.
        PlayerHeros.Player.On_ColliderHit = OnCollision;

        // The real grade is saved before the tutorial override so OnDestroy can restore it.
        m_BackupData.Add("HeroGrade", PlayerHeros.Player.Status.GRADE);
        PlayerHeros.Player.Status.GRADE = 7;

        foreach (var kv in m_TempAllys)
        {
            var index = kv.Key;
            var id = kv.Value;
            InitAllyCharacter(index, id);
        }
    }

    JsonData m_BackupData = new JsonData();
    Dictionary<int, string> m_TempAllys = new Dictionary<int, string>();

    public void InitTeamSkill()
    {
        var teamSkill = PlayerTeamSkillList.GetCurrentTeamSkill();
        SkillLevelEffect lvInfo = teamSkill.GetLvInfo();
        TargetEffect effect = lvInfo.GetMainEffect();
        m_BackupData.Add("TeamSkillScopeId", effect.ScopeId);
        // Widens the current team skill's main effect to "all" targets for the tutorial; the old
        // scope is backed up first.
        effect.ScopeId = "all";
    }

    void InitAllyCharacter(int index, string id)
    {
        var ally = ActorManager.CreateAllyCharacter(id, true);
        
        // The battle object id is slot index plus one and is reused as the character id string,
        // which OnDestroy relies on.
        ally.BattleObjectId = index + 1;
        ally.Status.CHARID = ally.BattleObjectId.ToString();
        ally.Status.GRADE = START_GRADE_DUNGEON;

        var data = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(id);
        // Active skills with an empty id are skipped; each other one is added at level 1.
        foreach (var skillInfo in data.SkillActives)
        {
            if (skillInfo.SkillId.IsNullOrEmpty())
                continue;
            ally.Skill.AddSkill(true, skillInfo.Index, skillInfo.SkillId, 1, ally);
        }
        ally.Skill.SetBaseAttack(data.BasicSkillId, data.BasicSkillAni);
        
        PlayerAllyCharacterList.Add(ally, false);
        // Places the ally in the hero's party at the same slot index as its key in m_TempAllys.
        PlayerHeros.partyGroup.SetMember(index, ally);
    }

    void ResetShader()
    {
        string[] names = new string[] { "Field", "Battle" };
        foreach (var name in names)
        {
            GameObject obj = GameObject.Find(name);
            // Missing roots are skipped, so a scene with only one of the two still works.
            if(obj)
            {
                AssetBundleManager.RefreshShader(obj);
            }
        }
    }

    #region CollisionEvent

    void OnCollision(GameObject hit)
    {
        // 컨트롤 중이 아닐 때 처리 중지
        if (!PlayerControlManager.IsControl)
        {
            return;
        }

        // Only objects tagged "Monster" start a battle; other hits are ignored.
        if (hit.CompareTag("Monster"))
        {
            var mob = hit.GetComponent<CActor>();
            if (mob != null)
            {
                // If the actor is not a CMonster, the cast yields null and OnHitMonster returns at
                // once.
                OnHitMonster(mob as CMonster);
            }
            else
            {
                A2X.LogError("mob != null");
            }   
        }
    }

    #endregion

    #region Collision Action

    void OnHitMonster(CMonster mob)
    {
        if (mob == null)
        {
            return;
        }

        m_BattleMonster = mob;

        PlayerHeros.Player.LookAtTarget(mob.gameObject);
        // Only asks for a battle; the fight itself begins when Res_BattleStart receives the reply.
        EventManager.dispatchEvent("BattleReq", null);
    }

    #endregion

    public void Res_BattleStart(int rcode, JsonData data)
    {
        // The reply names the monster by object id, and the tile map resolves it to the field
        // monster instance.
        int mobId = data.GetInt("mob_object_id");
        CFieldMonster mob = m_RandomTile.GetMonster(mobId);
        m_BattleManager.BattleRequest(data, mob.BattleObjectId);

        var player = PlayerHeros.Player;
        // The hero is stopped and control paused only if control is still active; BattleEndFadeOut
        // resumes it.
        if(PlayerControlManager.IsControl)
        {
            PlayerHeros.Player.FieldStand();
            PlayerControlManager.Pause();
        }
        mob.Fight(player);

        BattleStart();
    }

    #region Battle

    public void BattleStart()
    {
        // Saves the hero's field position under the key "battle"; On_EndBattleFade restores it by
        // the same key.
        DungeonScene.SaveLastDungeonPosition("battle");

        // The field switches to the battle scene only inside the fade callback, so the swap
        // happens behind black.
        AutoFade.StartFade(0, 0.7f, 0.7f, Color.black,
            delegate { BattlePrepare(); }
        );
    }

    void BattlePrepare()
    {
        var data = m_BattleManager.GetBattleData();
        DungeonScene.PlayDungeonSound("Battle");
        
        m_BattleManager.SetBattleField(m_BattleField);
        
        var type = BattleType.Normal;
        m_BattleManager.PrepareBattle(type);
        // The auto, help, chat and exit buttons are turned off and the skill cut and speed toggles
        // locked, so the tutorial battle can't be skipped or changed.
        m_BattlePanel.m_BattleAutoButton.m_AutoButton.m_activeEffect.gameObject.SetActive(false);

        UI_Utill.ButtonEnable(m_BattlePanel.m_BattleAutoButton.m_AutoButton.GetComponent<UIToggle>(), false);
        UI_Utill.ButtonEnable(m_BattlePanel.m_HelpButton.GetComponent<UIButton>(), false);
        UI_Utill.ButtonEnable(m_BattlePanel.m_BattleChatButton.GetComponent<UIButton>(), false);
        UI_Utill.ButtonEnable(m_BattlePanel.m_OutButton.GetComponent<UIButton>(), false);
        m_BattlePanel.SetToggleLock(m_BattlePanel.m_SkillCutToggle.gameObject, true);
        m_BattlePanel.SetToggleLock(m_BattlePanel.m_BattleSpeedButton.gameObject, true);
    }

    void BattleEnd(bool isWin)
    {
        // 배틀 종료 처리
        m_BattlePanel.ShowToast<ResultWin>(BattleEndFadeOut);
        
        var playerGroup = m_BattleManager.GetGroup<PlayerGroup>();
        foreach (var playedMember in playerGroup.m_BattleMembers)
        {
            // Only surviving members with a live actor play the win voice.
            if (playedMember != null && playedMember.Actor != null && playedMember.IsDied == false)
            {
                playedMember.Actor.PlayVoice("BattleWin");
            }
        }
    }

    IEnumerator BattleEndFadeOut()
    {
        // On_EndBattleFade cleans up while the screen is black; player control resumes in the
        // final callback.
        AutoFade.StartFade(0, 0.6f, 0.6f, Color.black, null, On_EndBattleFade, () => {
            PlayerControlManager.Resume();
        });

        yield return null;
    }

    void On_EndBattleFade()
    {
        DungeonScene.PlayDungeonSound("World");
        DungeonScene.SetLastDungeonPosition("battle");

        // The monster plays its death first, and its GameObject is destroyed only in the death
        // callback.
        m_BattleMonster.BattleDie((mob) => {
            Destroy(mob.gameObject);
        });
        m_BattleMonster = null;

        // The battle is released and the UI switched back to dungeon mode, and then "BattleClose"
        // tells listeners the battle is over.
        m_BattleManager.ReleaseBattle();

        m_DungeonPanel.SetBattleMode(false);
        m_BattlePanel.Hide();
        EventManager.dispatchEvent("BattleClose", null);
    }

    #endregion
}
