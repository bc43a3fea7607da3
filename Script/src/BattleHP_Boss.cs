/*
 * Boss version of the HP bar, adding a row of skill icons with turn countdowns and a rear HP bar
 * that catches up to the real value after a delay. SetTarget builds the skill icons before base
 * setup, because base setup calls UpdateTurn, which needs those icons. UpdateTurn works out
 * per-skill countdowns either from the actor's active skills or from the monster data's repeating
 * frame skills and conditional skills. A static Instance points at the live boss bar and is
 * cleared on destroy. Update runs the rear-bar animation once UpdateHP flags a change.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 보스 체력 + 스킬갯수 표시
/// </summary>
public class BattleHP_Boss : BattleHP
{
    public static BattleHP_Boss Instance;

    public UISprite m_RearHPBar;
    public GameObject m_BuffIconTemplate;

    public Dictionary<string, GameObject> m_SkillIcons = new Dictionary<string, GameObject>();
    public GameObject m_SkillIconTemplate;
    public UIGrid m_SkillGrid;

    //skillId, enemySkillInfo
    public Dictionary<string, EnemySkillInfo> m_Skills = new Dictionary<string, EnemySkillInfo>();

    Coroutine m_CoroutineHPAnimation;
    float m_AnimationTime = 0;
    bool m_UpdateAnimation = false;

    bool m_IsFirstHP = true;

    public static BattleHP_Boss Create(CActor target)
    {
        if (BattleHP.m_Parent == null)
        {
            // Unlike the base Create, this does not reuse an existing bar, so each call builds a
            // new one.
            CreateParent("BattleHPs", 30);
        }

        var path = "Prefabs/In_Asset/UI/Dungeon/BattleHP_Boss";

        var instance = CreateChild(path, target) as BattleHP_Boss;
        instance.SetTarget(target);

        return instance;
    }

    void Awake()
    {
        Instance = this;

        // The templates stay inactive so they never show themselves; each clone is activated when
        // it is added.
        if (m_SkillIconTemplate != null)
        {
            m_SkillIconTemplate.SetActive(false);
        }

        if (m_BuffIconTemplate != null)
        {
            m_BuffIconTemplate.SetActive(false);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instance = null;
    }

    public override void SetTarget(CActor actor)
    {
        // Must run before base.SetTarget, which calls UpdateTurn and writes into m_SkillIcons.
        CreateSkillIcons((actor as CMonster));

        base.SetTarget(actor);
    }

    private void CreateSkillIcons(CMonster target)
    {
        var monsterEnemyInfo = MonsterEnemyData.GetData(target.Status.ID);

        //정기스킬
        if (monsterEnemyInfo.ActiveSkills.Count > 0)
        {
            foreach (EnemySkillInfo enemySkillInfo in monsterEnemyInfo.ActiveSkills)
            {
                var m = enemySkillInfo as EnemyActiveSkillInfo;
                if (m.Grade <= target.Status.GRADE)
                {
                    CreateSkillIcon(enemySkillInfo, true);
                }
            }

        }
        //발동형스킬
        else
        {
            //조건형스킬
            foreach (EnemySkillInfo enemySkillInfo in monsterEnemyInfo.TermsSkills)
            {
                var m = enemySkillInfo as EnemyTermSkillInfo;

                bool isHaveTurn = false;

                // Only conditions counted in battle turns get a countdown label.
                if (Dalsanex.Net.Constants.MonsterSkillCastTypes.BattleTurn.ToString() == m.Type)
                {
                    isHaveTurn = true;
                }

                CreateSkillIcon(enemySkillInfo, isHaveTurn);
            }

            //프레임
            foreach (EnemySkillInfo enemySkillInfo in monsterEnemyInfo.FrameSkills)
            {
                if (enemySkillInfo.SkillId == "BasicAttack")
                {
                    continue;
                }

                CreateSkillIcon(enemySkillInfo, true);
            }
        }

        m_SkillGrid.Reposition();
    }

    private void CreateSkillIcon(EnemySkillInfo enemySkillInfo, bool isHaveTurn)
    {
        var skillId = enemySkillInfo.SkillId;

        // A skill listed twice keeps its first icon, which keeps m_SkillIcons and m_Skills in
        // step.
        if (m_SkillIcons.ContainsKey(skillId))
        {
            return;
        }

        GameObject go = NGUITools.AddChild(m_SkillGrid.gameObject, m_SkillIconTemplate);
        go.SetActive(true);

        m_SkillIcons.Add(skillId, go);
        m_Skills.Add(skillId, enemySkillInfo);
        // The object is named after the skill id so OnClickSkill can recover the id from the
        // clicked button.
        go.name = skillId;

        var skillInfo = GameData_EX<SkillData, SkillInfo>.GetData(skillId);
        SkillLevelEffect effect = skillInfo.GetLevelEffect(enemySkillInfo.SkillLevel);

        UISprite iconSprite = go.GetComponent<UISprite>();
        iconSprite.spriteName = effect.Icon;

        if (!isHaveTurn)
        {
            // The hidden label is also skipped later by GetComponentInChildren, which ignores
            // inactive objects, so UpdateIconTurn leaves these icons alone.
            UILabel skillTurnCountLabel = go.GetComponentInChildren<UILabel>();
            skillTurnCountLabel.gameObject.SetActive(false);
        }
    }

    public override void UpdateTurn(int turnCount)
    {
        var monsterEnemyInfo = MonsterEnemyData.GetData(m_Actor.Status.ID);

        //정기스킬
        if (m_Actor.Skill.ActiveSkills.Count > 0)
        {
            foreach (var skill in m_Actor.Skill.ActiveSkills.Values)
            {
                if (m_SkillIcons.ContainsKey(skill.ID) == false) continue;
                UpdateIconTurn(m_SkillIcons[skill.ID], (skill as CMonActiveSkill).CurrentTurn);
            }
        }
        //발동형스킬
        else
        {
            int skillCount = 0;

            int frameSkillCount = monsterEnemyInfo.FrameSkills.Count;

            //규칙기술 턴
            var i = frameSkillCount > 0 ? (turnCount - 1) % frameSkillCount + 1 : 0;
            var skillIndex = Mathf.Max(0, i - 1);

            // 선행 없는 프레임 기술들을 표시합니다. ex: 직선 3연타와 선행기술:아무 것도 없는 경우. 1, 2, 3턴에 모두 표시
            // ex: 직선 4연타와 선행기술: 전회 무시, 0회 무시, 1회 무시 4턴에 대한 UI를 표시함.
            Dictionary<string,int> turns = new Dictionary<string, int>();
            // Visits every frame skill exactly once, starting at this turn's slot and wrapping,
            // and records how many turns away each one is, 0 meaning this turn.
            while(frameSkillCount > 0)
            {
                var skill = monsterEnemyInfo.FrameSkills[skillIndex];
                var skillId = skill.SkillId;
                
                //basicAttack은 숨김
                if (skillId == "BasicAttack")
                {
                    ++skillCount;
                    ++skillIndex;
                    if (skillCount >= frameSkillCount) break;
                    if (skillIndex >= frameSkillCount) skillIndex = 0;
                    continue;
                }

                var value = skillCount; //skillCount is Start at 0..

                // 턴이 0일때는 무시되는 스킬도 더해서 표시
                if (turnCount == 0) ++value;

                //UI에 표시된 스킬ID의 표시된 턴보다 작은 값이 나오면 표시.
                if (turns.ContainsKey(skillId))
                {
                    // A skill that appears more than once in the cycle shows its nearest turn.
                    if (turns[skillId] > value)
                    {
                        turns[skillId] = value;
                    }
                }
                else
                {
                    turns.Add(skillId, value);
                }

                ++skillCount;
                ++skillIndex;
                if (skillCount >= frameSkillCount) break;
                if (skillIndex >= frameSkillCount) skillIndex = 0;
            }

            foreach(var kv in turns)
            {
                SetSkillTurnCount(kv.Key, kv.Value);
            }

            // 행동 횟수 조건 기술을 체크합니다.
            foreach (var termSkillInfo in monsterEnemyInfo.TermsSkills)
            {
                if (termSkillInfo.Type == Dalsanex.Net.Constants.MonsterSkillCastTypes.BattleTurn.ToString())
                {
                    // For example, a trigger at turn 5 seen on turn 3 shows 2, and it stays at 0
                    // once the turn is reached.
                    SetSkillTurnCount(termSkillInfo.SkillId, Mathf.Max(0, termSkillInfo.ValueInt1 - turnCount));
                }
				else if (turnCount > 0)
				{
					CheckTermSkill(termSkillInfo);
				}
            }
        }
    }

    public void SetSkillTurnCount(string skillId, int turn)
    {
        if (m_SkillIcons.ContainsKey(skillId))
        {
            var go = m_SkillIcons[skillId];
            UpdateIconTurn(go, turn);
        }
    }

    private void UpdateIconTurn(GameObject icon, int turn)
    {
        UILabel skillTurnCountLabel = icon.GetComponentInChildren<UILabel>();
        if (skillTurnCountLabel == null)
        {
            return;
        }
        else
        {
            // A zero count shows no number and lights the icon's active effect instead.
            if (turn == 0)
            {
                skillTurnCountLabel.text = string.Empty;
            }
            else
            {
                skillTurnCountLabel.text = turn.ToString();
            }
        }

        bool isActive = (turn == 0);
        
        SetActiveSkill(icon, isActive);
    }

    void SetActiveSkill(GameObject icon, bool isActive)
    {
        //발동형 스킬 표식
        var activeTrans = icon.transform.Find("Effect");
        if (activeTrans != null)
        {
            activeTrans.gameObject.SetActive(isActive);
        }
    }


    protected override void CreateIcon(string effectId)
    {
        SkillEffectInfo skillEffect = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(effectId);

        // Each effect gets its own icon, cloned from the template and using the effect's IconId.
        GameObject go = NGUITools.AddChild(m_UIGrid.gameObject, m_BuffIconTemplate);
        go.SetActive(true);

        UISprite BuffSprite = go.GetComponent<UISprite>();
        BuffSprite.spriteName = skillEffect.IconId;

        m_StateEffectIcons.Add(effectId, go);
    }

    public override void UpdateHP(int curr, int max)
    {
        base.UpdateHP(curr, max);

        // Any value below max starts or restarts the rear-bar timer; a full bar does not.
        if (max != curr)
        {
            m_AnimationTime = 0f;
            m_UpdateAnimation = true;
        }
    }

    void Update()
    {
        if (m_UpdateAnimation == false) return;

        m_AnimationTime += Time.deltaTime;

        // The rear bar waits one second, then moves toward the front bar over half a second; at
        // 1.25 seconds alpha is 0.5.
        if (m_AnimationTime < 1f) return;

        float alpha = (m_AnimationTime - 1f) / 0.5f;

        // Lerps from the rear bar's current fill each frame, and Mathf.Lerp clamps alpha, so the
        // bar ends exactly on the front bar's value.
        float x = Mathf.Lerp(m_RearHPBar.fillAmount, m_HPBar.fillAmount, alpha);
        m_RearHPBar.fillAmount = x;

        if (alpha >= 1f)
        {
            m_UpdateAnimation = false;
        }
    }

    public void OnClickSkill()
    {
        var skillId = UIButton.current.name;
        var ism = InstantSkillInfo.Create(UIButton.current, BattlePanel.Instance.gameObject);
        ism.SetData(skillId, m_Skills[skillId].SkillLevel);
    }

    public void Destroy()
    {
        GameObject.Destroy(this.gameObject);
    }

	public void CheckTermSkill(EnemyTermSkillInfo termSkill)
	{
		if (m_SkillIcons.ContainsKey (termSkill.SkillId) == false) {
			return;
		}
		var iconGo = m_SkillIcons [termSkill.SkillId];
		if (termSkill.Type == Dalsanex.Net.Constants.MonsterSkillCastTypes.MyHP.ToString ()) {
			// HPRate is scaled to a percentage: a rate of 0.25 gives 25, which lights the icon
			// when ValueInt1 is 30.
			if (m_Actor.Stats.HPRate * 100f < termSkill.ValueInt1) {
				SetActiveSkill (iconGo, true);
			}
		} else if (termSkill.Type == Dalsanex.Net.Constants.MonsterSkillCastTypes.Alone.ToString ()) {
			BattleGroup _monsterGroup = BattleManager.instance.GetGroup<MonsterGroup> ();
			int _aliveCount = 0;
			// Counting stops at two, since the only question is whether exactly one monster is
			// still alive.
			foreach (BattleMember member in _monsterGroup.m_BattleMembers) {
				if (member.IsDied) {
					continue;
				}
				++_aliveCount;
				if (_aliveCount > 1) {
					break;
				}
			}

			// Lights the icon only when one monster is alive and that one is not this actor having
			// died.
			if (_aliveCount == 1 && m_Actor.Status.IsDie == false) {
				SetActiveSkill (iconGo, true);
			}
		}
	}

    public void RemoveSkillIcon(string skillId)
    {
        // Removes the icon from both dictionaries so OnClickSkill and UpdateTurn no longer see it,
        // then repacks the grid.
        if (m_SkillIcons.ContainsKey(skillId) == false) return;

        var go = m_SkillIcons[skillId];
        GameObject.Destroy(go);
        m_SkillIcons.Remove(skillId);
        m_Skills.Remove(skillId);

        m_SkillGrid.Reposition();
    }
}
