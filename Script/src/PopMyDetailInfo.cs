/*
 * Shows a full-screen detail popup for one ally character. A single static instance is either
 * reused behind a black fade or loaded from a prefab, and both paths run the same open routine.
 * That routine hides the other info dialogs, hides the previously shown actor and calls SetActor.
 * SetActor picks the actor, falling back to the player, routes any pending OpenType request to a
 * tab, and refreshes the model, illustration, background and elemental effect. Tab toggles choose
 * which sub-panel is active and feed it the current actor. OnDestroy resets the static instance,
 * OpenType and several global lists.
 */
using UnityEngine;
using fastJSON;

public class PopMyDetailInfo : A2X_Full_Popup
{
    /// <summary>
    /// Assigned when the prefab finishes loading and cleared in OnDestroy; Pop checks it to choose
    /// between reusing the popup and loading a new one.
    /// </summary>
    public static PopMyDetailInfo m_Instance;

    public ModelFrame3D m_3dFrame;

    public UITexture m_txtrIllust;
    public UITexture m_txtrBG;

    public DetailInfo_StatusInfo m_StatusInfo;
    public DetailInfo_EquipInfo m_EquipInfo;
    public DetailInfo_SkillInfo m_SkillInfo;
    public DetailInfo_Simple m_SimpleInfo;
    public DetailInfo_HeroList m_HeroList;
    public DetailInfo_CostumeList m_CostumeList;
    public DetailInfo_GrowUp m_GrowUpList;
   
    public GameObject m_fullImgRoot;

    public UITexture m_txtrIllustFull;
    public UITexture m_txtrBGFull;

    public UIToggle m_InfoToggle;
    public UIToggle m_EquipToggle;
    public UIToggle m_GrowUpToggle;
    public UIToggle m_SkillToggle;
    public UIToggle m_CostumeToggle;
    public UIToggle m_toggleHelmet;
    public GameObject m_ElementaEffectObject;

    public GameObject m_EquipPopBlock;
    /// <summary>
    /// One-shot request read by SetActor, compared in lower case with "costume", "level_up",
    /// "skill_up" and "item_upgrade". Each matching branch clears it, so later SetActor calls do
    /// not reopen that tab.
    /// </summary>
    public static string OpenType = string.Empty;
   
    /// <summary>
    /// When the costume tab is opened through OpenType, this costume gets focus after the list
    /// initializes; null skips the focus.
    /// </summary>
    public static CostumeInfo selectedCosInfo;
    /// <summary>
    /// The actor being shown. It is hidden before it is replaced and follows this object's enable
    /// state, so it is visible only while the popup is.
    /// </summary>
    [HideInInspector] private CAlly m_DetailInfoActor;
    public CAlly Actor { get { return m_DetailInfoActor; } }


   
    /// <summary>
    /// A null actor ends up as the player hero through SetActor. goUnder is the object this popup's
    /// panel depth is raised above, with the GUI root used otherwise. onLoad runs after the actor
    /// is set.
    /// </summary>
    public static void Pop(CAlly actor = null, GameObject goUnder = null, System.Action<PopMyDetailInfo> onLoad = null)
    {
        // The current actor is nulled after hiding it, so SetActor treats the call as a first
        // selection and also rebuilds the hero list.
        System.Action on_Open = () =>
        {
            m_Instance.DisableOtherDialog();
            if (m_Instance.m_DetailInfoActor != null)
                m_Instance.m_DetailInfoActor.SetActive(false);
            m_Instance.m_DetailInfoActor = null;
            m_Instance.SetActor(actor);

            if (goUnder != null)
            {
                UI_Utill.SetPanelDepthUp(goUnder, m_Instance.gameObject);
            }
            else
            {
                UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, m_Instance.gameObject);
            }       
            
            if (onLoad != null)
            {
                onLoad(m_Instance);
                // Cleared so the captured callback cannot fire a second time if on_Open runs
                // again.
                onLoad = null;
            }
        };

