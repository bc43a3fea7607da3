/*
 * Shows the skill upgrade screen for a character skill (a CSkill with its CAlly) or for the
 * party's TeamSkill, and sends the upgrade request. Pop loads the popup asynchronously. SetData
 * then fills the current-level and next-level panels and the material and gold costs for level+1,
 * and it enables the upgrade button only when the player holds enough of both. A non-null
 * m_teamSkill selects the team path throughout: the request sent, the result flow, and which
 * screen is restored on destroy. Awake hides the other A2X UI and OnDestroy restores it, so the
 * two always pair up. PopTeamSkillInfo shows a team skill's info and leads to opening it,
 * equipping it or this upgrade popup.
 */
using UnityEngine;
using System.Collections.Generic;




#region Menu 강화 - 스킬 강화 팝업
// 스킬 강화 팝업, 스킬 강화를 시전한다.
public class PopSkillUpgrade : A2X_Full_Popup
{
  	////====== NGUI ======////
    public UITexture m_txtrIllust;
    public UIGrid    m_GridSkillEvolveList;
    public UIGrid    m_GridSkillArrowList;
    public SkillInfoBase m_beforeInfo;
    public SkillInfoBase m_afterInfo;
    
    public UIGrid m_GridMaterialList;

    public UILabel m_lblPrice;
    public UILabel m_LabelNpcDesc;

    public GameObject m_priceRoot;

    public UIButton m_btnUpgrade;

    /// <summary>
    /// Owner of the skill. For a team skill, SetData sets it to PlayerHeros.Player, because
    /// SetData(BaseSkillInfo, int) reads its job and it must be set before that call.
    /// </summary>
    CAlly m_actor;

    [HideInInspector]
    public CSkill m_skill;
    [HideInInspector]
    public TeamSkill m_teamSkill;

    /// <summary>
    /// Cost row for the next level, filled by SetData. OnClickUpgrade reads its Gold for analytics,
    /// so SetData must have run before the button is pressed.
    /// </summary>
    SkillUpgradeChargeInfo m_upgradeInfo;

    //팝중인 ui list
    private List<A2X_UI_Base> m_hideList;

    /// <summary>
    /// Loads the prefab as a full popup. Setup waits until AlchemyScene has its scene, then binds
    /// the data and raises the panel depth one step above goUnder when one is given. Last, it calls
    /// onLoad with the ready popup.
    /// </summary>
    public static void Pop(CSkill skill, CAlly actor, GameObject goUnder = null, System.Action<PopSkillUpgrade> onLoad = null)
    {
        A2X_Full_Popup.AddFullUI<PopSkillUpgrade>("Prefabs/In_Asset/NGUI/PartyManager/PopSkillUpgrade", delegate(PopSkillUpgrade pop) 
        {
            AlchemyScene.ExistCheckAndAction(() =>
            {
                WaitPrgs.hide();
                AlchemyScene.Show();
                pop.SetData(skill, actor);

                if(goUnder != null)
                {
                    UI_Utill.SetPanelDepthUp(goUnder, pop.gameObject, 1);
                }

                if (onLoad != null)
                {
                    onLoad(pop);
                    // Clearing the captured callback keeps onLoad from firing a second time if
                    // this setup action runs again.
                    onLoad = null;
                }
            });
            
        });
    }

    /// <summary>
    /// Team-skill counterpart of the Pop above, with the same steps except SetData(TeamSkill),
    /// which also makes the player the actor.
    /// </summary>
    public static void Pop(TeamSkill skill, GameObject goUnder = null, System.Action<PopSkillUpgrade> onLoad = null)
    {
        A2X_Full_Popup.AddFullUI<PopSkillUpgrade>("Prefabs/In_Asset/NGUI/PartyManager/PopSkillUpgrade", delegate(PopSkillUpgrade pop)
        {
            AlchemyScene.ExistCheckAndAction(() =>
            {
                WaitPrgs.hide();
                AlchemyScene.Show();
                pop.SetData(skill);
                if (goUnder != null)
                {
                    UI_Utill.SetPanelDepthUp(goUnder, pop.gameObject, 1);
                }

                if (onLoad != null)
                {
                    onLoad(pop);
                    onLoad = null;
                }
            });
        });
    }

