/*
 * Drives one growth-material slot. SetData shows the material's count, gold cost and dimmed state.
 * A tap (On_Click) or a press-and-hold (On_LongClick with the onLongClick coroutine) spends the
 * material locally and previews the EXP gain on the parent PopMyDetailInfo progress bar.
 * StartReinforce then sends one REQ_CharGrow request with the total count. The shared
 * InProgressSlot lock is taken before that request and released in its callback, so a click on
 * another slot meanwhile only stops the running hold and is dropped. startGold snapshots gold
 * before spending so the reply can refund it or measure gold used, and CreateEffect adds
 * short-lived, count-capped effects for each use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrowUpSlot : MonoBehaviour
{
    public MaterialIcon m_icon;
    public UILabel m_title;
    public UILabel m_desc;

    public UISprite m_sprSelected;
    public UISprite m_sprDimmed;
    public UIButton m_btnGrow;
    public UILabel m_lblGold;
    /// <summary>
    /// Gold cost of one use, GrowExp times EXP_GROW_CHARGE_CONST. SetData sets it and both click
    /// paths read it.
    /// </summary>
    int m_paymentGold = 0;

    /// <summary>
    /// Shared by all slots, so only one slot can run a grow request or long-press loop at a time;
    /// it is cleared when the server reply arrives, the request fails or the slot is destroyed.
    /// </summary>
    static GrowUpSlot InProgressSlot = null;

    /// <summary>
    /// When true, On_LongClick returns after selecting the slot and snapshotting gold, so only
    /// single taps spend material.
    /// </summary>
    [HideInInspector] public bool m_isNoLongClickForTutorial = false;

    /// <summary>
    /// Materials spent during the current hold. It multiplies GrowExp for the cumulative preview
    /// and becomes the count sent to the server.
    /// </summary>
    int m_nUseCount = 0;

    /// <summary>
    /// Gold before spending began. StartReinforce's callback compares it with PlayerHeros.Gold to
    /// refund on failure or to measure gold used on success.
    /// </summary>
    int startGold = 0;

    List<ItemBase> _selectedItems = new List<ItemBase>();

    void Awake()
    {
    }

    void OnDestroy()
    {
        if (InProgressSlot == this)
            InProgressSlot = null;
    }

    public void SetData(MaterialInfo info)
    {
        bool isDimmed = false;

        // The owned item is preferred so m_icon.m_item is set for the click handlers. A missing
        // item shows the static info with a red zero instead.
        MaterialItem item_ = (MaterialItem)PlayerInventory.GetItemByID(info.Id);
        if ( item_ != null)
        {
            m_icon.SetData(item_);            

            //재료가 없는 경우 0표시
            if ( item_.Count == 0 )
            {
                m_icon.m_lblCount.text = "0";
                m_icon.m_lblCount.color = Color.red;

                isDimmed = true;
            }
        }
        else
        {            
            m_icon.SetData(info, 0);

            m_icon.m_lblCount.text = "0";
            m_icon.m_lblCount.color = Color.red;

            isDimmed = true;
        }
        // For example, GrowExp 50 with a constant of 10 would cost 500 gold.
        m_paymentGold = info.GrowExp * GameVarData.EXP_GROW_CHARGE_CONST;

        //골드가 모자란 경우
        if (PlayerHeros.Gold < m_paymentGold)
        {
            m_lblGold.color = Color.red;     
            isDimmed = true;
        }
        else
        {
            m_lblGold.color = Color.white;
        }

        // Dimming is only visual. Clicks are still accepted, and the handlers recheck count and
        // gold themselves.
        if ( isDimmed == true)
        {
            m_sprDimmed.gameObject.SetActive(true);
        }
        else
        {
            m_sprDimmed.gameObject.SetActive(false);
        }


        m_lblGold.text = m_paymentGold.ToString();

        m_title.text = info.Name;
        m_desc.text = "EXP + " + info.GrowExp;

        RedDotMgr.UpdateRedDot(gameObject);
    }

    /// <summary>
    /// Reads the labels SetData painted rather than the inventory: a red gold label or a count
    /// label of "0" means no. The click paths rewrite the count label after each use, so this turns
    /// false once the last item is spent. The gold colour changes only when SetData runs again.
    /// </summary>
    public bool IsCanReinfoce()
    {
        //골드가 없거나 재료가 없으면 false
        if (m_lblGold.color == Color.red || m_icon.m_lblCount.text == "0")
            return false;

        return true;
    }

    /// <summary>
    /// Keeps a single highlighted slot through the static DetailInfo_GrowUp.m_selectedInfo, and
    /// selecting unhighlights the previous slot. Deselecting only hides this slot's sprite and
    /// leaves m_selectedInfo as it is.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (selected == true)
        {
            if (DetailInfo_GrowUp.m_selectedInfo == this)
                return;

            if (DetailInfo_GrowUp.m_selectedInfo != null)
                DetailInfo_GrowUp.m_selectedInfo.SetSelected(false);

            m_sprSelected.gameObject.SetActive(true);
            DetailInfo_GrowUp.m_selectedInfo = this;

        }
        else
        {
            m_sprSelected.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false and shows a notice when the actor's EXP plus addExp maps to a level above the
    /// account level PlayerHeros.Level. A null level lookup counts as allowed.
    /// </summary>
    bool CheckAccountLv( int addExp )
    {
        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);
        CActor actor = myDetail.m_GrowUpList.m_Actor;
        int expChar = actor.Status.EXP;
        expChar = expChar + addExp;

         var lvinfo = LevelExpData.GetLvFromExpInfo(expChar);
        if (lvinfo != null && lvinfo.Level > PlayerHeros.Level)
        {
            popSmallNotice.Pop(LM.Tr("KEY_LevelUpLimitByAccountLv"), 2f);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Uses the actor shown by the parent PopMyDetailInfo, as isMaxLv and CheckAccountLv do.
    /// </summary>
    bool isFullEXP(int exp)
    {
        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);
        CActor actor = myDetail.m_GrowUpList.m_Actor;
        return LevelExpData.isFullEXP(actor, exp);
    }

    bool isMaxLv()
    {
        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);
        CActor actor = myDetail.m_GrowUpList.m_Actor;
        return LevelExpData.isMaxLv(actor.Status.LV);
    }

    //재료 클릭.
    public void On_Click()
    {
        // A slot that is holding or waiting on a server reply blocks new clicks. Its On_UnClick
        // only ends a running hold loop, and this click is dropped.
        if (InProgressSlot != null)
        {
            InProgressSlot.On_UnClick();

            A2X.LogError("On_Click 이미 돌고 있는 슬롯 있음");
            return;
        }

        if (m_icon.m_item == null || m_icon.m_item.Count <= 0)
        {
            A2X.Log("no item !");
            popSmallNotice.Pop(LM.Tr("KEY_EmptyPotion"), 2f);
            return;
        }

        // Selection happens before the level, EXP and gold checks, so a refused tap still
        // highlights this slot.
        SetSelected( true );

        if (isMaxLv())
        {
            return;
        }

        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);
        if ( isFullEXP( myDetail.m_GrowUpList.m_Actor.Status.EXP))
        {
            popSmallNotice.Pop(LM.Tr("KEY_LevelUpLimitByAccountLv"), 2f);
            return;
        }

        MaterialItem item = m_icon.m_item;
        MaterialInfo info = m_icon.m_item.GetStaticInfo() as MaterialInfo;

        int growExp = info.GrowExp;
        //남은 경험치 양이 growExp보다 적다면.. 다음 레벨 도달 계산
        if (CheckAccountLv(info.GrowExp) == false)
        {
            CActor actor = myDetail.m_GrowUpList.m_Actor;
            var lvinfo = LevelExpData.GetLvFromExpInfo(actor.Status.EXP);
            growExp = lvinfo.Exp - actor.Status.EXP - 1;
        }

        // Taken before the gold check. A single tap subtracts no gold locally, so the failure
        // refund in StartReinforce adds zero.
        startGold = PlayerHeros.Gold;

        //골드가 모자른 경우, 이벤트가 발생하지 않아 튜토리얼 버튼이 나가지 않는다
        if (PlayerHeros.Gold < m_paymentGold)
        {
             A2X.Log("shortage gold !");
             popSmallNotice.Pop(LM.Tr("KEY_NotEnoughGold"), 2f);
             return;
        }

        EventManager.dispatchEvent("one_reinforce_monster", null);

        CreateEffect();

        AudioLive.PlayFxMusic("UI_EXPbar", false);

        // Only the local count changes here, and StartReinforce's failure path adds it back.
        m_icon.m_item.Count--; 
        m_icon.m_lblCount.text = m_icon.m_item.Count.ToString();

        myDetail.m_SimpleInfo.UpdatePrgs(growExp, true);

        InProgressSlot = this;  //이 슬롯에서 클릭 처리 종료 못하도록 하기  ,, 20140610수정.

        StartReinforce(1);
    }


    bool isLongClicked = false;

    //길게 눌렀을 때 처리. 길게 누른 것 처럼 요청하면 됨.
    public void On_LongClick()
    {
        if (InProgressSlot != null)
        {
            InProgressSlot.On_UnClick();

            A2X.LogError("On_LongClick 이미 돌고 있는 슬롯 있음");
            return;
        }
        SetSelected(true);

        if ( isMaxLv())
        {
            return;
        }

        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);
        if (isFullEXP(myDetail.m_GrowUpList.m_Actor.Status.EXP))
        {
            popSmallNotice.Pop(LM.Tr("KEY_LevelUpLimitByAccountLv"), 2f);
            return;
        }

        startGold = PlayerHeros.Gold;

        // The tutorial flag is checked after selection and the gold snapshot, so those still
        // happen.
        if (m_isNoLongClickForTutorial == true)
            return;

        if (m_icon.m_item == null || m_icon.m_item.Count <= 0)
        {
            A2X.Log("no item !");
            return;
        }
        m_nUseCount = 0;

        isLongClicked = true;

        StartCoroutine(onLongClick());//빨리 강화
    }

    //왼쪽 마우스 버튼 누른거 해제 했을 때 처리.
    public void On_UnClick()
    {
        // Only clears the flag. The coroutine notices at its next loop test after its current
        // wait, then sends what it has spent.
        isLongClicked = false;
    }

    /// <summary>
    /// Spends material on a timer while isLongClicked stays true, deducting items and gold locally
    /// at each step. It stops on no items, too little gold, the account-level cap or full EXP, then
    /// sends one request for the whole count.
    /// </summary>
    IEnumerator onLongClick()
    {
        InProgressSlot = this;

        A2X.Log("On_LongClick start!!");
        MaterialItem item = m_icon.m_item;
        MaterialInfo info = m_icon.m_item.GetStaticInfo() as MaterialInfo;
        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);

        while (isLongClicked == true)
        {
            if ( m_icon.m_item.Count <= 0)
            {
                On_UnClick();
                break;
            }

            int nCount = 1;
            // From the 41st use on, two items go per step unless only one is left.
            if ( m_nUseCount < 40 || m_icon.m_item.Count < 2)
            {
                nCount = 1;
            }
            else
            {
                nCount = 2;
            }

            //골드가 모자르면 진행하지 않음. - 2배커서 못 쓰면 1개 진행..
            if ( PlayerHeros.Gold < m_paymentGold * nCount )
            {
                if ( PlayerHeros.Gold >= m_paymentGold )
                {
                    nCount = 1;
                }
                else
                {
                    A2X.Log("shortage gold !");
                    On_UnClick();
                    break;
                }
            }

            //20140516:2배커서 1.5배넘으면 1배로 진행..

            bool isSetFull = false;

            //남은 경험치 양이 growExp보다 적다면.. 다음 레벨 도달 계산
            if (CheckAccountLv(info.GrowExp * (m_nUseCount + nCount)) == false)
            {
                //남은 레벨이 가능한지 확인
                if (nCount == 2 && CheckAccountLv(info.GrowExp * (m_nUseCount + 1)) == true)
                {
                    nCount = 1;
                }
                else
                {
                    A2X.Log( "Full exp!!!");
                    isSetFull = true;
                }
            }

            CreateEffect();

            m_nUseCount = m_nUseCount + nCount; //한번에 사용한 경험치 재료 카운트
            m_icon.m_item.Count = m_icon.m_item.Count - nCount;   //정보의 갯수를 nCount만큼 감소.
            PlayerHeros.Gold -= m_paymentGold * nCount;
            
            m_icon.m_lblCount.text = m_icon.m_item.Count.ToString();

            A2X.Log("Reinforce mat count : " + m_nUseCount);
            EventManager.dispatchEvent("one_reinforce_monster", null);

            int growExp = 0;

            //20140516:2배커서 1.5배넘으면 1배로 진행.. 만렙에 3배 날릴 수 없음.. 서버는 2배커서 할수 있도록 변경해서 남겨두는게 혜택.
            if ( isSetFull == true )
            {
                //만렙되는 양의 경험치로 셋팅
                CActor actor = myDetail.m_GrowUpList.m_Actor;
                // This step's materials are already counted and paid and still go to the server.
                // The preview, though, is based on EXP from the earlier uses only,
                // GrowExp*(m_nUseCount - nCount), and stops one below that level's Exp.
                var lvinfo = LevelExpData.GetLvFromExpInfo(actor.Status.EXP + info.GrowExp * (m_nUseCount- nCount));
                growExp = lvinfo.Exp - actor.Status.EXP - 1;

                myDetail.m_SimpleInfo.UpdatePrgs(growExp, false);

                On_UnClick();
                break;
            }

            // Cumulative preview of every material spent in this hold, not only this step's.
            growExp = info.GrowExp * m_nUseCount;

            myDetail.m_SimpleInfo.UpdatePrgs(growExp, true);

            //경험치가 풀이면
            if (isFullEXP( myDetail.m_GrowUpList.m_Actor.Status.EXP + growExp))
            {
                myDetail.m_SimpleInfo.UpdatePrgs(growExp, false);
                On_UnClick();
                break;
            }
            
            // Steps speed up as the hold goes on, from 0.3 s for the first 5 uses down to 0.04 s
            // from 30 uses. For example, after 12 uses the wait is 0.1 s.
            if (m_nUseCount < 5)
            {
                yield return new WaitForSeconds(0.3f);
            }
            else if (m_nUseCount < 10)
            {
                yield return new WaitForSeconds(0.2f);
            }
            else if (m_nUseCount < 25)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else if (m_nUseCount < 30)
            {
                yield return new WaitForSeconds(0.07f);
            }
            else
            {
                yield return new WaitForSeconds(0.04f);
            }
        }
        yield return null;

        // A request keeps the lock until its callback. With nothing spent there is no request, so
        // the lock is released here.
        if (m_nUseCount != 0)
        {
            StartReinforce(m_nUseCount);
            m_nUseCount = 0;
        }
        else
        {
            InProgressSlot = null;  //클릭 처리 종료.
        }
    }



    /// <summary>
    /// Live effect objects, oldest first, so the caps can destroy the oldest early: 6 on the
    /// character and 3 on the progress bar.
    /// </summary>
    List<GameObject> effQueue = new List<GameObject>();
    List<GameObject> effQueuePrgs = new List<GameObject>();

    /// <summary>
    /// Prefabs are loaded on first use and then cached.
    /// </summary>
    GameObject m_charEfftPrefab;
    GameObject m_efftPrefab;

    //캐릭터에 이펙트
    void CreateEffect()
    {
        if (m_charEfftPrefab == null)
        {
            m_charEfftPrefab = ResourceDB.GetResource("Prefabs/In_Asset/Effect/Ef_Grow_02");
        }
        GameObject efft = GameObject.Instantiate(m_charEfftPrefab) as GameObject;
        effQueue.Add(efft);
        // At the seventh effect the oldest is destroyed early, and
        // DelayedCall.removeDelayCallByTag is called with the tag that every character effect's
        // timer shares.
        if (effQueue.Count > 6)
        {
            GameObject child = effQueue[0];
            DelayedCall.removeDelayCallByTag("guse1");
            effQueue.Remove(child);
            UnityEngine.Object.Destroy(child);
        }

        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);
        CActor actor = myDetail.m_GrowUpList.m_Actor;

        Renderer[] itemRender = efft.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < itemRender.Length; i++)
        {
            // Copies the layer given for the actor's model onto every renderer of the effect.
            itemRender[i].gameObject.layer = UI_Utill.GetLayerMask(actor.ModelObject);
        }

        efft.transform.parent = actor.gameObject.transform;
        efft.transform.localPosition = Vector3.zero;

        // Removes the effect after two seconds. List.Remove just returns false if the cap already
        // removed it.
        DelayedCall.delayCall(2.0f, () =>
        {
            effQueue.Remove(efft);
            UnityEngine.Object.Destroy(efft);
        },"guse1");

        ShowPrgsEffect();
    }
    //프로그래스에 이펙트
    public void ShowPrgsEffect()
    {
        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);

        if (m_efftPrefab == null)
        {
            m_efftPrefab = ResourceDB.GetResource("Prefabs/In_Asset/Effect/Ef_Grow_01");

            // The render queue is set on the cached prefab only once, from the top panel's
            // starting queue plus its current draw-call count. Later clones reuse that first
            // value.
            UIPanel topDepth = UI_Utill.GetTopDepthPanel(myDetail.gameObject);
            UI_Utill.setRenderQ(m_efftPrefab, topDepth.startingRenderQueue + topDepth.drawCalls.Count);
        }

        GameObject go = NGUITools.AddChild(myDetail.m_SimpleInfo.m_progressBar.gameObject, m_efftPrefab);
        // NGUITools.AddChild resets the child's scale, so the prefab's scale is copied back.
        go.transform.localScale = m_efftPrefab.transform.localScale;

        effQueuePrgs.Add(go);
        if (effQueuePrgs.Count > 3)
        {
            GameObject child = effQueuePrgs[0];
            DelayedCall.removeDelayCallByTag("guse2");
            effQueuePrgs.Remove(child);
            UnityEngine.Object.Destroy(child);
        }

        DelayedCall.delayCall(2.0f, () =>
        {
            effQueuePrgs.Remove(go);
            UnityEngine.Object.Destroy(go);
        },"guse2");
    }

    /// <summary>
    /// Sends the grow request for nCount materials of this slot's item, and the callback uses the
    /// item, actor and myDetail captured at send time. A zero count returns without touching
    /// InProgressSlot.
    /// </summary>
    public void StartReinforce( int nCount )
    {
        if( nCount == 0 )
        {
            return;
        }

        MaterialItem item = m_icon.m_item;
        MaterialInfo info = m_icon.m_item.GetStaticInfo() as MaterialInfo;
        PopMyDetailInfo myDetail = UI_Utill.GetComponentToParent<PopMyDetailInfo>(gameObject);

        CActor actor = myDetail.m_GrowUpList.m_Actor;

        ClientNet.webServer.REQ_CharGrow(actor, item.UID, nCount, delegate(int rcode, fastJSON.JsonData data)
        {
            if ( rcode != 0 )
            {
                // On failure every item comes back, along with any gold charged locally.
                item.Count += nCount;
                // Adds startGold - Gold, which sets gold back to startGold. For example, starting
                // at 1000 and now at 800, it adds 200.
                PlayerHeros.Gold += (int)(startGold - PlayerHeros.Gold);

                // Clears the EXP preview on the progress bar.
                myDetail.m_SimpleInfo.UpdatePrgs(0, true);
                InProgressSlot = null;
                return;
            }

            if (data.ContainsKey("account"))
            {
                PlayerHeros.Account.SetData(data.GetObject("account"));
            }

            // Measured after any account data is applied. A single tap deducts nothing locally, so
            // for a tap this value depends on that data.
            int useGold = (int)(startGold - PlayerHeros.Gold);
            AnalyticsTJ.TrackEvent("GoldUse", "Growth", null, useGold);
            
            UI_Utill.MakeDeleteItemList(data);

            fastJSON.JsonData json = null;
            // Hero responses carry the character under "character", and others carry it under
            // "ally".
            if (actor is CHero)
            {
                json = data.GetObject("character");
            }
            else
            {
                json = data.GetObject("ally");
            }
            actor.Status.EXP = json.GetInt("exp");
            actor.Status.LV = json.GetInt("level");

            fastJSON.JsonData statArray = json.GetArray("stats");
            if (statArray != null)
            {
                PlayerHeros.UpdateCharStat(actor, statArray);
            }

            // These refreshes go through the static PopMyDetailInfo.m_Instance rather than the
            // captured myDetail.
            PopMyDetailInfo.m_Instance.m_SimpleInfo.UpdateData();

            PopMyDetailInfo.m_Instance.m_HeroList.Refresh(false);

            PopMyDetailInfo.m_Instance.m_GrowUpList.m_ListView.Refresh(false);


            // The lock is released only after achievement data returns, so the slot stays busy
            // until then.
            AchievementManager.ReqData(true, () =>
            {
                RedDotMgr.UpdateAllList();
                InProgressSlot = null;  //클릭 처리 종료.
            });


        }
        );
    }

}
