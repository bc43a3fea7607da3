/*
 * Shows or hides its own GameObject as a notification dot, driven by the string key in
 * m_EventType. UpdateData first hides the object, then runs the one branch whose key matches. That
 * branch either asks static managers (RedDotMgr, AchievementManager, FriendManager, GuideData,
 * GameEventManager, PopNewMeetHero) or a component found by walking up the hierarchy, and shows
 * the object again when its condition holds. Nothing here refreshes on its own, so callers must
 * invoke UpdateData or UpdateRedDot after the state changes. Awake can add a pulsing scale tween,
 * SetBoostEvt fills a label or item icon from the current boost data, and SetUpMark swaps the
 * sprite shape.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Generic;


public class RedDot : MonoBehaviour
{
    /// <summary>
    /// Selects the branch in UpdateData by exact, case-sensitive string equality. The default empty
    /// string, a misspelt key or an unlisted key matches no branch, so the dot stays hidden.
    /// Several listed keys have empty branches and also leave it hidden.
    /// </summary>
    public string m_EventType = string.Empty;

    /// <summary>
    /// Read only in Awake, so changing it after the component has woken has no effect on the tween.
    /// </summary>
    public bool isTween = true;

    /// <summary>
    /// ContextMenu adds this entry to the component's inspector menu, so a designer can re-run the
    /// check by hand in the editor.
    /// </summary>
    [ContextMenu("UpdateRedDot")]
    public void UpdateRedDot()
    {
        UpdateData();
    }

    /// <summary>
    /// Awake runs once per component instance, so at most one TweenScale is added by this code.
    /// </summary>
    void Awake()
    {
        if (isTween)
        {
            TweenScale tween = this.gameObject.AddComponent<TweenScale>();
            // PingPong swings the scale back and forth from 0.9 to 1.2 on x and y every 0.5
            // seconds. z stays at 1 so the flat UI element keeps its depth scale.
            tween.style = UITweener.Style.PingPong;
            tween.from = new Vector3(0.9f, 0.9f, 1.0f);
            tween.to = new Vector3(1.2f, 1.2f, 1.0f);
            tween.duration = 0.5f;
        }
    }

    /// <summary>
    /// Needs a UISprite on this same GameObject. true uses the triangle sprite and false the round
    /// dot, both from CommonAtlas.
    /// </summary>
    public void SetUpMark(bool set)
    {
        UISprite icon = GetComponent<UISprite>();

        if (set)
        {
            UI_Utill.setTexture(icon, "CommonAtlas", "img_red_triangle", true);
        }
        else
        {
            UI_Utill.setTexture(icon, "CommonAtlas", "img_reddot", true);
        }
    }

    /// <summary>
    /// Needs children named "Label" and "icon", and "icon/Label" in the item case. When
    /// GetBoostMeta returns null nothing is touched, so after UpdateData the dot stays hidden.
    /// </summary>
    public void SetBoostEvt(bool qResult)
    {
        GameEventManager.BoostMeta boostMeta = GameEventManager.GetBoostMeta();
        if (boostMeta != null)
        {
            UILabel lbl = this.gameObject.transform.Find("Label").GetComponent<UILabel>();
            UISprite icon = this.gameObject.transform.Find("icon").GetComponent<UISprite>();
            // The object is made visible up front, and only the fallback branch hides it again.
            this.gameObject.SetActive(true);
            if (boostMeta.Exp > 0 || boostMeta.Gold > 0)
            {
                
                string reward = string.Empty;
                int amount = 0;
                // EXP wins over Gold: with Exp 2 and Gold 3, reward is "EXP" and amount is 2, and
                // the Gold value is never shown.
                if(boostMeta.Exp > 0)
                {
                    reward = "EXP";
                    amount = (int)boostMeta.Exp;
                }
                else if(boostMeta.Gold > 0)
                {
                    reward = "Gold";
                    amount = (int)boostMeta.Gold;
                }

                // qResult selects the message key: the quest-result screen passes true, and the
                // main and quest screens pass false.
                if (qResult)
                    lbl.text = LM.Tr("KEY_BoostEventMessage1", (object)reward, (object)amount);
                else
                    lbl.text = LM.Tr("KEY_BoostEventMessage2", (object)reward, (object)amount);
                // Text mode hides the item icon and turns this object's own sprite back on as the
                // backdrop behind the label.
                icon.gameObject.SetActive(false);
                this.gameObject.GetComponent<UISprite>().enabled = true;
            }
            else if(!StringExtension.IsNullOrEmpty(boostMeta.Item.Id))
            {
                // Item mode hides the backdrop sprite and the text, and shows the item icon with
                // its multiplier, for example Multiple 3 gives "x3".
                this.gameObject.GetComponent<UISprite>().enabled = false;
                lbl.gameObject.SetActive(false);
                icon.gameObject.SetActive(true);
                UILabel itemAmountLbl = this.gameObject.transform.Find("icon/Label").GetComponent<UILabel>();
                itemAmountLbl.text = "x" + boostMeta.Item.Multiple;
            }
            else
            {
                // The boost has no EXP, no Gold and no item id, so the dot is hidden again after
                // logging.
                A2X.LogError("boost_ev_main");
                this.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateData()
    {
        // Resetting to hidden first means each branch only has to turn the dot on. A branch whose
        // condition fails, or an empty branch, leaves it off.
        this.gameObject.SetActive(false);

        if (m_EventType == "always_on")
        {
            this.gameObject.SetActive(true);
        }
        else if (m_EventType == "LobbyMainOption")    
        {
        }
        else if(m_EventType == "boost_ev_main")
        {
            SetBoostEvt(false);
        }
        else if (m_EventType == "quest_main")
        {
        }
        else if (m_EventType == "myInfo_main")
        {
            // Aggregate badge for the info menu: any one pending action lights it. || stops at the
            // first true check, so later checks are skipped once one passes.
            if (RedDotMgr.isCanSummonAlly() 
                || RedDotMgr.isEvolutionable(false) 
                || RedDotMgr.isSkillUpgradible(false) 
                || RedDotMgr.isCanTeamSkillOpen()
                || RedDotMgr.isTeamSkillUpgradible()
                || RedDotMgr.IsCanEquip(false)
                || GuideData.isCanOpen("exp_potion"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "inven_main")
        {
            if( RedDotMgr.isCanExchangeItem(true) )
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "btnTeamSetting")  //party
        {
        }
        else if (m_EventType == "myDetailSkillTab")  //character/skill
        {
            // Both the popup singleton and its Actor must exist before the skill check runs;
            // otherwise the dot stays hidden.
            if (PopMyDetailInfo.m_Instance != null && PopMyDetailInfo.m_Instance.Actor != null)
            {
                if (RedDotMgr.isSkillUpgradible(PopMyDetailInfo.m_Instance.Actor))
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "myDetailEquipTab")  //character/equip tab
        {
            if (PopMyDetailInfo.m_Instance != null)
            {
                if (RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor))
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "book_myInfo")
        {
            if (RedDotMgr.isCanSummonAlly())
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "illust_char_tog")
        {
            if (RedDotMgr.isCanSummonAlly())
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "charbtn_myInfo")  //character button
        {
            // Same checks as "myInfo_main" except for ally summoning and team skills.
            if ( RedDotMgr.isEvolutionable(false) || RedDotMgr.isSkillUpgradible(false) || RedDotMgr.IsCanEquip(false) || GuideData.isCanOpen("exp_potion") )
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "char_icon_book")
        {
            // Reads the ally from the nearest CharBookIcon on this object or its parents;
            // "icon_book" below does exactly the same.
            CharBookIcon icon = UI_Utill.GetComponentToParent<CharBookIcon>(this.gameObject);
            if (RedDotMgr.isCanSummonAlly(icon.GetAllyInfo()))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "icon_book")
        {
            CharBookIcon icon = UI_Utill.GetComponentToParent<CharBookIcon>(this.gameObject);
            if (RedDotMgr.isCanSummonAlly(icon.GetAllyInfo()))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "Info_tog_mydetail")
        {
            if (RedDotMgr.isEvolutionable(false))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "equip_tog_mydetail")
        {
        }
        else if (m_EventType == "grow_tog_mydetail")
        {

        }
        else if (m_EventType == "skill_tog_mydetail")
        {
        }
        else if (m_EventType == "costume_tog_mydetail")  //상세정보창 의상탭
        {

        }
        else if (m_EventType == "evol_btn_mydetail")  //상세정보창 각성버튼
        {
            // Uses the detail popup found in the parent chain, not the PopMyDetailInfo.m_Instance
            // singleton used by the other detail keys.
            PopMyDetailInfo popDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(this.gameObject);
            if (RedDotMgr.isEvolutionableActor(popDetail.Actor, false, true))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "char_icon_mydetail")  //인벤 캐릭 탭에서, 장비 레드닷
        {
            CharInvenIcon invenIcon = UI_Utill.GetComponentToParent<CharInvenIcon>(this.gameObject);

            // GetActor is cast with as, so an actor that is not a CAlly reaches both checks as
            // null. The dot shows if either awakening or equipping is possible.
            if (RedDotMgr.isEvolutionableActor(invenIcon.GetActor() as CAlly, false, true) || RedDotMgr.IsCanEquip(invenIcon.GetActor() as CAlly))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "gacha_main")   //무료가챠체크
        {
            // Lights if any of the three free gacha types is available. The else-if order only
            // decides which check returns first, since every branch does the same thing.
            if (RedDotMgr.isCanFreeGacha("Ally"))
            {
                this.gameObject.SetActive(true);
            }
            else if (RedDotMgr.isCanFreeGacha("Weapon"))
            {
                this.gameObject.SetActive(true);
            }
            else if (RedDotMgr.isCanFreeGacha("Armor"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "boost_ev_quest")
        {
            SetBoostEvt(false);
        }
        else if (m_EventType == "boost_ev_questresult")
        {
            SetBoostEvt(true);
        }
        else if (m_EventType == "achivement_main")
        {
            // The main achievement badge comes from RedDotMgr, while the per-category tabs below
            // ask AchievementManager with a category name.
            if (RedDotMgr.isAchivementReward())
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "achivement_Daily")
        {
            if (AchievementManager.isHaveReward("Daily"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "achivement_Ally")
        {
            if (AchievementManager.isHaveReward("Ally"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "achivement_Item")
        {
            if (AchievementManager.isHaveReward("Item"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "achivement_Normal")
        {
            if (AchievementManager.isHaveReward("Normal"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "achivement_Battle")
        {
            if (AchievementManager.isHaveReward("Battle"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "gacha_char")   //무료가챠체크
        {
            if (RedDotMgr.isCanFreeGacha("Ally"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "gacha_weapon")
        {
            if (RedDotMgr.isCanFreeGacha("Weapon"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "gacha_arm")
        {
            if (RedDotMgr.isCanFreeGacha("Armor"))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "gacha_collabo")
        {
        }
        else if (m_EventType == "Achive_recv_reward")  //보상완료 레드닷
        {
            // Shown only when the parent slot has achievement info and its current state is
            // COMPLETED; every other state leaves it hidden.
            AchievementSlot achSlot = UI_Utill.GetComponentToParent<AchievementSlot>(this.gameObject);
            if (achSlot.m_info != null)
            {
                AC_CurType rewardType = AchievementManager.CurState(achSlot.m_info);
                if (rewardType == AC_CurType.COMPLETED)
                {
                    this.gameObject.SetActive(true);
                }
            }

        }
        else if (m_EventType == "my_skill_icon")  //스킬 레벨업 가능 체크
        {
            // Only the parent icon's regular m_skill is checked, so an icon set up through
            // SetSkill(TeamSkill) never lights here.
            SkillIcon icon = UI_Utill.GetComponentToParent<SkillIcon>(this.gameObject);

            if (icon.m_skill != null)
            {
                if (icon.m_skill.IsUpgradible())
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "btnSkillUpgrade")
        {
            SkillInfoBase skillInfoBase = UI_Utill.GetComponentToParent<SkillInfoBase>(this.gameObject);
            if (skillInfoBase.m_Skill != null)
            {
                if (skillInfoBase.m_Skill.IsUpgradible())
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "btnSkillUp")  //스킬창에서, 레벨업 가능 체크
        {
            // A regular skill takes precedence; the team skill is checked only when m_skill is
            // null.
            PopSkillUpgrade skillPop = UI_Utill.GetComponentToParent<PopSkillUpgrade>(this.gameObject);
            if (skillPop.m_skill != null)
            {
                if (skillPop.m_skill.IsUpgradible())
                {
                    this.gameObject.SetActive(true);
                }
            }
            else if (skillPop.m_teamSkill != null)
            {
                if (skillPop.m_teamSkill.IsUpgradible())
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "myTeamSkill")
        {
            // "myTeamSkill" and "TeamSkillTab" use the same condition: a team skill can be opened
            // or one can be upgraded.
            if (RedDotMgr.isCanTeamSkillOpen() || RedDotMgr.isTeamSkillUpgradible())
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "TeamSkillTab")
        {
            if (RedDotMgr.isCanTeamSkillOpen() || RedDotMgr.isTeamSkillUpgradible())
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "btnTeamSkillOpen")
        {
            TeamSkillCard teamSkillCard = UI_Utill.GetComponentToParent<TeamSkillCard>(this.gameObject);
            // The open button applies only to a card that has team skill info but no owned team
            // skill yet. The un-gray call runs only when the dot is shown, so the sprite's gray
            // state is otherwise left as it was.
            if (teamSkillCard.m_teamSkill == null && teamSkillCard.m_teamSkillInfo != null)
            {
                if (teamSkillCard.m_teamSkillInfo.isCanOpen())
                {
                    this.gameObject.SetActive(true);
                    UISprite tp = this.GetComponent<UISprite>();
                    tp.GrayScale(false);
                }
            }
        }
        else if (m_EventType == "btnTeamSkillUpgrade")
        {
            TeamSkillCard teamSkillCard = UI_Utill.GetComponentToParent<TeamSkillCard>(this.gameObject);

            // The upgrade button applies only to a card that already owns a team skill, the
            // opposite of the open-button case.
            if (teamSkillCard.m_teamSkill != null)
            {
                if (teamSkillCard.m_teamSkill.IsUpgradible())
                {
                    this.gameObject.SetActive(true);
                    UISprite tp = this.GetComponent<UISprite>();
                    tp.GrayScale(false);
                }
            }
        }
        else if (m_EventType == "TeamSkillUpgrade")
        {
            // Same upgrade check, but against the team skill held by the parent PopTeamSkillInfo
            // popup instead of a card.
            PopTeamSkillInfo teamSkillPop = UI_Utill.GetComponentToParent<PopTeamSkillInfo>(this.gameObject);
            if (teamSkillPop.m_teamSkill != null)
            {
                if (teamSkillPop.m_teamSkill.IsUpgradible())
                {
                    this.gameObject.SetActive(true);
                    UISprite tp = this.GetComponent<UISprite>();
                    tp.GrayScale(false);
                }
            }
        }
        else if (m_EventType == "EquipItemIcon")
        {
        }
        else if (m_EventType == "btnReinforceItem")
        {
            // The equip popup checks its current item, while "btnReinforce" below checks the
            // reinforce popup's item from before reinforcement.
            PopEquipItemInfo equipPop = UI_Utill.GetComponentToParent<PopEquipItemInfo>(this.gameObject);
            if (equipPop.m_item != null)
            {
                if (equipPop.m_item.isCanReinforce())
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "btnReinforce")
        {
            PopItemReinforce reinforcePop = UI_Utill.GetComponentToParent<PopItemReinforce>(this.gameObject);
            if (reinforcePop.m_beforeItem != null)
            {
                if (reinforcePop.m_beforeItem.isCanReinforce())
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "EquipWeaponTab")
        {

        }
        else if (m_EventType == "EquipArmorTab")
        {

        }
        else if (m_EventType == "el_icon")   //길드, 이벤트, 왕국 레드닷
        {
            // The guide list depends on the scene: when LobbyScene.Instance exists the "Town" list
            // is used, otherwise "Field". Any entry at all turns the dot on.
            List<GuideInfo> list = null;
            if (LobbyScene.Instance != null)
            {
                list = GuideData.GetList("Town", "ignoreTimer");
            }
            else
            {
                list = GuideData.GetList("Field", "ignoreTimer");
            }

            if (list.Count > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "friends_main")  //친구
        {
            // Lights when either the new-friend set or the new-follower set has any entry;
            // "new_friend_tab" repeats this check.
            if (FriendManager.NewFriendUSN.Count > 0 || FriendManager.NewFollowerUSN.Count > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "post_main")  //메시지 우편함 레드닷
        {
            // Finds the button up the hierarchy and the curve animation beneath it. The animation
            // is enabled only while there is new mail and disabled otherwise, so its motion
            // follows the dot.
            UIButton btn = UI_Utill.GetComponentToParent<UIButton>(this.gameObject);
            NcCurveAnimation cureAnim = UI_Utill.GetComponentRecursively<NcCurveAnimation>(btn.gameObject);

            if (RedDotMgr.isNewMail())
            {
                cureAnim.enabled = true;
                this.gameObject.SetActive(true);
            }
            else
            {
                cureAnim.enabled = false;
            }
        }
        else if (m_EventType == "gacha_once_btn")  //1회 가챠 진행중 버튼 레드닷
        {
            // Checks the free gacha for whichever type the open gacha popup is currently showing;
            // with no popup open the dot stays hidden.
            if (PopGacha.m_Instance != null)
            {
                if (RedDotMgr.isCanFreeGacha(PopGacha.m_Instance.CurType))
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "battle_new_friend")
        {
            // The parent button's gray state and the dot are set independently. For example, if
            // m_List has one entry and hasNewFriend is false, the button is shown in colour and
            // the dot stays hidden.
            UIButton btn = UI_Utill.GetComponentToParent<UIButton>(this.gameObject);
            if (PopNewMeetHero.m_List.Count > 0)
            {
                UI_Utill.SetGrayScale(btn.gameObject, false);
            }
            else
            {
                UI_Utill.SetGrayScale(btn.gameObject, true);
            }


            if (PopNewMeetHero.hasNewFriend)
            {
                this.gameObject.SetActive(true);
                // The dot is un-grayed on its own because it sits under the button, which may have
                // just been grayed above.
                UI_Utill.SetGrayScale(this.gameObject, false);
            }
        }
        else if (m_EventType == "new_friend_tab")
        {
            if (FriendManager.NewFriendUSN.Count > 0 || FriendManager.NewFollowerUSN.Count > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "new_friend")
        {
            if (FriendManager.NewFriendUSN.Count > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "new_follower")
        {
            if (FriendManager.NewFollowerUSN.Count > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "FriendSlot")
        {
            // Lights when the slot's account usn is in either the new-friend set or the
            // new-follower set.
            FriendSimpleInfo friSimpleInfo = UI_Utill.GetComponentToParent<FriendSimpleInfo>(this.gameObject);
            if (friSimpleInfo.GetFriendInfo != null)
            {
                if (FriendManager.NewFriendUSN.Contains(friSimpleInfo.GetFriendInfo.account.usn) ||
                    FriendManager.NewFollowerUSN.Contains(friSimpleInfo.GetFriendInfo.account.usn))
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "myReinforceAllyTab")
        {
            if( GuideData.isCanOpen("exp_potion") )
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "ReinforceAllySlot")
        {
            if (GuideData.isCanOpen("exp_potion"))    //퀘스트 완료하기 전까지 강화 막기.  
            {
                // GrowUpSlot is looked up only after the guide check passes, so nothing is
                // searched while the feature is locked.
                GrowUpSlot growUp = UI_Utill.GetComponentToParent<GrowUpSlot>(this.gameObject);

                if (growUp.IsCanReinfoce())
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
        else if (m_EventType == "MyEquipSlot_Weapon")
        {
            // Each MyEquipSlot_* key maps to one EquipSlot value and checks only that slot for the
            // detail popup's actor.
            if (PopMyDetailInfo.m_Instance != null && 
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Weapon))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "MyEquipSlot_Helmet")
        {
            if (PopMyDetailInfo.m_Instance != null && 
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Armor_Helmet))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "MyEquipSlot_Top")
        {
            if (PopMyDetailInfo.m_Instance != null &&
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Armor_Body))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "MyEquipSlot_Pants")
        {
            if (PopMyDetailInfo.m_Instance != null &&
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Armor_Pants))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "MyEquipSlot_Hands")
        {
            if (PopMyDetailInfo.m_Instance != null &&
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Armor_Hand))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "MyEquipSlot_Foots")
        {
            if (PopMyDetailInfo.m_Instance != null &&
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Armor_Foot))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "MyEquipSlot_Acc")
        {
            if (PopMyDetailInfo.m_Instance != null &&
                RedDotMgr.IsCanEquip(PopMyDetailInfo.m_Instance.Actor, EquipSlot.Accessory))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "exchange_slot")
        {
            // Needs material info on the parent slot before asking whether that specific exchange
            // is possible.
            ExchangeSlot exchangeSlot = UI_Utill.GetComponentToParent<ExchangeSlot>(this.gameObject);
            if (exchangeSlot.m_matInfo != null && RedDotMgr.isCanExchangeItem(exchangeSlot.m_matInfo, true))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "exchange_shop")
        {
            if (RedDotMgr.isCanExchangeItem(true))
            {
                this.gameObject.SetActive(true);
            }
        }
        else if (m_EventType == "shopEvtPackage")
        {
            // Scans both bonus dictionaries and looks up each product's CashProductInfo. Any
            // product in category "Package" turns the dot on. break leaves only the current loop,
            // so the second dictionary is still scanned, with the same outcome.
            Dictionary<string, GameEventManager.ProductNewBonusMeta> newBuyBonusInfos = GameEventManager.GetProductNewBuyBonusInfos();
            foreach (KeyValuePair<string, GameEventManager.ProductNewBonusMeta> pair in newBuyBonusInfos)
            {
                CashProductInfo data = GameData_EX<CashProductData, CashProductInfo>.GetData(pair.Value.ProductId);

                if (data.CategoryId == "Package")
                {
                    this.gameObject.SetActive(true);
                    break;
                }
            }
            Dictionary<string, GameEventManager.ProductBonusMeta> buyBonusInfos = GameEventManager.GetProductBuyBonusInfos();
            foreach (KeyValuePair<string, GameEventManager.ProductBonusMeta> keyValuePair in buyBonusInfos)
            {
                CashProductInfo data = GameData_EX<CashProductData, CashProductInfo>.GetData(keyValuePair.Value.ProductId);

                if (data.CategoryId == "Package")
                {
                    this.gameObject.SetActive(true);
                    break;
                }
            }
        }
        else if (m_EventType == "shopEvtCrystal")
        {
            // Same two-dictionary scan as "shopEvtPackage", matching category "Crystal" instead.
            Dictionary<string, GameEventManager.ProductNewBonusMeta> newBuyBonusInfos = GameEventManager.GetProductNewBuyBonusInfos();
            foreach (KeyValuePair<string, GameEventManager.ProductNewBonusMeta> pair in newBuyBonusInfos)
            {
                CashProductInfo data = GameData_EX<CashProductData, CashProductInfo>.GetData(pair.Value.ProductId);

                if (data.CategoryId == "Crystal")
                {
                    this.gameObject.SetActive(true);
                    break;
                }
            }
            Dictionary<string, GameEventManager.ProductBonusMeta> buyBonusInfos = GameEventManager.GetProductBuyBonusInfos();
            foreach (KeyValuePair<string, GameEventManager.ProductBonusMeta> keyValuePair in buyBonusInfos)
            {
                CashProductInfo data = GameData_EX<CashProductData, CashProductInfo>.GetData(keyValuePair.Value.ProductId);

                if (data.CategoryId == "Crystal")
                {
                    this.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }
}