    void Awake()
    {
        // All A2X UI except the lobby panel and this popup is hidden. The returned list is what
        // OnDestroy hands back to Recover_A2X_UI.
        A2X_UI_Base[] hideList = new A2X_UI_Base[] { LobbyUIPanel.instance, this };
        m_hideList = UI_Utill.HideAll_A2X_UI(hideList);
    }
	////=== UNITY ===////
    void Start()
    {
        // Hides the screens this popup can be opened from; OnDestroy re-shows the matching one.
        UI_Utill.SetActive<MyInfo>(false);
        UI_Utill.SetActive<PopMyInfoTeamSetting>(false);
        UI_Utill.SetActive<PopMyDetailInfo>(false);

        LobbyUIPanel.ShowUserGoods("right");

        AudioLive.PlayBgMusic("envir_common", 1.0f, 1.0f);

        m_txtrIllust.mainTexture = ResourceDB.GetResource<Texture>("npc_adeline_tx", "textures");
    }

    protected override void OnDestroy()
    {
        // Restores the UI hidden in Awake and the main music before the base teardown runs.
        UI_Utill.Recover_A2X_UI(m_hideList);
        AudioLive.PlayBgMusic("bgm_Main", 1.0f, 1.0f);
        base.OnDestroy();

        LobbyUIPanel.ShowUserGoods("normal");

        // The screen restored depends on which data was bound. A team skill reactivates the team
        // setting screen. A character skill reactivates and refreshes the detail info screen, if
        // it still exists.
        if(m_teamSkill != null)
        {
            UI_Utill.SetActive<PopMyInfoTeamSetting>(true);
        }

        if(m_skill != null && PopMyDetailInfo.m_Instance != null)
        {            
            PopMyDetailInfo.m_Instance.gameObject.SetActive(true);
            PopMyDetailInfo.m_Instance.UpdateData();
            PopMyDetailInfo.m_Instance.m_SkillInfo.UpdateData();
        }

        // The alchemy room shown by Pop is torn down together with this popup.
        AlchemyScene.DestroyRoom();
    }

    ////==== EVENT ====////
    public override void OnClosePopup()
    {
        FadeClose(null);
    }


    public void OnClickHome()
    {
        MyInfo.ToLobby(true, A2X_Full_Popup.SetReturnLobbyMode);
    }

    public void OnClickNPC()
    {
        string str = NPC_Data.GetRandomStr("npc_adeline");

        // When there is no line for this NPC, the speech label is hidden instead of showing empty
        // text.
        if (str.IsNullOrEmpty())
            m_LabelNpcDesc.gameObject.SetActive(false);
        else
        {
            m_LabelNpcDesc.gameObject.SetActive(true);
            m_LabelNpcDesc.text = str;
        }
    }

