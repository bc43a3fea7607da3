/*
 * Full-screen popup for upgrading one equipment item. Pop asks the server whether the item can be
 * upgraded, then loads the prefab and passes the server's preview data to SetData. SetData fills
 * the before and after stats, the material list and the gold price, and sets two flags that record
 * whether materials or gold fall short. OnClickUpgrade checks those flags, sends the upgrade
 * request and writes the response into the same item object. It then plays the forge scene and
 * shows a result popup, and on return it asks the server again and calls SetData. Awake hides
 * other UI, and OnDestroy restores it.
 */
using System.Collections.Generic;
using UnityEngine;

using fastJSON;
using Dalsanex.Net.Constants;


public class PopItemReinforce : A2X_Full_Popup
{
    public UITexture	m_txtrIllust;
    public UILabel		m_lblTitle;
    public EquipIcon	m_icon;
    public UILabel		m_LabelNpcDesc;
    public UIGrid		m_GridMaterialList;
    public UILabel		m_lblPrice;
    public UIButton		m_btnUpgrade;
    public UILabel		m_lblRemainReinforceCount;
    
    public UILabel      m_lblMainStat;
    public UIGrid		m_statTitles;
    public UIGrid		m_stats;

    public UILabel      m_lblAfterEffect;
    [HideInInspector]
    public EquipInvenItem m_beforeItem;
    /// <summary>
    /// Preview of the item at its next level, built in SetData from the server's check response;
    /// its stats are shown after the arrow.
    /// </summary>
    EquipInvenItem      m_afterItem;

    /// <summary>
    /// Both start true and are set false only in SetData, when gold or a material is short;
    /// OnClickUpgrade reads them.
    /// </summary>
    bool m_isCanReinforceByGold = true;
    bool m_isCanReinforceByMat = true;

    public static void Pop(EquipInvenItem itm, GameObject goUnder = null, System.Action<PopItemReinforce> onLoad = null)
    {
        ClientNet.webServer.REQ_ItemCheckUpgrade(itm.UID, (int rcode, JsonData data)=>
            {
                // Any nonzero result code stops here, so no popup is created.
                if (rcode != 0)
                    return;
                A2X_Full_Popup.AddFullUI<PopItemReinforce>("Prefabs/In_Asset/NGUI/PartyManager/PopItemReinforce", (pop) =>
                {
                    ForgeScene.ExistCheckAndAction(()=>
                        {
                            ForgeScene.Show(true);
                            pop.SetData(itm, data);
                            // Raises the popup's panel depth above the caller's object when one is
                            // given.
                            if (goUnder != null)
                                UI_Utill.SetPanelDepthUp(goUnder, pop.gameObject);
                            // The tag string matches the event that OnDestroy dispatches.
                            UserGoodsInfo.AdjustGoodsDepthOver(pop.gameObject, "PopItemReinforce destroy");
                            if (onLoad != null)
                            {
                                onLoad(pop);
                                // Cleared after the first call, so the callback runs at most once
                                // even if this action fires again.
                                onLoad = null;
                            }
                        });
                }, true);
            });
    }
    
