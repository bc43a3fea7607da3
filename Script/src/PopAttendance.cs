/*
 * Shows the daily attendance event. Pop requests the player's attendance state, fills a RecvEvData
 * from the reply, and opens a popup whose SetData joins that state with the event's configured
 * cards. Four toggles select a card step. Each selection clears the reward grid and adds one entry
 * per configured reward, marked as today's, already earned or pending according to the matching
 * received daily entry. The static inst ties the popup's lifetime to the Pop coroutine, which
 * finishes only once the popup has been destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using fastJSON;

/// <summary>
/// Filled by fastJSON's FillObject from the attendance reply, so field names have to match the
/// reply's keys.
/// </summary>
public class RecvEvData
{
    public string event_id;
    public string attend_id;
    public List<Card> cards = new List<Card>();

    public class Card
    {
        /// <summary>
        /// A 1-based step number, matched against the toggle index in OnClickToggle.
        /// </summary>
        public int step;
        public List<Daily> dailys = new List<Daily>();


        public class Daily
        {
            /// <summary>
            /// Matched against a configured reward's Daily to find that reward's state.
            /// </summary>
            public int daily;
            public bool is_reward;
            public bool is_today;

        }
    }
}

public class PopAttendance : A2X_PopupBase
{
    public UILabel m_lblCurState;
    public UILabel m_lblTitle;
    public UILabel m_lblMsg;
    public UIGrid m_gridReward;
    public GameObject m_rewardTemplate;
    public UITexture m_txtrIllust;
    public UITexture m_txtrNPC;
    public UILabel m_lblNpcMsg;

    public UIToggle m_togFirst;
    public UIToggle m_togSecond;
    public UIToggle m_togThird;
    public UIToggle m_togFourth;


    private GameEventManager.DailyAttendMeta m_Info;
    private RecvEvData m_recvData;
    private EventAttendInfo m_sInfo;


    /// <summary>
    /// Assigned when the popup is created and again in Start, and cleared in OnDestroy. Pop polls
    /// it to learn when the popup has closed.
    /// </summary>
    private static PopAttendance inst = null;
    /// <summary>
    /// A caller that yields on this coroutine resumes only after the popup closes. onLoad receives
    /// the new popup, or null when there is no attendance event or the request returns a nonzero
    /// code. It is nulled after use so it runs at most once.
    /// </summary>
    public static IEnumerator Pop(System.Action<PopAttendance> onLoad = null)
    {
        var dInfo = GameEventManager.GetDailyAttendInfo();
        if (dInfo == null)
        {
            A2X.LogError("출석 이벤트 없음.");
            if (onLoad != null)
            {
                onLoad(null);
                onLoad = null;
            }
            yield break;
        }
        var isRecv = false;
        ClientNet.webServer.REQ_EventAttend(dInfo.parent.id, (rcode, data) =>
        {
            if (rcode != 0)
            {
                if (onLoad != null)
                {
                    onLoad(null);
                    onLoad = null;
                }
                isRecv = true;

                return;
            }
            var recvData = new RecvEvData();
            data.FillObject(recvData);
            inst = A2X_UI_Base.AddUI<PopAttendance>("Prefabs/In_Asset/NGUI/Lobby/PopAttendance");
            inst.SetData(dInfo, recvData);

            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, inst.gameObject);

            if (onLoad != null)
            {
                onLoad(inst);
                onLoad = null;
            }

            isRecv = true;
        });
        // The first loop waits for the request callback, which sets isRecv on both success and
        // failure. The second loop then waits for OnDestroy to clear inst.
        while (isRecv == false)
            yield return null;

        while (inst != null)
            yield return null;
    }

    void Start()
    {
        inst = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        inst = null;
    }

    /// <summary>
    /// Hides the template so that only its copies appear in the grid. If no config matches
    /// AttendId, the popup destroys itself before any toggle is set.
    /// </summary>
    public void SetData(GameEventManager.DailyAttendMeta meta, RecvEvData recvData)
    {
        m_rewardTemplate.SetActive(false);
        m_Info = meta;
        m_recvData = recvData;

        m_sInfo = EventAttendData.GetData(m_Info.AttendId);
        if (m_sInfo == null)
        {
            A2X.LogError("출석 이벤트 데이터 없음: " + m_Info.AttendId);
            Destroy(gameObject);
            return;
        }

        m_lblTitle.text = m_sInfo.Title;

        UI_Utill.SetJobTexture(m_txtrIllust, PlayerHeros.Player, "illust");

        var npcId = m_sInfo.NPCId;
        // Only the texture lookup uses the substituted id; the debug message below still reports
        // the configured NPCId.
        if (npcId == "npc_el")
            npcId = "npc_el_basic";

        OnClickNPC();

        //npc아이콘 적용
        Texture tNPC = ResourceDB.GetResource<Texture>(npcId + "_tx", "textures");
        if (tNPC != null)
        {
            m_txtrNPC.mainTexture = tNPC;
        }
        else
        {
            PopTitleMsgBox.DebugPop("error", "Textures/NPC/" + m_sInfo.NPCId);
        }

        // The tab chosen follows the number of received cards: 1, 2 or 3 selects that tab, and any
        // other count, including 0, selects the fourth.
        if (m_recvData.cards.Count == 1)
        {
            m_togFirst.value = true;
        }
        else if (m_recvData.cards.Count == 2)
        {
            m_togSecond.value = true;
        }
        else if (m_recvData.cards.Count == 3)
        {
            m_togThird.value = true;
        }
        else
        {
            m_togFourth.value = true;
        }
    }

    private void SetOneReward(GameObject inst)
    {
        UILabel lblTitle = inst.transform.Find("Label").GetComponent<UILabel>();
        UISprite sprIcon = inst.transform.Find("sprIcon").GetComponent<UISprite>();
        GameObject sprSelected = inst.transform.Find("sprSelected").gameObject;
        GameObject sprGet = inst.transform.Find("sprGet").gameObject;
    }

    public void OnClickNPC()
    {
    }

    /// <summary>
    /// Builds one grid entry from a copy of the hidden template. The icon comes from an atlas
    /// sprite, item data, or a material or ally lookup chosen by reward.Type and SubType; an
    /// unmatched type leaves the icon untouched. The state then sets the overlays: today shows
    /// selection and stamp, earned shows stamp and dimming, and otherwise all three are hidden.
    /// isToday wins over isReward.
    /// </summary>
    public void addReward(EventAttendInfo.Card.Reward reward, bool isReward, bool isToday)
    {
        GameObject newObj = NGUITools.AddChild(m_gridReward.gameObject, m_rewardTemplate);
        newObj.SetActive(true);

        UISprite sprIcon = newObj.transform.Find("sprIcon").GetComponent<UISprite>();
        UILabel lblTitle = newObj.transform.Find("Label").GetComponent<UILabel>();
        UISprite sprSelected = newObj.transform.Find("sprSelected").GetComponent<UISprite>();
        UISprite sprGet = newObj.transform.Find("sprGet").GetComponent<UISprite>();
        UISprite dimmed = newObj.transform.Find("dimmed").GetComponent<UISprite>();

        sprIcon.enabled = true;

        // Removes any child objects the copied template carries under the icon before a new icon
        // is set.
        UI_Utill.DestroyAllChild(sprIcon.gameObject);

        if (reward.Type == "Crystal")
        {
            UI_Utill.setTexture(sprIcon, "Common_Atlas", "icon_crystal", true);
            lblTitle.text = reward.DisplayName;
        }
        else if (reward.Type == "Gold")
        {
            UI_Utill.setTexture(sprIcon, "Common_Atlas", "icon_gold", true);
            lblTitle.text = reward.DisplayName;
        }
        else if (reward.Type == "Item")
        {
            EquipItemBase data = null;

            if (reward.SubType == "Accessory")
            {
                data = AccessoryData.GetData(reward.Id);
                UI_Utill.setItemTexture(sprIcon, data);
                lblTitle.text = reward.DisplayName;
            }
            else if (reward.SubType == "Weapon")
            {
                data = WeaponData.GetData(reward.Id);
                UI_Utill.setItemTexture(sprIcon, data);
                lblTitle.text = reward.DisplayName;
            }
            else if (reward.SubType == "Armor")
            {
                data = ArmorData.GetData(reward.Id);
                UI_Utill.setItemTexture(sprIcon, data);
                lblTitle.text = reward.DisplayName;
            }
            else if (reward.SubType == "Material")
            {
                MaterialInfo matInfo = MaterialData.GetData(reward.Id);
                // Soulstones use a full MaterialIcon parented under the sprite at 0.7 scale, with
                // the sprite itself hidden. Other materials just use their atlas icon.
                if (matInfo.SubType == "LeaderSoulstone" || matInfo.SubType == "AllySoulstone")
                {
                    sprIcon.enabled = false;
                    MaterialIcon icon = MaterialIcon.Create(matInfo, sprIcon.transform);
                    icon.SetData(matInfo);
                    icon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    lblTitle.text = reward.DisplayName;
                }
                else
                {
                    UI_Utill.setTexture(sprIcon, "iconMaterial", matInfo.Icon, true);
                    lblTitle.text = reward.DisplayName;
                }
            }
            else if (reward.SubType == "Ally")
            {
                AllyCharacterInfo allyInfo = AllyCharacterData.GetData(reward.Id);
                UI_Utill.setTexture(sprIcon, "iconJob", "icon_" + allyInfo.Icon, true);
                // The frame is a second UISprite on the icon's own object, sized to match the
                // icon.
                UISprite frame = sprIcon.gameObject.AddComponent<UISprite>();
                frame.width = sprIcon.width;
                frame.height = sprIcon.height;
                UI_Utill.setTexture(frame, "Common_Atlas", "icon_frame_normal", true);
                lblTitle.text = reward.DisplayName;
            }
        }

        if (isToday == true)
        {
            sprSelected.gameObject.SetActive(true);
            sprGet.gameObject.SetActive(true);

            // The stamp shrinks from scale 3 to 1 over 0.6 seconds with ease-in. The sound and
            // dimming wait until the tween finishes.
            UI_Tweener.TweenScale(sprGet.gameObject, 0.6f, new Vector3(3, 3, 3), Vector3.one, () =>
            {
                AudioLive.PlayClip("stamp", true);
                dimmed.gameObject.SetActive(true);
            }, UITweener.Method.EaseIn);



            if (reward.Type == "Gold")
            {
                // Tracking runs whenever today's entry is built, and OnClickToggle limits that to
                // once by clearing is_today.
                AnalyticsTJ.TrackEvent("GoldEarn", "Attendance", null, reward.Amount);
            }
        }
        else if (isReward == true)
        {
            sprSelected.gameObject.SetActive(false);
            sprGet.gameObject.SetActive(true);
            dimmed.gameObject.SetActive(true);
        }
        else
        {
            sprSelected.gameObject.SetActive(false);
            sprGet.gameObject.SetActive(false);
            dimmed.gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// nStep is 1-based, so step 2 reads m_sInfo.Cards[1] and looks for the received card with step
    /// 2. When the config has fewer cards than nStep, the method returns after clearing the grid,
    /// leaving the grid empty and the labels unchanged.
    /// </summary>
    private void OnClickToggle(int nStep)
    {
        UI_Utill.DestroyAllChild(m_gridReward.gameObject);
        if (m_sInfo.Cards.Count < nStep)
        {
            return;
        }
        // Cleared so the label stays blank unless this card holds today's reward.
        m_lblCurState.text = string.Empty;

        m_lblMsg.text = m_sInfo.Desc;

        //현재 받은 보상
        RecvEvData.Card reCard = m_recvData.cards.Find(a => a.step == nStep);

        //컨피그에서 읽은 보상
        EventAttendInfo.Card eaCards = m_sInfo.Cards[nStep - 1];

        //보상 갯수만큼 반복
        for (int j = 0; j < eaCards.Rewards.Count; j++)
        {
            //받은 보상이 있으면 체크
            if (reCard != null)
            {
                // The lambda captures j, but Find runs immediately, so it uses the current index.
                var recvReward = reCard.dailys.Find((RecvEvData.Card.Daily a) => (a.daily == eaCards.Rewards[j].Daily));
                //받은 보상일자가 있다 일수만큼 보상 뿌려준다
                if (recvReward != null)
                {
                    addReward(eaCards.Rewards[j], recvReward.is_reward, recvReward.is_today);
                    if (recvReward.is_today)
                    {
                        // The label receives the 1-based position of today's reward within this
                        // card; for example, the third reward gives "3".
                        m_lblCurState.text = LM.Tr("KEY_AttendanceRewardPostDesc", (j + 1).ToString());
                        // Clearing the flag in the shared received data means a later visit to
                        // this tab shows the entry by is_reward alone, without replaying the stamp
                        // or tracking again.
                        recvReward.is_today = false;
                    }
                }
                else//구간을 넘어간 뒤는 false를 준다
                {
                    addReward(eaCards.Rewards[j], false, false);
                }
            }
            else//구간을 넘어간 뒤는 false를 준다
            {
                addReward(eaCards.Rewards[j], false, false);
            }

        }

        // Reposition is put off by one frame so the grid lays out after this frame's removals and
        // additions.
        DelayedCall.onFrameCountCall(1, () =>
        {
            m_gridReward.Reposition();
        });

    }

    /// <summary>
    /// UIToggle.current is the toggle whose change fired. Checking its value ignores the call when
    /// a toggle is switched off, so only the newly selected tab rebuilds.
    /// </summary>
    public void OnClickToggle1()
    {
        if (UIToggle.current.value == true)
        {
            OnClickToggle(1);
        }
    }
    public void OnClickToggle2()
    {
        if (UIToggle.current.value == true)
        {
            OnClickToggle(2);
        }
    }
    public void OnClickToggle3()
    {
        if (UIToggle.current.value == true)
        {
            OnClickToggle(3);
        }
    }
    public void OnClickToggle4()
    {
        if (UIToggle.current.value == true)
        {
            OnClickToggle(4);
        }
    }
}