    public void OnClickUpgrade()
    {
        A2X.Log("PopSkillUpgrade : OnClickUpgrade");
        ///UPgrade
        if (m_teamSkill != null)
        {
            // Team path: a non-null m_teamSkill wins over m_skill. Any nonzero result code ends
            // the callback with no UI change.
            ClientNet.webServer.REQ_SkillUpgradeTeam(m_teamSkill.Id, delegate(int rcode, fastJSON.JsonData data)
            {
                if (rcode != 0)
                    return;

                // Applies the response in order: consumed items, then account totals when present,
                // then the player's skills from the character node.
                UI_Utill.MakeDeleteItemList(data, true);

                fastJSON.JsonData jsonACount = data.GetObject("account");
                if (jsonACount != null)
                    PlayerHeros.Account.SetData(jsonACount, true);
                PlayerHeros.HeroSkillSetting(PlayerHeros.Player, data.GetObject("character"));

                #region ani
                // Fades the popup out over 0.8 s while the alchemy scene plays; the result popup's
                // close callback fades it back in.
                UI_Tweener.TweenAlpha(this.gameObject, 0.8f, 1f, 0f, null, UITweener.Method.EaseIn);

                // Gold comes from the next-level cost row bound in SetData.
                AnalyticsTJ.TrackEvent("GoldUse", "TeamSkillReinforece", null, m_upgradeInfo.Gold);

                WaitPrgs.show(false, false);
                
                AlchemyScene.Instance.StartScene();
                // Once the scene reports a result, the wait indicator is hidden and the result
                // popup opens. Closing the result popup refreshes the team setting screen if it
                // exists, then closes this popup.
                AlchemyScene.Instance.OnSetResult(() =>
                {
                    WaitPrgs.hide();

                    PopSkillReinforceResult.Pop(m_teamSkill, delegate()
                    {
                        UI_Tweener.TweenAlpha(this.gameObject, 0.8f, 0f, 1f, null, UITweener.Method.EaseIn);

                        if (PopMyInfoTeamSetting.m_Instance != null)
                        {
                            PopMyInfoTeamSetting.m_Instance.m_SkillList.SetData();
                            PopMyInfoTeamSetting.m_Instance.UpdateData();
                        }

                        OnClosePopup();

                    });

                    // Achievement data is requested again after the upgrade, and then the lobby
                    // red dots are recomputed.
                    AchievementManager.ReqData(true, delegate()
                    {
                        RedDotMgr.UpdateRedDot(LobbyUIPanel.instance);
                    });
                });

                #endregion
            });
        }
        else
        {
            // Character path: the request names the actor, the skill's activation type and its
            // index as a string.
            ClientNet.webServer.REQ_SkillUpgrade(m_actor, m_skill.SkillInfo.ActivationType, m_skill.Index.ToString(),
                delegate(int rcode, fastJSON.JsonData data)
                {
                    if (rcode != 0)
                        return;

                    UI_Utill.MakeDeleteItemList(data, true);

                    fastJSON.JsonData jsonACount = data.GetObject("account");
                    if (jsonACount != null)
                        PlayerHeros.Account.SetData(jsonACount, true);

                    // Heroes read their updated skills from the character node, and other allies
                    // read theirs from the ally node.
                    if (m_actor is CHero)
                        PlayerHeros.HeroSkillSetting(m_actor as CHero, data.GetObject("character"));
                    else
                        PlayerHeros.AllySkillSetting(m_actor, data.GetObject("ally"));



                    #region ani
                    AnalyticsTJ.TrackEvent("GoldUse", "SkillReinforece", null, m_upgradeInfo.Gold);

                    UI_Tweener.TweenAlpha(this.gameObject, 0.8f, 1f, 0f, null, UITweener.Method.EaseIn);
                    
                    WaitPrgs.show(false, false);

                    AlchemyScene.Instance.StartScene();
                    AlchemyScene.Instance.OnSetResult(() =>
                    {
                        // Unlike the team path, this popup is deactivated while the result popup
                        // is up and reactivated before it fades back in.
                        this.gameObject.SetActive(false);

                        WaitPrgs.hide();

                        PopSkillReinforceResult.Pop(m_skill, delegate()
                        {
                            this.gameObject.SetActive(true);

                            UI_Tweener.TweenAlpha(this.gameObject, 0.8f, 0f, 1f, null, UITweener.Method.EaseIn);

                            OnClosePopup();

                        });

                    });

                    #endregion
                });
        }
    }
    #region #data
    /// <summary>
    /// Rebinds the stored data. A character skill with its actor takes priority; with neither set,
    /// nothing happens.
    /// </summary>
    public void UpdateData()
    {
        if (m_skill != null && m_actor != null)
            SetData(m_skill, m_actor);
        else if (m_teamSkill != null)
            SetData(m_teamSkill);
    }