    List<A2X_UI_Base> m_hideList;
    private void Awake()
    {
        // Every A2X UI except the lobby panel and this popup is hidden, and the returned list is
        // kept so OnDestroy can show the same objects again.
        A2X_UI_Base[] excludeList = new A2X_UI_Base[2]
        {
            LobbyUIPanel.instance as A2X_UI_Base,
            this as A2X_UI_Base
        };
        
        m_hideList = UI_Utill.HideAll_A2X_UI(excludeList);

        if (PopMyDetailInfo.m_Instance)
        {
            PopMyDetailInfo.m_Instance.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        AudioLive.PlayBgMusic("envir_common");
        m_txtrIllust.mainTexture = ResourceDB.GetResource<Texture>("npc_natalie_tx", "textures");
    }

    protected override void OnDestroy()
    {
        // Shows again the UI that Awake hid, restores the main music, tears down the forge room
        // and reshows the detail info popup with a refreshed list.
        UI_Utill.Recover_A2X_UI(m_hideList);

        AudioLive.PlayBgMusic("bgm_Main");
        base.OnDestroy();
        ForgeScene.DestroyRoom();
        if (PopMyDetailInfo.m_Instance)
        {
            PopMyDetailInfo.m_Instance.gameObject.SetActive(true);
            PopMyDetailInfo.m_Instance.m_EquipInfo.m_ListView.Refresh();
        }

        EventManager.dispatchEvent("PopItemReinforce destroy");
    }

    public override void OnClosePopup()
    {
        FadeClose();
    }
    public void OnClickHome()
    {
        MyInfo.ToLobby(true, A2X_Full_Popup.SetReturnLobbyMode);
    }

    public void OnClickNPC()
    {
        string strLog = NPC_Data.GetRandomStr("npc_natalie");
        // An empty or null line hides the speech label instead of showing a blank bubble.
        if(strLog.IsNullOrEmpty())
            m_LabelNpcDesc.gameObject.SetActive(false);
        else
        {
            m_LabelNpcDesc.gameObject.SetActive(true);
            m_LabelNpcDesc.text = strLog;
        }
    }


    public void	OnClickUpgrade()
    {
        // With no item on the icon, only the forge animation and result popup run, with no server
        // request.
        if(m_icon.Item == null)
        {
            UI_Tweener.TweenAlpha(gameObject, 0.8f, 1, 0);    
            ForgeScene.Instance.StartScene();
            ForgeScene.Instance.OnSetResult(() =>
                {
			        EquipReinforceResult resultPop = EquipReinforceResult.Pop(m_icon.Item, () =>
                    {
                        ForgeScene.Instance.RewindScene();
                        UI_Tweener.TweenAlpha(gameObject, 0.8f, 0, 1);
                    });
                    UI_Tweener.TweenAlpha(resultPop.gameObject, 0.8f, 0, 1);
                    UI_Utill.SetPanelDepthUp(gameObject, resultPop.gameObject);
                });
        }
        else
        {
            // No upgrades remain, so a message box is shown and nothing is sent.
            if (m_icon.Item.ReinforceMaxCount - m_icon.Item.ReinforceCount == 0)
            {
                PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_ReinforceShortageCount"));
                return;
            }

            // Both shortages are checked first, so the combined message wins; materials are
            // checked before gold.
            if(!m_isCanReinforceByGold && !m_isCanReinforceByMat)
            {
                PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_ReinforceShortageGoldMat"));
                return;
            }
            else if (!m_isCanReinforceByMat)
            {
                PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_ReinforceShortageMat"));
                return;
            }
            else if(!m_isCanReinforceByGold)
            {
                PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_ReinforceShortageGold"));
                return;
            }
            
            CAlly owner = m_icon.Item.GetEquipedActor();
            string charid = string.Empty;
            // charid stays empty when the item is unequipped or worn by the player, and only
            // another ally's CHARID is sent.
            if (owner != PlayerHeros.Player && owner != null)
                charid = owner.Status.CHARID;
            ClientNet.webServer.REQ_ItemUpgrade(m_icon.Item.UID, charid, (int rcode, JsonData data) =>
                {
                    if (rcode != 0)
                        return;
                    int reinforceCost = calcReinforcePrice(m_icon.Item);
                    AnalyticsTJ.TrackEvent("GoldUse", "Reinforce", null, reinforceCost);


                    UI_Utill.MakeDeleteItemList(data);
                    JsonData accountdata = data.GetObject("account");
                    if (accountdata != null)
                        PlayerHeros.Account.SetData(accountdata);

                    // Level and quality are captured before the response overwrites the item in
                    // place; for example, 3 before and 5 after gives lvGap 2.
                    int beforeLv = m_icon.Item.ItemLv;
                    ItemQualitys beforeQuality = m_icon.Item.Quality;

                    // The item keeps its identity: the response is written into the existing
                    // object of the matching subclass rather than into a new one.
                    if (m_icon.Item is WeaponItem)
                        PlayerHeros.JsonToEquipItem<WeaponItem>(data.GetObject("item"), (WeaponItem)m_icon.Item);
                    else if(m_icon.Item is ArmorItem)
                        PlayerHeros.JsonToEquipItem<ArmorItem>(data.GetObject("item"), (ArmorItem)m_icon.Item);
                    else if (m_icon.Item is AccessoryItem)
                        PlayerHeros.JsonToEquipItem<AccessoryItem>(data.GetObject("item"), (AccessoryItem)m_icon.Item);

                    int afterLv = m_icon.Item.ItemLv;
                    int lvGap = (afterLv - beforeLv);

                    if (PopMyDetailInfo.m_Instance)
                        PopMyDetailInfo.m_Instance.m_EquipInfo.Refresh(false);

                    UI_Tweener.TweenAlpha(gameObject, 0.8f, 1, 0);
                    
                    WaitPrgs.show(false, false);

                    // These branches only write logs; the gap is also passed on to the result
                    // popup.
                    if (lvGap == 1)
                        A2X.Log("성공");
                    else if (lvGap == 2)
                        A2X.Log("대성공");
                    if(lvGap == 3)
                        A2X.Log("초대성공");

                    ForgeScene.Instance.StartScene();
                    ForgeScene.Instance.OnSetResult(() =>
                        {
                            WaitPrgs.hide();
                            PopItemReinforceResult resultPop = PopItemReinforceResult.Pop(m_icon.Item, beforeQuality, lvGap, () =>
                                {
                                    // At the maximum level the popup closes; otherwise the scene
                                    // rewinds and the server is asked again so SetData shows the
                                    // next step.
                                    if(m_icon.Item.ItemLv == ItemUpgradeData.MaxLv())
                                      OnClosePopup();
                                    else
                                    {
                                        ForgeScene.Instance.RewindScene();
                                        UI_Tweener.TweenAlpha(gameObject, 0.8f, 0, 1);
                                        ClientNet.webServer.REQ_ItemCheckUpgrade(m_icon.Item.UID, (int rcode1, JsonData data1) =>
                                        {
                                            if (rcode1 != 0)
                                                return;
                                            SetData(m_icon.Item, data1);
                                        });
                                    }
                                }, gameObject);
                            UI_Tweener.TweenAlpha(resultPop.gameObject, 0.8f, 0, 1);
                            UI_Utill.SetPanelDepthUp(gameObject, resultPop.gameObject);
                            // Achievement data is fetched again, then the lobby red dots are
                            // updated.
                            AchievementManager.ReqData(true, ()=>
                            {
                                RedDotMgr.UpdateRedDot(LobbyUIPanel.instance);
                            });
                        });
                    
                });
        }
    }

    /// <summary>
    /// Rebuilds the whole view from the item and the server's after-upgrade data, and also runs
    /// again after each upgrade.
    /// </summary>
    public void SetData(EquipInvenItem itm, JsonData afterData)
    {
        m_beforeItem = itm;
        OnClickNPC();
        m_icon.SetData(itm);
        m_lblTitle.text = string.Empty;
        // Level 0 gets no prefix, and level 3 gives a title such as "+3 " followed by the name.
        if (itm.ItemLv > 0)
            m_lblTitle.text = "+" + itm.ItemLv + " ";

        // The after-data is parsed into a new item of the same subclass; for any other type
        // m_afterItem keeps its previous value.
        if (itm is WeaponItem)
            m_afterItem = PlayerHeros.JsonToEquipItem<WeaponItem>(afterData);
        else if(itm is ArmorItem)
            m_afterItem = PlayerHeros.JsonToEquipItem<ArmorItem>(afterData);
        else if (itm is AccessoryItem)
            m_afterItem = PlayerHeros.JsonToEquipItem<AccessoryItem>(afterData);

        m_lblTitle.text += itm.GetStaticInfo().Name;

        m_lblRemainReinforceCount.text = LM.Tr("KEY_RemainReinforceCount") + ": " + (itm.ReinforceMaxCount - itm.ReinforceCount);
        // Zero remaining upgrades turns the count red.
        if(itm.ReinforceMaxCount - itm.ReinforceCount == 0)
            m_lblRemainReinforceCount.color = Color.red;
        else
            m_lblRemainReinforceCount.color = Color.white;

        m_lblMainStat.text = LM.Tr("KEY_" + itm.MainStat.ToString());
        m_lblMainStat.text += "  "+itm.Stats[itm.MainStat].ToString();
        // The after value is wrapped in an NGUI color tag, with [-] closing the color.
        m_lblMainStat.text += " > [45e312]" + m_afterItem.Stats[m_afterItem.MainStat].ToString() + "[-]";

        // Every row is hidden first, then one row is shown per non-main stat, so the grids need at
        // least as many children as there are such stats.
        List<Transform> titles = m_statTitles.GetChildList();
        for (int i = 0; i < titles.Count; i++ )
            titles[i].gameObject.SetActive(false);

        List<Transform> statValues = m_stats.GetChildList();
        for (int i = 0; i < statValues.Count; i++)
            statValues[i].gameObject.SetActive(false);

        int index = 0;
        
        foreach (var stat in itm.Stats.Stats)
        {
            if (itm.MainStat == stat.Key)
                continue;

            titles[index].gameObject.SetActive(true);
            statValues[index].gameObject.SetActive(true);
            
            UILabel label1 = titles[index].GetComponent<UILabel>();
            UILabel label2 = statValues[index].GetComponent<UILabel>();

            label1.text = LM.Tr("KEY_" + stat.Key.ToString());
            float beforeVal = stat.Value.Value;
            float afterVal = m_afterItem.Stats.GetStat(stat.Key);

            string valStr1 = string.Empty;
            string valStr2 = string.Empty;

            valStr1 = InstantEquipItemInfo.MakeStatString(beforeVal.ToString(), stat.Key);
            valStr2 = InstantEquipItemInfo.MakeStatString(afterVal.ToString(), stat.Key);
            // The arrow and the new value appear only when the stat rises; otherwise only the
            // current value is shown.
            if (afterVal > beforeVal)
                label2.text = valStr1 + " > [45e312]" + valStr2 + "[-]";
            else
                label2.text = valStr1;
            index++;

        }

        // Three-state flag: -1 leaves the effect text empty, 1 shows the bonus text and 0 the
        // current-option text; for example, level 5 with Rare quality gives 1, and level 5 with
        // Magic gives 0.
        int isBonusApply = -1;
        EquipItemBase _itm = (EquipItemBase)itm.GetStaticInfo();
        
        if (itm.ItemLv == 2)
        {
            if (itm.Quality == ItemQualitys.Magic)
                isBonusApply = 1;
            else
                isBonusApply = 0;
        }
        else if (itm.ItemLv == 5)
        {
            if (itm.Quality == ItemQualitys.Rare)
                isBonusApply = 1;
            else
                isBonusApply = 0;
        }
        else if (itm.ItemLv == 8)
        {
            if (itm.Quality == ItemQualitys.Legend)
                isBonusApply = 1;
            else
                isBonusApply = 0;
        }

        if (isBonusApply == 1)
            m_lblAfterEffect.text = LM.Tr("KEY_DescBonusOption");
        else if (isBonusApply == 0)
            m_lblAfterEffect.text = LM.Tr("KEY_CurOptionReinforce");
        else
            m_lblAfterEffect.text = string.Empty;

        // Old material icons are removed because SetData can run more than once on the same popup.
        UI_Utill.DestroyAllChild(m_GridMaterialList.gameObject);

        // Requirements are looked up for the next level (ItemLv + 1) at the item's grade.
        ItemUpgradeGradeInfo info = ItemUpgradeData.GetData(itm.ItemLv + 1, itm.Grade);

        for(int i = 0; i< info.Materials.Count; i++)
        {
            var materialInfo = info.Materials[i];

            // The id is lowercased for the material table, while the inventory lookup below uses
            // the id as given.
            MaterialInfo meta = GameData_EX<MaterialData, MaterialInfo>.GetData(materialInfo.Id.ToLower());

            MaterialIcon icon = MaterialIcon.Create(meta, m_GridMaterialList.transform);
            icon.m_useDefaultClickHandler = false;
            icon.GetComponent<UIButton>().enabled = true;
            icon.SetData(meta, materialInfo.Count);
            
            InvenItem itmInInven = PlayerInventory.GetItemByID(materialInfo.Id);

            // A missing material shows "0/need" in red and blocks the upgrade, and a short stack
            // shows "have/need" in red, for example "2/5".
            if (itmInInven == null)
            {
                m_isCanReinforceByMat = false;
                icon.m_lblCount.color = Color.red;
                icon.m_lblCount.text = "0/" + materialInfo.Count;
            }
            else
            {
                if (itmInInven.Count < materialInfo.Count)
                {
                    m_isCanReinforceByMat = false;
                    icon.m_lblCount.color = Color.red;
                    icon.m_lblCount.text = itmInInven.Count.ToString() + "/" + materialInfo.Count;
                }
                else
                {
                    icon.m_lblCount.text = itmInInven.Count.ToString() + "/" + materialInfo.Count;
                    icon.m_lblCount.color = Color.white;
                }
            }

            UIEventListener.Get(icon.gameObject).onClick += OnClickMaterial;
        }

        // The grid is repositioned one frame later rather than immediately after the icons are
        // created.
        DelayedCall.onFrameCountCall(1, () =>
            {
                m_GridMaterialList.Reposition();
            });

        int goldPrice = calcReinforcePrice(itm);
        m_lblPrice.text = goldPrice.ToString();

        // Short on gold marks the price red and sets the gold flag false.
        if (PlayerHeros.Gold < goldPrice)
        {
            m_isCanReinforceByGold = false;
            m_lblPrice.color = Color.red;
        }
        
        RedDotMgr.UpdateAllList();
    }

    /// <summary>
    /// Gold cost is the next level's base gold times the quality ratio times the grade ratio,
    /// truncated to int; for example, 1000 × 1.5 × 1.2 gives 1800. The row lookup uses the item's
    /// Grade, but the grade ratio uses the static info's Grade.
    /// </summary>
    public static int calcReinforcePrice(EquipInvenItem itm)
    {
        ItemUpgradeGradeInfo info = ItemUpgradeData.GetData(itm.ItemLv + 1, itm.Grade);
        EquipItemBase eqpInfo = itm.GetStaticInfo() as EquipItemBase;
        float qualityRatio = ItemUpgradeConstData.GetValue("ItemQualitys", itm.Quality.ToString());
        float gradeRatio = ItemUpgradeConstData.GetValue("Grade", eqpInfo.Grade.ToString());

        int result = (int)(info.parent.Gold * qualityRatio * gradeRatio);
        return result;
    }


    /// <summary>
    /// Opens the acquisition popup for the clicked material and falls back to the material info
    /// popup when that returns null.
    /// </summary>
    public void OnClickMaterial(GameObject kBtn)
    {
        MaterialIcon icon = kBtn.GetComponent<MaterialIcon>();
        PopGetSkillMaterialItem popMaterial = PopGetSkillMaterialItem.Pop(icon.m_info, base.gameObject);
        if (popMaterial == null)
            InstantMaterialItemInfo.Pop(icon.m_info, icon, this);
    }
}
