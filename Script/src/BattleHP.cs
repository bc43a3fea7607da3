/*
 * Draws a floating HP bar for one battle actor, with a mana bar and user name for non-enemies, a
 * turn counter for enemies, an element icon and a row of state-effect icons. Create finds or
 * builds the instance under a shared parent, and SetTarget wires it up. SetTarget subscribes to
 * the actor's HP, mana and state-effect events, starts following the actor, and pushes the current
 * values once so the display is right before any event fires. Each handler then redraws only its
 * own part, and OnDestroy drops the subscriptions. A static flag shared by all instances decides
 * whether user names show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BattleHP : HasParent<CActor, BattleHP>
{
    protected CActor m_Actor;
    public UISprite m_HPBar;
    public UISprite m_ManaBar;
    public UIGrid m_UIGrid;
    public int m_MaxPerLine;

    public UILabel m_Turn;
    public UILabel m_SkillName;
    public UISprite m_AttrIconSprite;
    public UILabel m_UserName;

    public bool m_IsFollow = true;

    private ActorFollowUI m_ActorFollowUI;

    private static bool IsShowNickname = false;

    public Dictionary<string, GameObject> m_StateEffectIcons = new Dictionary<string, GameObject>();

    public static BattleHPRoot Root;

    public static BattleHP Create(CActor target)
    {
        // An actor keeps one bar: if one already exists it is only reactivated, which also
        // triggers OnEnable to resume following.
        var instance = BattleHP.Find(target);

        if (instance != null)
        {
            instance.gameObject.SetActive(true);
            return instance;
        }

        // The shared parent and its BattleHPRoot are built once, by the first bar created.
        if (BattleHP.m_Parent == null)
        {
            var rootGo = CreateParent("BattleHPs", 30);
            Root = rootGo.AddComponent<BattleHPRoot>();
        }

        var prefabPath = "Prefabs/In_Asset/UI/Dungeon/BattleHP";
        // Enemies load the prefab variant with the "_Mon" suffix; every other IFF value uses the
        // base prefab.
        if (target.Status.IFF == IFFType.Enemy)
        {
            prefabPath += "_Mon";
        }

        instance = CreateChild(prefabPath, target);
        instance.SetTarget(target);

        return instance;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the handlers so the actor's events stop calling into a destroyed component;
        // removing the mana handler is harmless for enemies that never added it.
        if (m_Actor != null)
        {
            m_Actor.On_HPModified -= UpdateHP;
            m_Actor.On_ManaModified -= UpdateMana;
            m_Actor.On_StateEffectModified -= UpdateStateEffcet;
        }
    }

    void OnEnable()
    {
        // The follower only exists when m_IsFollow was true at SetTarget, so a bar hidden and then
        // shown again resumes tracking here.
        if (m_IsFollow && m_ActorFollowUI != null)
        {
            m_ActorFollowUI.StartFollow();
        }
    }

    public virtual void SetTarget(CActor actor)
    {
        m_Actor = actor;

        m_Actor.On_HPModified += UpdateHP;
        m_Actor.On_StateEffectModified += UpdateStateEffcet;

        if (m_IsFollow)
        {
            m_ActorFollowUI = new ActorFollowUI();
            m_ActorFollowUI.SetTarget(actor, this);
        }

        // Any IFF other than Enemy counts as a player side and gets mana and a name; enemies get
        // the turn counter instead.
        var isPlayer = m_Actor.Status.IFF != IFFType.Enemy;
        
        if (isPlayer)
        {
            m_Actor.On_ManaModified += UpdateMana;
            UpdateMana(actor.Stats.Mana, actor.Stats.MaxMana);

            var member = BattleManager.instance.GetBattleMember(actor.BattleObjectId);
            if (member != null)
            {
                m_UserName.text = member.UserName;
                // Party members that are not the local player are drawn at 80% size, and the local
                // player's name is tinted.
                if (member.IsPlayerMember == false)
                {
                    this.transform.localScale = Vector3.one * 0.8f;
                }
                else
                {
                    m_UserName.color = new Color(0.95f, 1f, 0.59f);
                }

                this.name = "BattleHP " + member.UserName;
            }

            // New bars read the shared flag here; SetShowUserName updates bars that already exist.
            m_UserName.gameObject.SetActive(IsShowNickname);
        }
        else
        {
            UpdateTurn(BattleManager.instance.TurnCount);
            this.name = "BattleHP " + actor.Status.ID + " [Enemy]";
        }

        // Runs after the side-specific setup, and the final two calls draw the current HP and
        // effects from the actor's stats.
        SetAttrbuteIcon(actor.Status.ATTR);

        UpdateHP(actor.Stats.HP, actor.Stats.MaxHP);
        UpdateStateEffcet();
    }

    public void SetAttrbuteIcon(string attr)
    {
        string spriteName = string.Empty;

        if (attr.IsNullOrEmpty())
        {
            m_AttrIconSprite.gameObject.SetActive(false);
            return;
        }

        // Matching ignores case, so "Fire" and "FIRE" both pick the fire sprite.
        switch (attr.ToLower())
        {
            case "fire":
                spriteName = "attribute_icon_fire";
                break;

            case "tree":
                spriteName = "attribute_icon_tree";
                break;

            case "water":
                spriteName = "attribute_icon_water";
                break;
        }

        m_AttrIconSprite.spriteName = spriteName;
    }

    public virtual void UpdateHP(int curr, int max)
    {
        if (m_Actor.Stats.MaxHP == 0)
        {
            m_HPBar.fillAmount = 1;
            return;
        }

        // For example, curr 1 and max 100 gives 0.01, which the check below raises to 0.02 so a
        // living actor never shows an empty bar.
        var hp = ((float)curr / (float)max);
        m_HPBar.fillAmount = hp;
        
        //HP가 있을때 최소 게이지 길이 설정
        if (m_Actor.Stats.HP > 0 && m_HPBar.fillAmount < 0.02f)
        {
            m_HPBar.fillAmount = 0.02f;
        }
    }

    public void UpdateMana(int curr, int max)
    {
        // A zero max shows an empty mana bar and avoids dividing by zero.
        if (max == 0)
        {
            m_ManaBar.fillAmount = 0;
            return;
        }

        var mana = (float)curr / (float)max;
        m_ManaBar.fillAmount = mana;
    }

    public virtual void UpdateStateEffcet()
    {
        var removeStates = new List<string>();

        // Stale ids are gathered first and removed in a second loop, because a Dictionary cannot
        // be changed while it is being enumerated.
        foreach (var kv in m_StateEffectIcons)
        {
            if (!m_Actor.StateEffect.IsUsedEffect(kv.Key))
            {
                removeStates.Add(kv.Key);
            }
        }

        for (var i = 0; i < removeStates.Count; ++i)
        {
            var effectId = removeStates[i];
            var iconGo = m_StateEffectIcons[effectId];
            Destroy(iconGo);
            m_StateEffectIcons.Remove(effectId);
        }

        foreach (var item in m_Actor.StateEffect.StateList)
        {
            if (!(m_StateEffectIcons.ContainsKey(item)))
            {
                CreateIcon(item);
            }
        }

        // Sort!
        var states = m_Actor.StateEffect.StateList.ToArray();
        // Puts Buff-type effects before all others and orders effects of the same type by id, so
        // icon order does not depend on the order effects were applied.
        Array.Sort(states, (a, b) =>
        {
            var ai = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(a);
            var bi = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(b);

            if (ai.eSubType == bi.eSubType)
            {
                return a.CompareTo(b);
            }

            if (ai.eSubType == Dalsanex.Net.Constants.SkillEffectBuffTypes.Buff)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });

        // UIGrid에서 정렬이 필요
        for (var i = 0; i < states.Length; ++i)
        {
            var key = states[i];
            var iconGo = m_StateEffectIcons[key];

            // Icons are placed by hand, row by row: with m_MaxPerLine 4, index 5 lands in column 1
            // of row 1, offset by one cellWidth and one cellHeight; with 0 everything stays on one
            // row.
            int x = i;
            int y = 0;
            if (m_MaxPerLine != 0)
            {
                x = i % m_MaxPerLine;
                y = i / m_MaxPerLine;
            }
            x = (int)(x * m_UIGrid.cellWidth);
            y = (int)(y * m_UIGrid.cellHeight);

            iconGo.transform.localPosition = new Vector3(x, y, 0);
        }
    }

    public virtual void UpdateTurn(int turnCount)
    {
        // Monsters show the nearest upcoming skill turn, and other actors clear the label.
        if (m_Actor is CMonster)
        {
            // 가장 빠른 턴을 가져오자
            var turn = (m_Actor as CMonster).GetFastestSkillTurnCount(turnCount);
            SetSkillTurnCount(turn);
        }
        else
        {
            if (m_Turn != null)
            {
                m_Turn.text = string.Empty;
            }
        }
    }

    public void SetSkillTurnCount(int turnCount)
    {
        if (m_Turn == null) return;

        var str = turnCount.ToString();

        // Returns early when the text is unchanged, so the scale tween replays only when the
        // number actually changes.
        if (m_Turn.text == str) return;

        m_Turn.text = str;

        var tween = m_Turn.GetComponent<TweenScale>();
        tween.ResetToBeginning();
        tween.PlayForward(false);
    }

    /// <summary>
    /// Base icons only tell buff from debuff with a generic sprite; the boss bar overrides this to
    /// show each effect's own icon.
    /// </summary>
    protected virtual void CreateIcon(string effectId)
    {
        SkillEffectInfo skillEffect = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(effectId);

        UISprite sprite = null;
        if (skillEffect.eSubType == Dalsanex.Net.Constants.SkillEffectBuffTypes.Buff)
        {
            sprite = UI_Utill.AddSprite(m_UIGrid.gameObject, "Battle_Atlas", "buff_s");
        }
        else
        {
            sprite = UI_Utill.AddSprite(m_UIGrid.gameObject, "Battle_Atlas", "debuff_s");
        }

        m_StateEffectIcons.Add(effectId, sprite.gameObject);
    }

    public void ShowSkillName(string skillName)
    {
        if(m_SkillName == null) 
        {
            return;
        }
        
        m_SkillName.gameObject.SetActive(true);
        m_SkillName.text = skillName;

        // Both tweens restart from the beginning, so a new skill name replays the full
        // move-and-fade even if the last one is still running.
        var tween = m_SkillName.gameObject.GetComponent<TweenPosition>();
        tween.ResetToBeginning();
        tween.PlayForward(false);

        var tweenAlpha = m_SkillName.gameObject.GetComponent<TweenAlpha>();
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward(false);

        // The hide callback is added only once, so repeated calls do not pile up duplicate
        // handlers.
        if (tweenAlpha.onFinished.Count == 0)
        {
            tweenAlpha.SetOnFinished(() =>
            {
                m_SkillName.gameObject.SetActive(false);
            });
        }
    }

    public static void SetShowUserName(bool isShow)
    {
        // Returns early when nothing changed; otherwise it stores the flag for future bars and
        // applies it to every registered bar.
        if (IsShowNickname == isShow) return;

        IsShowNickname = isShow;

        foreach (var bhp in BattleHP.List.Values)
        {
            bhp.ShowUserName(isShow);
        }
    }

    public void ShowUserName(bool isShow)
    {
        if (m_UserName != null)
        {
            m_UserName.gameObject.SetActive(isShow);
        }
    }
}