    public void SetData(TeamSkill itm)
    {
        m_actor = PlayerHeros.Player;
        m_teamSkill = itm;

        BaseSkillInfo data = itm.GetData();
        SetData(data, itm.Level);
    }

    public void SetData(CSkill itm, CAlly actor)
    {
        m_actor = actor;
        m_skill = itm;

        SetData((BaseSkillInfo)itm.SkillInfo, itm.Level);
    }

    /// <summary>
    /// Shared binder. For level lv it shows lv in the before panel and lv+1 in the after panel, and
    /// it prices the lv+1 row; for example, a level 3 skill reads cost row 4. Team skills use
    /// TeamSkillUpgradeChargeData and others use SkillUpgradeChargeData. canChange starts true, any
    /// short material or gold clears it, and only then is the button greyed.
    /// </summary>
    public void SetData(BaseSkillInfo skillInfo, int lv)
    {
        // Refreshes the NPC line each time data is bound.
        OnClickNPC();

        if (skillInfo is TeamSkillInfo)
        {
            m_upgradeInfo = TeamSkillUpgradeChargeData.GetData(lv + 1);
            m_beforeInfo.SetData(skillInfo as TeamSkillInfo, lv);
        }
        else
        {
            m_upgradeInfo = SkillUpgradeChargeData.GetData(lv + 1);
            m_beforeInfo.SetData(skillInfo as SkillInfo, lv);
        }
        HeroInfo actorInfo = HeroData.GetDataByJob(m_actor.Status.JOB);

        bool canChange = true;

        if (skillInfo is TeamSkillInfo)
        {
            m_afterInfo.SetData(skillInfo as TeamSkillInfo, lv + 1);
        }
        else
        {
            m_afterInfo.SetData(skillInfo as SkillInfo, lv + 1);
        }

        m_priceRoot.SetActive(true);
        UI_Utill.ButtonEnable(m_btnUpgrade, true, Color.white);

        //재료...
        UI_Utill.DestroyAllChild(m_GridMaterialList.gameObject);

        // Icons are rebuilt from scratch, one per material in the cost row, and material ids are
        // lowercased for the lookup.
        for (int i = 0; i < m_upgradeInfo.Materials.Count; i++)
        {
            MaterialValue val = m_upgradeInfo.Materials[i];

            MaterialInfo mInfo = MaterialData.GetData(val.Id.ToLower());

            MaterialIcon newIcon = MaterialIcon.Create(mInfo, m_GridMaterialList.transform);
            // Each icon opens material source info through OnClickMaterial.
            UIEventListener.Get(newIcon.gameObject).onClick += OnClickMaterial; 

            newIcon.SetData(mInfo, val.Count);

            InvenItem itm = PlayerInventory.GetItemByID(mInfo.Id);

            // A material is short when none is owned or fewer than required. Its label then turns
            // red and shows owned/required, e.g. 2/5, or 0/5 when the item is absent.
            if (itm == null || itm.Count < val.Count)
            {
                canChange = false;
                newIcon.m_lblCount.color = Color.red;

                if(itm == null)
                    newIcon.m_lblCount.text = "0/" + val.Count;
                else
                    newIcon.m_lblCount.text = itm.Count.ToString() + "/" + val.Count;
            }
            else
            {
                newIcon.m_lblCount.text = itm.Count.ToString() + "/" + val.Count;
            }
        }

        m_lblPrice.text = m_upgradeInfo.Gold.ToString();

        // A gold shortfall also blocks the upgrade and turns the price red.
        if (PlayerHeros.Gold < m_upgradeInfo.Gold)
        {
            canChange = false;
            m_lblPrice.color = Color.red;
        }

        if (canChange == false)
        {
            UI_Utill.ButtonEnable(m_btnUpgrade, false, Color.gray);
        }
        else
        {
            UI_Utill.ButtonEnable(m_btnUpgrade, true, Color.white);
        }

        // Both grids are laid out again after a 0.1 s delay rather than at once.
        DelayedCall.delayCall(0.1f, () =>
            {
                m_GridMaterialList.Reposition();
                m_GridSkillEvolveList.Reposition();
            }, null);

        RedDotMgr.UpdateRedDot(gameObject);
    }
    #endregion
    
