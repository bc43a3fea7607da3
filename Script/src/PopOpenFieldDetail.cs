/*
 * Shows the detail popup for one open field. SetData looks up the field definition, sets the title
 * and description, builds one icon per distinct battle monster on the field's map, and shows the
 * current party. Start opens PopOpenFieldCharge, and team setting opens PopMyInfoTeamSetting, then
 * refreshes the team slot when that popup's destroy event fires. Prev and next slide the team grid
 * out, switch the party group and slide the grid back in. On destroy, the party group is sent to
 * the server if it differs from the account's saved group number, the event-detail popup is
 * removed and On_Close runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopOpenFieldDetail : A2X_PopupBase
{
    public UILabel m_lblTitle;
    private int m_DefaultWidth = 0;

    public UILabel m_lblDesc;

    public UIGrid m_gridMonster;

    public UILabel m_lblTeam;
    public UIGrid m_gridTeam;
    public UILabel m_lblBattlePoint;
    public SkillIcon m_skillIcon;
    public UILabel m_lblSkillName;
    public CharIcon[] m_teamIcons;

    public UIButton m_btnStart;
    public UIButton m_btnTeamSetting;
    public UIButton m_btnEventDetail;

    private FreeFieldInfo m_info;
    public RecvFreeFieldinfo m_recvInfo;

    public System.Action On_Close;

    public static PopOpenFieldDetail Pop(MonoBehaviour under, RecvFreeFieldinfo recvInfo)
    {
        PopOpenFieldDetail ui = A2X_UI_Base.AddUI<PopOpenFieldDetail>("Prefabs/In_Asset/NGUI/OpenField/PopOpenFieldDetail");
        ui.SetData(recvInfo);

        // When under is null, no depth adjustment is made.
        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, ui.gameObject, 1);
        }

        // If the field has events, their detail popup opens on top right away.
        if (recvInfo.events.Count > 0)
        {
            PopOpenFieldEventDetail.Pop(ui, recvInfo);
        }

        return ui;

    }

    /// <summary>
    /// Pairs a battle monster with the max level and grade of the map group it was first found in.
    /// These group values are used when the monster's own level or grade is not positive.
    /// </summary>
    private class MonInfo
    {
        public M_BattleMonsterInfo mon;
        public int lv;
        public int grade;

        public MonInfo(M_BattleMonsterInfo _mon, int _lv, int _grade)
        {
            mon = _mon;
            lv = _lv;
            grade = _grade;
        }
    }

    void Awake()
    {
        // Keeps the prefab's title width so every SetTitle call starts clamping from it, even
        // after an earlier call has resized the label.
        m_DefaultWidth = m_lblTitle.width;

        for (int i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++)
        {
            if (PlayerAllyCharacterList.AllyCharacterList[i] != null)
            {
                PlayerAllyCharacterList.AllyCharacterList[i].FieldStand();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The group can differ after the prev and next buttons call ChangePartyGroup; the server
        // is only told when it has changed.
        if (PlayerHeros.partyGroup.Index != PlayerHeros.Account.group_num)
        {
            PopMyInfoTeamSetting.SendCurGroupInfo(PlayerHeros.partyGroup, (int rcode) =>
            {
            });
        }


        UI_Utill.Destroy<PopOpenFieldEventDetail>(false);

        // An exception thrown by the close callback is logged, so it does not propagate out of
        // OnDestroy.
        try
        {
            if (On_Close != null)
            {
                On_Close();
            }
        }
        catch (System.Exception e)
        {
            A2X.LogError(e.ToString());
        }

    }

    public void SetData(RecvFreeFieldinfo recvInfo)
    {
        m_info = FreeFieldData.GetData(recvInfo.free_field_id);
        m_recvInfo = recvInfo;
        SetDesc();
        SetBattleMonster();
        SetCurrentTeamSlot();
        if (recvInfo.events.Count > 0)
        {
            m_btnEventDetail.gameObject.SetActive(true);
        }
        else
        {
            m_btnEventDetail.gameObject.SetActive(false);
        }


        // On a closed field, start and team setting are both disabled and greyed, while the event
        // button keeps working.
        if (!recvInfo.is_open)
        {
            UI_Utill.ButtonEnable(m_btnStart, false, Color.gray);
            UI_Utill.ButtonEnable(m_btnTeamSetting, false, Color.gray);
        }
    }

    public override void OnClosePopup()
    {
        m_info = null;
        m_recvInfo = null;

        A2X.Log("OnClosePopup");

        base.OnClosePopup();
    }

    public void OnClickStart()
    {
        A2X.Log("OnClickStart");

        UI_Utill.Destroy<PopOpenFieldEventDetail>(false);

        PopOpenFieldCharge.Pop(this, m_recvInfo);
    }

    public void OnClickEvent()
    {
        A2X.Log("OnClickEvent");

        PopOpenFieldEventDetail.Pop(this, m_recvInfo);
    }

    public void OnClickTeamSetting()
    {
        A2X.Log("OnClickTeamSetting");

        UI_Utill.Destroy<PopOpenFieldEventDetail>(false);

        PopMyInfoTeamSetting.Pop(this);

        // Each click registers a new listener, and the listener removes itself the first time it
        // fires.
        EventManager.addEventListener("PopMyInfoTeamSetting destroy", (ZEvent e) =>
        {
            EventManager.removeEventListener(e);

            SetCurrentTeamSlot();

        });
    }

    /// <summary>
    /// Blocks new prev or next clicks until the slide-back tween's callback clears it.
    /// </summary>
    private bool isTweeining = false;
    public void OnClickPrevTeam()
    {
        if (isTweeining)
        {
            return;
        }

        // Wraps backward: from party 1 the index becomes 0, which is replaced by MaxPartyGroup.
        int nIndex = PlayerPartyManager.CurParty - 1;
        if (nIndex <= 0)
        {
            nIndex = PlayerPartyManager.MaxPartyGroup;
        }

        isTweeining = true;

        Vector3 stPos = m_gridTeam.transform.localPosition;
        // The grid slides out to x = -800, the group is switched while it is off screen, then the
        // grid enters from x = +800 back to its starting position. OnClickNextTeam mirrors these
        // directions.
        Vector3 edPos = new Vector3(-800f, stPos.y, 0f);

        UI_Tweener.TweenPos(m_gridTeam.gameObject, 0.2f, stPos, edPos, () =>
        {
            Vector3 edPos2 = new Vector3(800f, stPos.y, 0f);

            PlayerHeros.ChangePartyGroup(nIndex);

            SetCurrentTeamSlot();

            UI_Tweener.TweenPos(m_gridTeam.gameObject, 0.2f, edPos2, stPos,  () =>
            {
                AudioLive.PlayClip("UI_Tab");
                isTweeining = false;
            }, UITweener.Method.EaseIn);

        }, UITweener.Method.EaseIn);


    }

    public void OnClickNextTeam()
    {
        if (isTweeining)
        {
            return;
        }

        // Wraps forward: with MaxPartyGroup 3 and current party 3, the index becomes 1.
        int nIndex = PlayerPartyManager.CurParty + 1;
        if (nIndex > PlayerPartyManager.MaxPartyGroup)
        {
            nIndex = 1;
        }

        isTweeining = true;
        Vector3 stPos = m_gridTeam.transform.localPosition;
        Vector3 edPos = new Vector3(800f, stPos.y, 0f);

        UI_Tweener.TweenPos(m_gridTeam.gameObject, 0.2f, stPos, edPos, () =>
        {
            Vector3 edPos2 = new Vector3(-800f, stPos.y, 0f);

            PlayerHeros.ChangePartyGroup(nIndex);

            SetCurrentTeamSlot();

            UI_Tweener.TweenPos(m_gridTeam.gameObject, 0.2f, edPos2, stPos, () =>
            {
                AudioLive.PlayClip("UI_Tab");
                isTweeining = false;

            }, UITweener.Method.EaseIn);

        }, UITweener.Method.EaseIn);


    }

    #region 필드 몬스터 셋팅

    public void SetDesc()
    {
        SetTitle(m_info.Name);

        m_lblDesc.text = m_info.Desc;
    }


    #endregion

    #region 배틀 팀 셋팅

    private void SetCurrentTeamSlot()
    {
        // Party numbers start at 1, so party 1 shows 'A' and party 3 shows 'C'.
        char c = (char)('A' + (PlayerPartyManager.CurParty - 1));
        m_lblTeam.text = string.Format("{0}", c);


        // All slots are cleared first, so slots with no member stay empty.
        for (int i = 0; i < m_teamIcons.Length; i++)
        {
            m_teamIcons[i].SetEmpty();
        }

        PartyGroup group = PlayerHeros.partyGroup;
        for (int i = 0; i < m_teamIcons.Length; i++)
        {
            // Members is read by the same index as m_teamIcons. The player is matched by
            // reference; any other member is looked up in the ally list by CHARID.
            if (group.Members != null && group.Members[i] != null)
            {
                if (group.Members[i] == PlayerHeros.Player)
                {
                    m_teamIcons[i].SetActor(PlayerHeros.Player);
                }
                else
                {
                    CAlly ally = PlayerAllyCharacterList.Find(group.Members[i].Status.CHARID);
                    m_teamIcons[i].SetActor(ally);
                }
            }
        }

        TeamSkill teamSkill = PlayerTeamSkillList.GetCurrentTeamSkill();
        TeamSkillInfo roundTeamSkillInfo = teamSkill.GetData();
        m_lblSkillName.text = teamSkill.GetLvInfo().Name;

        m_skillIcon.SetSkill(teamSkill);


    }

    /// <summary>
    /// Sort key: the monster's own level when it is positive, otherwise the max level of its group.
    /// </summary>
    private int MonsterSortFuction(MonInfo BattleMonster)
    {
        if (BattleMonster.mon.Level > 0)
        {
            return BattleMonster.mon.Level;
        }
        else
        {
            return BattleMonster.lv;
        }
    }

    private void SetBattleMonster()
    {
        GameObject monIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/MonIcon");

        MapInfo mapInfo = MapData.GetData(m_info.MapId);

        int monMaxLv = 0;
        int monGrade = 0;
        List<MonInfo> battleMonsters = new List<MonInfo>();
        // A monster Id seen in several groups is kept only once, with the level and grade of the
        // first group that lists it.
        for (int i = 0; i < mapInfo.Groups.Count; i++)
        {
            monMaxLv = mapInfo.Groups[i].MonsterMaxLv;
            monGrade = mapInfo.Groups[i].Grade;
            for (int j = 0; j < mapInfo.Groups[i].Monsters.Count; j++)
            {
                for (int k = 0; k < mapInfo.Groups[i].Monsters[j].BattleMonsters.Count; k++)
                {
                    M_BattleMonsterInfo mon = mapInfo.Groups[i].Monsters[j].BattleMonsters[k];
                    if (battleMonsters.Find(im => im.mon.Id == mon.Id) == null)
                    {
                        battleMonsters.Add(new MonInfo(mon, monMaxLv, monGrade));
                    }
                }
            }
        }

        //보스는 항상 마지막 그룹
        monMaxLv = mapInfo.Groups[mapInfo.Groups.Count - 1].MonsterMaxLv;
        monGrade = mapInfo.Groups[mapInfo.Groups.Count - 1].Grade;

        // OrderByDescending is stable, so monsters with equal keys keep the order they were found
        // in. A monster with own level 15 comes before one with level 0 in a group with max level
        // 12.
        battleMonsters = battleMonsters.OrderByDescending(a => MonsterSortFuction(a)).ToList();

        //로컬몬스터
        for (int i = 0; i < battleMonsters.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(m_gridMonster.gameObject, monIconPrefab);
            // Drag scrolling is turned on so that dragging on an icon scrolls the monster list.
            obj.GetComponent<UIDragScrollView>().enabled = true;

            MonIcon icon = obj.GetComponent<MonIcon>();
            icon.SetMonster(battleMonsters[i].mon.Id);

            // The monster's own grade and level are used when positive; otherwise the group values
            // stored in MonInfo are used.
            if (battleMonsters[i].mon.Grade > 0)
            {
                icon.SetGradeStar(battleMonsters[i].mon.Grade);
            }
            else
            {
                icon.SetGradeStar(battleMonsters[i].grade);
            }

            if (battleMonsters[i].mon.Level > 0)
            {
                icon.SetLevel(battleMonsters[i].mon.Level);
            }
            else
            {
                icon.SetLevel(battleMonsters[i].lv);
            }
        }
    }
    #endregion

    #region 타이틀 셋팅

    /// <summary>
    /// Sets the text at the default width with ClampContent and an ellipsis, then reads
    /// processedText, which is the shortened string NGUI has laid out. Switching to ResizeFreely
    /// with that string makes the label fit the shortened title instead of staying at the fixed
    /// width.
    /// </summary>
    void SetTitle(string title)
    {
        m_lblTitle.overflowMethod = UILabel.Overflow.ClampContent;
        m_lblTitle.overflowEllipsis = true;
        m_lblTitle.width = m_DefaultWidth;
        m_lblTitle.text = title;

        string result = m_lblTitle.processedText;

        m_lblTitle.overflowMethod = UILabel.Overflow.ResizeFreely;
        m_lblTitle.text = result;

    }

    #endregion


}