        if (m_Instance != null)
        {
            // When an instance already exists, it is reactivated inside the fade callback, and the
            // hero list is refreshed after on_Open.
            AutoFade.StartFade(Color.black,
                () =>
                {
                    m_Instance.gameObject.SetActive(true);
                    on_Open();
					m_Instance.m_HeroList.Refresh(true);
				});
        }
        else
        {
            // The loaded popup is stored in m_Instance before on_Open runs, because on_Open works
            // entirely through m_Instance.
            AddFullUI<PopMyDetailInfo>("Prefabs/In_Asset/NGUI/PartyManager/PopMyDetailInfo", (pop) =>
            {
                m_Instance = pop;
                on_Open();
            });
        }
    }

    #region Unity event functions
    void Awake()
    {
        // The player's visual model stays hidden while this popup exists.
        PlayerHeros.Player.ToggleVisualModel(false);

        m_fullImgRoot.SetActive(false);

        // Starts in sync with the stored helmet state, so OnClickHelmet's equality check only
        // passes on a real change.
        m_toggleHelmet.value = PlayerHeros.Player.Feature.IsHelmet;

        // Only the tab panels start hidden here; SetActor or a toggle handler activates one of
        // them later.
        m_StatusInfo.gameObject.SetActive(false);
        m_EquipInfo.gameObject.SetActive(false);
        m_SkillInfo.gameObject.SetActive(false);
        m_GrowUpList.gameObject.SetActive(false);
        m_CostumeList.gameObject.SetActive(false);

        m_EquipPopBlock.gameObject.SetActive(false);
    }

    void Start()
    {
        
        // The string passed here is the same event name that OnDestroy dispatches.
        UserGoodsInfo.AdjustGoodsDepthOver(gameObject, "PopMyDetailInfo destroy");

        UI_Utill.SaveLobbyPlayerPlace();

        UI_Utill.SetDragRoot(gameObject);

        // The "voiceDownload" tutorial is started only when the main tutorial is not running.
        if (!TutorialManager.isMainTutorialInprogress())
        {
            TutorialManager.TutorialStart("voiceDownload", false);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_DetailInfoActor != null)
            m_DetailInfoActor.SetActive(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_DetailInfoActor != null)
            m_DetailInfoActor.SetActive(false);
    }

    protected override void OnDestroy()
    {
        // Writes fixed values back into the static sort flags of the weapon and armor sort popups
        // when this popup goes away.
        PopSortWeapon.FLAG = 5;
        PopSortArmor.FLAG = 257;

        base.OnDestroy();

        UI_Utill.ClearDragRoot();
        RedDotMgr.ClearNewItem();
        OpenType = string.Empty;

        // An open equipment item popup is closed together with this one.
        var pop = UI_Utill.Destroy<PopEquipItemInfo>();

        RedDotMgr.UpdateAllList();

        EventManager.dispatchEvent("PopMyDetailInfo destroy");

        // With the instance cleared, the next Pop call loads the prefab again.
        m_Instance = null;

        // Empties the shared list of newly flagged allies when the popup is destroyed.
        PlayerAllyCharacterList.NewList.Clear();
    }
    #endregion

    /// <summary>
    /// Restores the screen that was behind: team setting (hiding MyInfo if present), otherwise
    /// MyInfo, otherwise the lobby panel with nicknames following the lobby option. toHome
    /// additionally switches to return-lobby mode.
    /// </summary>
    void ClearData(bool toHome)
    {
        if (PopMyInfoTeamSetting.m_Instance)
        {
            PopMyInfoTeamSetting.m_Instance.gameObject.SetActive(true);

            if (MyInfo.m_Instance)
                MyInfo.m_Instance.gameObject.SetActive(false);
        }
        else if (MyInfo.m_Instance)
        {
            MyInfo.m_Instance.gameObject.SetActive(true);
        }
        else
        {
            LobbyUIPanel.SetVisible(true);
            HasParent<CActor,Label_Nickname>.Show(PopGameOptionLobby.showNickName);
        }

        if (toHome)
            A2X_Full_Popup.SetReturnLobbyMode();
    }

    public override void OnClosePopup()
    {
        // ClearData runs inside the FadeClose callback.
        FadeClose(() =>
        {
            ClearData(false); 
        });
    }

    public void OnClickHome()
    {
        MyInfo.ToLobby(true, () =>
        {
            ClearData(true);
        });
    }

    /// <summary>
    /// The full-screen textures are reloaded from the current Actor every time the view opens, and
    /// the goods bar stays hidden while it is open.
    /// </summary>
    public void OnClickFullImg()
    {
        if (m_fullImgRoot.activeSelf)
        {
            m_fullImgRoot.SetActive(false);

            if (UserGoodsInfo.instance != null)
                UserGoodsInfo.instance.gameObject.SetActive(true);
        }
        else
        {
            if (UserGoodsInfo.instance != null)
                UserGoodsInfo.instance.gameObject.SetActive(false);

            UI_Utill.SetElementalTexture(m_txtrBGFull, Actor, "bg");
            UI_Utill.SetJobTexture(m_txtrIllustFull, Actor, "illust");

            m_fullImgRoot.SetActive(true);
        }
    }

    public void OnOpenTeamSetting()
    {
        var pop = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
        PopMyInfoTeamSetting.Pop(pop);
    }

   

   

    /// <summary>
    /// A null actor is ignored. SetActor updates m_DetailInfoActor first, then only the panels that
    /// are active get refreshed. Hidden panels receive the actor when their toggle is selected.
    /// </summary>
    public void RefreshActor(CAlly actor)
    {
        if (actor == null)
            return;

        SetActor(actor);

        if (m_HeroList.gameObject.activeSelf)
        {
            m_HeroList.SetData(PlayerHeros.Player, actor);
        }

        if (m_StatusInfo.gameObject.activeSelf)
        {
            m_StatusInfo.SetHeroData(actor);
        }
        if (m_EquipInfo.gameObject.activeSelf)
        {
            m_EquipInfo.Initialize(actor);
        }
        if (m_SkillInfo.gameObject.activeSelf)
        {
            m_SkillInfo.SetHeroData(actor);
        }
        if (m_CostumeList.gameObject.activeSelf)
        {
            m_CostumeList.Initialize(actor);
            m_CostumeList.m_ListView.Refresh(true);
        }
        if (m_GrowUpList.gameObject.activeSelf)
        {
            m_GrowUpList.Initialize(actor);
        }

        PopEquipItemInfo pop = UI_Utill.GetA2XComponent<PopEquipItemInfo>();
        if (pop != null)
        {
            pop.UpdateData();
        }
    }

    /// <summary>
    /// Toggle handlers fire both when a toggle turns on and when it turns off; work is done only
    /// when it turns on. The info tab is the one that switches to the 2D illustration.
    /// </summary>
    public void OnToggleInfo()
    {
        if (UIToggle.current.value)
        {
            var pop = UI_Utill.Destroy<PopEquipItemInfo>();

            m_StatusInfo.gameObject.SetActive(true);
            m_EquipInfo.gameObject.SetActive(false);
            m_SkillInfo.gameObject.SetActive(false);
            m_CostumeList.gameObject.SetActive(false);
            m_GrowUpList.gameObject.SetActive(false);

            if (m_DetailInfoActor != null)
            {
                m_StatusInfo.SetHeroData(m_DetailInfoActor);
                SetShowIllust(true);
            }
               
        }
    }

    /// <summary>
    /// Unlike the other tab handlers, this one leaves an open equipment item popup in place.
    /// </summary>
    public void OnToggleEquip()
    {
        if (UIToggle.current.value)
        {
            m_StatusInfo.gameObject.SetActive(false);
            m_EquipInfo.gameObject.SetActive(true);
            m_SkillInfo.gameObject.SetActive(false);
            m_CostumeList.gameObject.SetActive(false);
            m_GrowUpList.gameObject.SetActive(false);

            if (m_DetailInfoActor != null)
            {
                m_EquipInfo.Initialize(m_DetailInfoActor);
                SetShowIllust(false);
            }
               
        }
    }

    public void OnToggleReinforce()
    {
        if (UIToggle.current.value)
        {
            var pop = UI_Utill.Destroy<PopEquipItemInfo>();

            m_StatusInfo.gameObject.SetActive(false);
            m_EquipInfo.gameObject.SetActive(false);
            m_SkillInfo.gameObject.SetActive(false);
            m_CostumeList.gameObject.SetActive(false);
            m_GrowUpList.gameObject.SetActive(true);

            if (m_DetailInfoActor != null)
            {
                m_GrowUpList.Initialize(m_DetailInfoActor);
                SetShowIllust(false);
            }
        }
    }

   

   

    public void OnToggleSkill()
    {
        if (UIToggle.current.value)
        {
            var pop = UI_Utill.Destroy<PopEquipItemInfo>();

            m_StatusInfo.gameObject.SetActive(false);
            m_EquipInfo.gameObject.SetActive(false);
            m_SkillInfo.gameObject.SetActive(true);
            m_CostumeList.gameObject.SetActive(false);
            m_GrowUpList.gameObject.SetActive(false);

            if (m_DetailInfoActor != null)
            {
                m_SkillInfo.SetHeroData(m_DetailInfoActor);
                SetShowIllust(false);
            }  
        }
    }

    /// <summary>
    /// Panel switching is deferred to the Initialize callback. With no current actor, the tab's
    /// panels stay as they were.
    /// </summary>
    public void OnToggleCostume()
    {
        if (UIToggle.current.value)
        {
            var pop = UI_Utill.Destroy<PopEquipItemInfo>();

            if (m_DetailInfoActor != null)
            {
                m_CostumeList.Initialize(m_DetailInfoActor, () =>
                {
                    m_StatusInfo.gameObject.SetActive(false);
                    m_EquipInfo.gameObject.SetActive(false);
                    m_SkillInfo.gameObject.SetActive(false);
                    m_CostumeList.gameObject.SetActive(true);
                    m_GrowUpList.gameObject.SetActive(false);

                    SetShowIllust(false);
                });
            }

        }
    }    

   
	/// <summary>
	/// Returns null when no actor is shown; otherwise returns whatever that actor has equipped in
	/// the slot.
	/// </summary>
	public InvenItem GetCurrentActorItem(EquipSlot slot)
    {
        if (m_DetailInfoActor)
            return m_DetailInfoActor.GetEquipedItem(slot);
        else
            return null;
    }

    /// <summary>
    /// Re-applies the current actor; if none is set, SetActor falls back to the player.
    /// </summary>
    public void UpdateData()
    {
        SetActor(m_DetailInfoActor);
        m_HeroList.Refresh(true);
    }
   

    public void SetActor(CAlly actor)
    {
        

        if (actor == null)
            actor = PlayerHeros.Player;

        if (m_DetailInfoActor != null)
        {
            m_DetailInfoActor.SetActive(false);
        }

        m_SimpleInfo.SetActor(actor);

        // The hero list is rebuilt here only when no actor was shown before, meaning the first
        // open or after Pop cleared it. RefreshActor rebuilds it itself when the list is active.
        if (m_DetailInfoActor == null)
        {
            m_HeroList.SetData(PlayerHeros.Player, actor);
        }

        m_DetailInfoActor = actor;        
        
        // Example: OpenType "Level_Up" lowers to "level_up". That activates the grow-up panel and
        // moves both value and startsActive from the info toggle to the grow-up toggle. OpenType
        // is then cleared and the panel initialized.
        if(OpenType.ToLower() == "costume")
        {
            m_CostumeList.gameObject.SetActive(true);
            m_InfoToggle.value = false;
            m_InfoToggle.startsActive = false;
            m_CostumeToggle.value = true;
            m_CostumeToggle.startsActive = true;
            OpenType = string.Empty;
            m_CostumeList.Initialize(actor, null, () =>
            {
                if(selectedCosInfo != null)
                    m_CostumeList.SetFocus(selectedCosInfo, true);
            });
        }
        else if(OpenType.ToLower() == "level_up")
        {
            m_GrowUpList.gameObject.SetActive(true);
            m_InfoToggle.value = false;
            m_InfoToggle.startsActive = false;
            m_GrowUpToggle.value = true;
            m_GrowUpToggle.startsActive = true;
            OpenType = string.Empty;
            m_GrowUpList.Initialize(actor);
        }
        else if(OpenType.ToLower() == "skill_up")
        {
            m_SkillInfo.gameObject.SetActive(true);
            m_InfoToggle.value = false;
            m_InfoToggle.startsActive = false;
            m_SkillToggle.value = true;
            m_SkillToggle.startsActive = true;
            OpenType = string.Empty;
            m_SkillInfo.SetHeroData(actor);
        }
        else if(OpenType.ToLower() == "item_upgrade")
        {
            m_EquipInfo.gameObject.SetActive(true);
            m_InfoToggle.value = false;
            m_InfoToggle.startsActive = false;
            m_EquipToggle.value = true;
            m_EquipToggle.startsActive = true;
            OpenType = string.Empty;
            m_EquipInfo.Initialize(actor);
            // Of the OpenType branches, only the equipment one switches the view to the 3D frame.
            SetShowIllust(false);
        }

        PreviewActor(actor); 

        // The actor's ATTR string chooses which elemental effect children are shown.
        SetElementalEffect(actor.Status.ATTR);

        UI_Utill.SetElementalTexture(m_txtrBG, actor, "bg");
        UI_Utill.SetJobTexture(m_txtrIllust, actor, "illust");

        m_3dFrame.setActor(m_DetailInfoActor, true, false);
       

        // The helmet toggle is offered only for CHero actors. It fades in from alpha 0 to 1 over
        // 0.4 seconds; hiding fades it out, then deactivates it in the callback. The enabled flag
        // keeps an already shown or hidden toggle from tweening again.
        if(actor is CHero)
        {
		    if(!m_toggleHelmet.enabled)
		    {
               m_toggleHelmet.enabled = true;
               m_toggleHelmet.gameObject.SetActive(true);
               UI_Tweener.TweenAlpha(m_toggleHelmet.gameObject, 0.4f, 0f, 1f);
		    }
        }
        else
        {
		    if(m_toggleHelmet.enabled)
		    {
               m_toggleHelmet.enabled = false;
               UI_Tweener.TweenAlpha(m_toggleHelmet.gameObject, 0.4f, 1f, 0f, () =>
               {
                     m_toggleHelmet.gameObject.SetActive(false);
               });	            
		    }
        }

        RedDotMgr.UpdateList(this);

        EventManager.dispatchEvent("MyDetailActorSet");
    }

    void PreviewActor(CActor actor)
    {
        // Rotation is reset to identity before the actor is shown, so it always faces the default
        // direction.
        actor.Rotation = Quaternion.identity;
        actor.SetActive(true);
    }

    public void OnClick2D_3D()
    {
        // Flips between the 2D illustration and the 3D frame based on whether the illustration is
        // active.
        SetShowIllust(!m_txtrIllust.gameObject.activeSelf);
    }

    /// <summary>
    /// Exactly one of the illustration and the 3D frame is left active.
    /// </summary>
    public void SetShowIllust(bool set)
    {
        if(!set)
        {
            m_txtrIllust.gameObject.SetActive(false);
            m_3dFrame.gameObject.SetActive(true);
        }
        else
        {
            m_txtrIllust.gameObject.SetActive(true);
            m_3dFrame.gameObject.SetActive(false);
        }
    }

    public void OnClickSound()
    {
        if (m_DetailInfoActor != null)
            m_DetailInfoActor.PlayVoice("VoiceButton");
    }

    public void OnClickScript()
    {
        PopStory.Pop(this, Actor);
    }

    /// <summary>
    /// Uses the player's helmet state whatever actor is shown, and returns early when it already
    /// matches. A nonzero result code leaves local state unchanged. On success the helmet is
    /// applied and broadcast on the current channel with the user number and new state.
    /// </summary>
    public void OnClickHelmet()
    {
        bool isHelmet = UIToggle.current.value;

        if(PlayerHeros.Player.Feature.IsHelmet == isHelmet)
            return;

        ClientNet.webServer.REQ_Helmet(isHelmet, (rcode, data) =>
        {
            if (rcode != 0)
            {
                return;
            }

            PlayerHeros.Player.UseHelmet(isHelmet);

            var jdata = new JsonData();
            jdata.Add("usn", UserAccount.USN);
            jdata.Add("use", isHelmet);

            var sjdata = new JsonData();
            sjdata.Add("channel_id", WebSocket.channelId);
            sjdata.Add("helmet", jdata);

            ClientNet.webSocket.BroadCast(sjdata);
        });
    }
    #region etc event functions
    /// <summary>
    /// Hides the team-setting and info dialogs. The check reads MyInfo.m_Instance, not its active
    /// state, so lobby UI and nicknames are hidden, and the player place saved, only when no MyInfo
    /// instance exists.
    /// </summary>
    public void DisableOtherDialog()
    {
        UI_Utill.SetActive<PopMyInfoTeamSetting>(false);
        UI_Utill.SetActive<MyInfo>(false);

        if (MyInfo.m_Instance == null)
        {
            LobbyUIPanel.SetVisible(false);
            UI_Utill.SaveLobbyPlayerPlace(); 
            HasParent<CActor, Label_Nickname>.Show(false);
        }
    }    

    /// <summary>
    /// Lower-cases the attribute and matches by substring: an ATTR of "AbC" becomes "abc". Every
    /// child whose name contains "abc" is shown and every other child hidden. Contains is
    /// case-sensitive, so only lower-case parts of child names can match.
    /// </summary>
    private void SetElementalEffect(string elemental)
    {
        if (m_ElementaEffectObject == null)
            return;

        elemental = elemental.ToLower();

        int count = m_ElementaEffectObject.transform.childCount;
        for (int i = 0; i < count; ++i )
        {
            var child = m_ElementaEffectObject.transform.GetChild(i);
            if(child.name.Contains(elemental))
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