    #region #button
    public void OnClickSkillIcon(GameObject kBtn)
    {
        A2X.Log("OnClickSkillIcon " + kBtn.name);
        SkillIcon icon = kBtn.GetComponent<SkillIcon>();
        if (icon == null)
            return;
    }

    public void OnClickMaterial(GameObject kBtn)
    {
        MaterialIcon icon = kBtn.GetComponent<MaterialIcon>();

        // The material source popup is tried first; when it returns null, the instant item info
        // popup is shown for the same material.
        PopGetSkillMaterialItem pop = PopGetSkillMaterialItem.Pop(icon.m_info, gameObject);

        if (pop == null)
            InstantMaterialItemInfo.Pop(icon.m_info, icon, this);
    }
    #endregion
}
#endregion

#region Menu 강화 - 팀스킬 조각 팝업
/// <summary>
/// Info popup for a team skill with three actions: open a skill not yet owned, equip it on the
/// current party, or go to PopSkillUpgrade. The isOpen flag given to SetData decides which buttons
/// show.
/// </summary>
public class PopTeamSkillInfo : PopSkillInfo
{
    ////=== NGUI ===////

    public UIButton m_btnOpen;//조각이 없으면
    public UIButton m_btnEquip;//조각이 있다면
    public UIButton m_btnUpgrade;

    //팝업으로 연결이 필요
    [HideInInspector]
    public TeamSkill m_teamSkill;
    [HideInInspector]
    public TeamSkillInfo m_teamSkillInfo;

    public static void Pop(TeamSkill skill, MonoBehaviour under)
    {
        // AddUI returns the popup at once, so data is bound immediately. This entry shows an owned
        // skill with Equip and Upgrade.
        PopTeamSkillInfo ui = AddUI<PopTeamSkillInfo>("Prefabs/In_Asset/NGUI/_BaseObj/PopTeamSkillInfo");
        ui.SetData(skill);

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, ui.gameObject, 1);
        }
    }

    public static void PopOpen(TeamSkillInfo skillInfo, MonoBehaviour under)
    {
        PopTeamSkillInfo ui = AddUI<PopTeamSkillInfo>("Prefabs/In_Asset/NGUI/_BaseObj/PopTeamSkillInfo");
        // Binds bare info at level 1 with isOpen true, so only the Open button shows.
        ui.SetData(skillInfo, 1, true, false);

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, ui.gameObject, 1);
        }
    }

    ////=== Unity ===////

    void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    ////=== EVENT ===////
    public void OnClickOpen()
    {
        A2X.Log("PopTeamSkillInfo :: OnClickOpen");

        // On success the popup closes, consumed items are removed, and the skill is added locally
        // at level 1 so the team setting list can show it. Nonzero codes do nothing.
        ClientNet.webServer.REQ_SkillOpenTeam(m_teamSkillInfo.Id, delegate(int rcode, fastJSON.JsonData data)
        {
            if (rcode != 0)
                return;

            OnClosePopup();

            UI_Utill.MakeDeleteItemList(data, true);
            PlayerTeamSkillList.AddTeamSkill(m_teamSkillInfo.Id, 1);

            PopMyInfoTeamSetting popMy = UI_Utill.GetComponentFromRoot<PopMyInfoTeamSetting>();
            if (popMy != null)
            {
                popMy.m_SkillList.SetData();
            }
        });
    }

    public void OnClickEquip()
    {
        A2X.Log("PopTeamSkillInfo :: OnClickEquip");

        ClientNet.webServer.REQ_SkillSelectTeam(PlayerPartyManager.CurParty, m_teamSkillInfo.Id, delegate(int rcode, fastJSON.JsonData data)
        {
            if (rcode == 0)
            {
                OnClosePopup();
                // The party's team skill id is updated locally, so SetData's equipped check sees
                // the new choice.
                PlayerHeros.partyGroup.team_skill_id = m_teamSkill.Id;

                PopMyInfoTeamSetting popMy = UI_Utill.GetComponentFromRoot<PopMyInfoTeamSetting>();
                if (popMy != null)
                {
                    // The team setting screen is refreshed with whatever GetCurrentTeamSkill now
                    // returns, at that skill's level.
                    TeamSkill skill = PlayerTeamSkillList.GetCurrentTeamSkill();

                    popMy.SetSkill(m_teamSkillInfo, skill.Level);
                    popMy.m_SkillList.Refresh(true);
                }
            }
        });
    }

    public void OnClickUpgrade()
    {
        A2X.Log("OnClickSkillUp ");

        A2X_UI_Base parent = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
        // The upgrade popup is stacked above this popup's object before this one closes.
        PopSkillUpgrade.Pop(m_teamSkill, this.gameObject);
        OnClose();
    }

    public void UpdateData()
    {
        if (m_teamSkill == null)
        {
            A2X.LogError("m_teamSkill == null");
            return;
        }

        // Rebinds the stored skill as owned; logs an error and returns when none was set.
        SetData(m_teamSkill.GetData(), m_teamSkill.Level, false, m_teamSkill.isMaxLv());
    }

    public void SetData(TeamSkill skill, bool isOpen = false)
    {
        m_teamSkill = skill;

        SetData(m_teamSkill.GetData(), m_teamSkill.Level, isOpen, m_teamSkill.isMaxLv());
    }

    public void SetData(TeamSkillInfo skillInfo, int level, bool isOpen, bool isMaxLv)
    {
        m_teamSkillInfo = skillInfo;

        // Unowned skills get Open only; otherwise Equip and Upgrade show.
        if (isOpen)
        {
            m_btnOpen.gameObject.SetActive(true);
            m_btnEquip.gameObject.SetActive(false);
            m_btnUpgrade.gameObject.SetActive(false);
        }
        else
        {
            m_btnOpen.gameObject.SetActive(false);
            m_btnEquip.gameObject.SetActive(true);
            m_btnUpgrade.gameObject.SetActive(true);

            SkillUpgradeChargeInfo info = TeamSkillUpgradeChargeData.GetData(level + 1);

            // Upgrade is greyed at max level, and Equip is greyed when this skill is already the
            // party's team skill.
            if (isMaxLv)
            {
                UI_Utill.ButtonEnable(m_btnUpgrade, false, Color.gray);
            }
            else 
            {
                UI_Utill.ButtonEnable(m_btnUpgrade, true, UI_Utill.HexToColor("CAB869"));
            }

            if (skillInfo.Id == PlayerHeros.partyGroup.team_skill_id)
            {
                UI_Utill.ButtonEnable(m_btnEquip, false, Color.gray);
            }
            else
            {
                UI_Utill.ButtonEnable(m_btnEquip, true, new Color32(206, 185, 105, 255));
            }
        }
        // Title, text and formation icon all come from the effect of the given level.
        SkillLevelEffect targetEffect = skillInfo.GetLevelEffect(level);

        m_lblTitle.text = targetEffect.Name;
        m_lblDesc.text = targetEffect.Desc;

        m_sprFormation.spriteName = ScopePatternData.GetScopeIcon(targetEffect);
        m_SkillIcon.SetSkill(skillInfo, level);

        RedDotMgr.UpdateAllList();
        
    }
}
#endregion
