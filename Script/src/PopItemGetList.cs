/*
 * Builds a reward popup from a server JSON response and shows each gain as an icon that animates
 * into a scroll grid. Item entries under tag keys become inventory items or allies. Resource gains
 * are read from an "increment" object, or else worked out as the difference from the cached
 * PlayerHeros values. The instance entry points (SetDataAndRecv, SetGachaDataAndRecv,
 * SetSingleDataAndRecv) collect hidden icons into m_iconList, register the items with
 * PlayerInventory and PlayerAllyCharacterList, then call ShowStart, which runs a coroutine that
 * places the icons one by one. The static m_addFreeCrystalRibbon flag is set by pop, read by
 * SetDataAndRecvAccount and cleared by popBig and OnDestroy, so pop must run before the data
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fastJSON;

/// <summary>
/// 아이템 획득 현황을 알려주는 팝업
/// </summary>
public class PopItemGetList : A2X_PopupBase
{
    public UILabel m_titleLabel;        // 팝업 타이틀 라벨
    public A2XScrollView m_scrollView;  // 스크롤 뷰
    public UIGrid m_scrollGrid;         // 스크롤 뷰 안에 들어있는 grid
    /// <summary>
    /// Holds the icons built by the data methods; they are created inactive and become visible only
    /// when ShowEffect parents them into m_scrollGrid.
    /// </summary>
    protected List<object> m_iconList = new List<object>();

    /// <param name="txt">타이틀 라벨 텍스트</param>
    /// <param name="addFreeCrystalRibbon">무료 보석 리본 붙이기 needs true</param>
    public static PopItemGetList pop(string txt, GameObject under, bool addFreeCrystalRibbon = false)
    {
        // The flag is static and shared by every instance, so it is set here before any data call
        // on this popup reads it.
        m_addFreeCrystalRibbon = addFreeCrystalRibbon;

        PopItemGetList popup = A2X_UI_Base.AddUI<PopItemGetList>("Prefabs/In_Asset/NGUI/_BaseObj/PopItemGetList");
        popup.m_titleLabel.text = txt;

        // When under is given, the popup's panel depth is raised above it; with null the prefab
        // keeps its default depth.
        if (under != null)
            UI_Utill.SetPanelDepthUp(under, popup.gameObject);

        return popup;
    }

    // 에픽 가챠 상단 큰 팝업
    public static PopItemGetList popBig(string txt, GameObject under)
    {
        // Clears the shared flag so a bonus ribbon requested by an earlier pop call does not carry
        // over to this popup.
        m_addFreeCrystalRibbon = false;

        PopItemGetList popup = A2X_UI_Base.AddUI<PopItemGetList>("Prefabs/In_Asset/NGUI/_BaseObj/PopItemGetListBig");
        popup.m_titleLabel.text = txt;

        if (under != null)
            UI_Utill.SetPanelDepthUp(under, popup.gameObject);

        return popup;
    }
    // Use this for initialization
    void Start()
    {
        UI_Tweener.TweenAlpha(gameObject, 0.7f, 0f, 1f);
        AudioLive.PlayClip("UI_Reward");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Resets the shared ribbon flag so the next popup starts without it, then raises the close
        // event for any listeners.
        m_addFreeCrystalRibbon = false;
        EventManager.dispatchEvent("PopItemGetList_Close");
    }

    /// <summary>
    /// Does nothing unless the response has "account". Gains come from "increment" when it is
    /// present; otherwise each one is the new account value minus the cached PlayerHeros value. For
    /// example, account.gold 1500 with PlayerHeros.Gold 1200 gives a 300 gold icon. A field that is
    /// 0 in the new account is skipped and stays 0.
    /// </summary>
    public static void SetDataAndRecvAccount(List<object> iconList, JsonData data)
    {
        JsonData inData = data.GetObject("increment");
        JsonData accountData = data.GetObject("account");

        if (accountData != null)
        {
            AccountInfo account = new AccountInfo();
            account.SetData(accountData);

            // 획득 값 얻기
            int exp = 0;
            int gold = 0;
            int cash_crystal = 0;
            int free_crystal = 0;
            int friend_point = 0;
            int elite_point = 0;

            if (inData != null)
            {
                if (inData.ContainsKey("exp"))
                    exp = inData.GetInt("exp");

                if (inData.ContainsKey("gold"))
                    gold = inData.GetInt("gold");

                if (inData.ContainsKey("cash_crystal"))
                    cash_crystal = inData.GetInt("cash_crystal");

                if (inData.ContainsKey("free_crystal"))
                    free_crystal = inData.GetInt("free_crystal");

                if (inData.ContainsKey("friend_point"))
                    friend_point = inData.GetInt("friend_point");

                if (inData.ContainsKey("elite_point"))
                    elite_point = inData.GetInt("elite_point");
            }
            else
            {
                // Negative differences pass the later != 0 checks, but AddIcon drops any count of
                // 0 or less, so only increases produce icons.
                if (account.exp != 0)
                    exp = account.exp - PlayerHeros.EXP;

                if (account.gold != 0)
                    gold = account.gold - PlayerHeros.Gold;

                if (account.cash_crystal != 0)
                    cash_crystal = account.cash_crystal - PlayerHeros.CashCrystal;

                if (account.free_crystal != 0)
                    free_crystal = account.free_crystal - PlayerHeros.FreeCrystal;

                if (account.friend_point != 0)
                    friend_point = account.friend_point - PlayerHeros.FriendshipPoint;

                if (account.elite_point != 0)
                    elite_point = account.elite_point - PlayerHeros.ElitePoint;
            }


            if (exp != 0)
            {
                AddIcon(iconList, "exp", exp);
                // Only EXP is assigned directly to PlayerHeros here; the account as a whole is
                // applied through PlayerHeros.Account.SetData after the icons are built.
                PlayerHeros.EXP = account.exp;
            }
            if (gold != 0)
                AddIcon(iconList, "gold", gold);

            // Cash and free crystals both use the "crystal" icon type; the free ones differ only
            // by the optional bonus ribbon below.
            if (cash_crystal != 0)
                AddIcon(iconList, "crystal", cash_crystal);

            if (free_crystal != 0)
            {
                BaseIcon icon = AddIcon(iconList, "crystal", free_crystal); // 보너스 보석
                // AddIcon returns null when the count is zero or less, so the ribbon is added
                // only when an icon was made.
                if (m_addFreeCrystalRibbon == true && icon != null)
                    BaseIcon.AddRibbone(icon.gameObject, "bonus");
            }

            if (friend_point != 0)
                AddIcon(iconList, "friend_point", friend_point);

            if (elite_point != 0)
                AddIcon(iconList, "elite_point", elite_point);

            // 자원 획득 값 일 경우 받기값이 있으면
            PlayerHeros.Account.SetData(accountData, true);
        }
    }
    // 무료 가챠 일때 true
    public static bool m_addFreeCrystalRibbon = false;

    /// <summary>
    /// Appends each tag's array into the same list in tag order, so MakeItem's material merging
    /// works across tags. With materialCountCalc set, material counts are then reduced by what the
    /// inventory already holds.
    /// </summary>
    public static void MakeItemList(JsonData data, string[] tags, ref List<object> itmList, bool materialCountCalc = true)
    {
        for (int i = 0; i < tags.Length; i++)
        {
            MakeItemList(data, tags[i], ref itmList);
        }

        if (materialCountCalc)
            MaterialCountSubFromInven(itmList);
    }

    /// <summary>
    /// Turns each material count into its difference from the count already held: a listed count of
    /// 15 with 10 in PlayerInventory leaves 5. Materials not yet in the inventory keep their full
    /// count.
    /// </summary>
    public static void MaterialCountSubFromInven(List<object> itmList)
    {
        for (int i = 0; i < itmList.Count; i++)
        {
            if (itmList[i] is MaterialItem)
            {
                MaterialItem itm = itmList[i] as MaterialItem;

                MaterialItem invenItem = (MaterialItem)PlayerInventory.GetItemByID(itm.Id);
                if (invenItem != null)
                    itm.Count -= invenItem.Count;
            }
        }
    }

    /// <summary>
    /// "Monster" and "Ally" entries become CAlly objects; every other type goes through
    /// PlayerHeros.JsonToItem. A Material whose UID is already in the list is merged by keeping the
    /// larger count rather than summing: 5 and then 8 leaves 8.
    /// </summary>
    public static void MakeItem(JsonData itm, ref List<object> itmList)
    {
        string itm_type = itm.GetString("type");
        if (itm_type == "Monster" ||
            itm_type == "Ally")
        {
            CAlly ally = PlayerHeros.JsonToAllyCharacter(itm, true);
            itmList.Add(ally);
        }
        else
        {
            InvenItem invenItem = PlayerHeros.JsonToItem(itm);

            if (itm_type == "Material")
            {
                MaterialItem itemInList = (MaterialItem)itmList.Find(im =>
                {
                    return (im is MaterialItem && (im as MaterialItem).UID == invenItem.UID);
                });

                if (itemInList != null)
                {
                    if (itemInList.Count < invenItem.Count)
                        itemInList.Count = invenItem.Count;
                }
                else
                {
                    itmList.Add(invenItem);
                }
            }
            else
            {
                itmList.Add(invenItem);
            }
        }
    }

    /// <summary>
    /// A missing tag leaves the list unchanged; otherwise each array element is passed to MakeItem
    /// in order.
    /// </summary>
    public static void MakeItemList(JsonData data, string tag, ref List<object> itmList)
    {
        JsonData itemListData = data.GetObject(tag);
        if (itemListData != null)
        {
            for (int i = 0; i < itemListData.Count; i++)
            {
                JsonData itm = (JsonData)itemListData[i];

                MakeItem(itm, ref itmList);
            }
        }
    }

    /// <summary>
    /// Builds and registers items like SetDataAndRecv does, but when "show_gachas" is present, ally
    /// soulstone materials get no icon from the item list. Their icons come from the show_gachas
    /// entries and their add_count instead. The red dot lists are refreshed on every call, then the
    /// icons are shown.
    /// </summary>
    public void SetGachaDataAndRecv(JsonData data, Action<int> onShowEnd)
    {
        JsonData gacharesult = data.GetObject("show_gachas");

        List<object> itmList = new List<object>();

        string[] tags = { "items", "list", "inven_items" };
        MakeItemList(data, tags, ref itmList);

        // Account gains are added before the items, so resource icons come first in the list.
        SetDataAndRecvAccount(m_iconList, data);

        for (int i = 0; i < itmList.Count; i++)
        {
            // Every item is still added to the inventory or ally list below, even when its icon is
            // skipped here.
            if (!(gacharesult != null && itmList[i] is MaterialItem &&
               (itmList[i] as MaterialItem).GetStaticInfo<MaterialInfo>().SubType == "AllySoulstone"))
            {
                AddIcon(m_iconList, itmList[i]);
            }

            if (itmList[i] is InvenItem)
                PlayerInventory.AddItem(itmList[i] as InvenItem);
            else if (itmList[i] is CAlly)
                PlayerAllyCharacterList.Add(itmList[i] as CAlly);
        }

        if (gacharesult != null)
        {
            for (int i = 0; i < gacharesult.Count; i++)
            {
                JsonData gt = (JsonData)gacharesult[i];
                string sub_id = gt.GetString("sub_id");

                // Entries without a sub_id are skipped, as are entries with add_count of 0 or
                // less.
                if (sub_id.IsNullOrEmpty())
                    continue;

                string id = gt.GetString("id");
                int add_count = gt.GetInt("add_count");

                if (add_count > 0 && !sub_id.IsNullOrEmpty())
                {
                    // Entries flagged is_mail get no icon in this loop; mail rewards are shown by
                    // AddMailItemIcons below.
                    if (gt.ContainsKey("is_inven") && gt.GetBool("is_inven")) {
                        AddIcon(m_iconList, "Material", add_count, sub_id);
                    } else if (gt.ContainsKey("is_mail") && gt.GetBool("is_mail")) {
                    } else {
                        AddIcon(m_iconList, "Material", add_count, sub_id);
                    }
                }
            }
        }
        AddMailItemIcons(data, m_iconList);

        RedDotMgr.UpdateAllList();


        ShowStart(m_iconList, onShowEnd);
    }

    /// <summary>
    /// Handles a single item object stored under tagName. The material count subtraction is done
    /// inline, the same way as MaterialCountSubFromInven.
    /// </summary>
    public void SetSingleDataAndRecv(JsonData data, string tagName, Action<int> onShowEnd)
    {
        List<object> itmList = new List<object>();

        MakeItem(data.GetObject(tagName), ref itmList);

        for (int i = 0; i < itmList.Count; i++)
        {
            if (itmList[i] is MaterialItem)
            {
                MaterialItem itm = itmList[i] as MaterialItem;
                MaterialItem invenItem = (MaterialItem)PlayerInventory.GetItemByID(itm.Id);
                if (invenItem != null)
                    itm.Count -= invenItem.Count;
            }
        }

        SetDataAndRecv(data, itmList, m_iconList);

        // When no item was built, the callback gets 0 and no show runs, even if account icons were
        // already added to m_iconList.
        if (itmList.Count == 0)
        {
            if (onShowEnd != null)
                onShowEnd(0);
            return;
        }

        ShowStart(m_iconList, onShowEnd);
    }

    /// <summary>
    /// Virtual so that PopItemGetListNpc can filter the icons before they are shown.
    /// </summary>
    public virtual void SetDataAndRecv(JsonData data, Action<int> onShowEnd = null)
    {
        List<object> itmList = new List<object>();

        string[] tags = { "items", "list", "inven_items" };
        MakeItemList(data, tags, ref itmList);

        SetDataAndRecv(data, itmList, m_iconList);
        AddMailItemIcons(data, m_iconList);

        ShowStart(m_iconList, onShowEnd);
    }

    /// <summary>
    /// Adds the account gain icons first, then an icon for each item, and registers each item with
    /// the inventory or the ally list. The red dot lists are refreshed only when at least one ally
    /// was added.
    /// </summary>
    public static void SetDataAndRecv(JsonData data, List<object> itmList, List<object> iconList)
    {
        SetDataAndRecvAccount(iconList, data);

        int allyCount = 0;
        for (int i = 0; i < itmList.Count; i++)
        {
            AddIcon(iconList, itmList[i]);

            if (itmList[i] is InvenItem) {
                PlayerInventory.AddItem(itmList[i] as InvenItem);
            } else if (itmList[i] is CAlly) {
                PlayerAllyCharacterList.Add(itmList[i] as CAlly);
                allyCount++;
            }
        }

        if( allyCount > 0 )
            RedDotMgr.UpdateAllList();
    }

    /// <summary>
    /// Each "mail_items" entry becomes an icon with a post mark. Its "tag" adds a red_event ribbon
    /// for "Event", a bonus ribbon for "Bonus", and no ribbon for anything else. These icons go
    /// straight into the list, skipping AddIcon's count check.
    /// </summary>
    public static void AddMailItemIcons(JsonData data, List<object> iconList)
    {
        JsonData mailItems = data.GetObject("mail_items");

        if (mailItems != null)
        {
            for (int i = 0; i < mailItems.Count; i++)
            {
                JsonData itm = (JsonData)mailItems[i];

                string type = itm.GetString("type");
                string id = itm.GetString("id");
                int count = itm.GetInt("amount");

                BaseIcon icon = MakeIcon(type, count, id);
                icon.SetPostMark(true);
                iconList.Add(icon);

                if (itm.ContainsKey("tag"))
                {
                    string tag = itm.GetString("tag");
                    if (tag == "Event")
                    {
                        BaseIcon.AddRibbone(icon.gameObject, "red_event");
                    }
                    else if (tag == "Bonus")
                    {
                        BaseIcon.AddRibbone(icon.gameObject, "bonus");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the icon path by the runtime type. Materials go through the count-checked overload, so
    /// a count reduced to 0 or below by the inventory subtraction shows no icon. Equipment uses the
    /// EquipInvenItem overload, an ally becomes one icon with its Status.ID, and any other type is
    /// ignored.
    /// </summary>
    public static void AddIcon(List<object> iconList, object itm)
    {
        InvenItem itmInfo = itm as InvenItem;

        if (itm is MaterialItem)
        {
            AddIcon(iconList, "Material", itmInfo.Count, itmInfo.Id);
        }
        else if (itm is WeaponItem)
        {
            iconList.Add(MakeIcon((EquipInvenItem)itmInfo));
        }
        else if (itm is ArmorItem)
        {
            iconList.Add(MakeIcon((EquipInvenItem)itmInfo));
        }
        else if (itm is AccessoryItem)
        {
            iconList.Add(MakeIcon((EquipInvenItem)itmInfo));
        }
        else if (itm is CAlly)
        {
            AddIcon(iconList, "Ally", 1, (itm as CAlly).Status.ID);
        }
    }

    /// <summary>
    /// Returns null and adds nothing when nCount is 0 or less; otherwise adds whatever MakeIcon
    /// returns and hands it back so the caller can attach a ribbon.
    /// </summary>
    public static BaseIcon AddIcon(List<object> iconList, string type, int nCount, string id = null)
    {
        if (nCount <= 0)
        {
            A2X.Log("AddIcon  nCount <= 0");
            return null;
        }
        BaseIcon icon = MakeIcon(type, nCount, id);
        iconList.Add(icon);
        return icon;
    }

    /// <summary>
    /// Stores the list. With no entries the callback gets 0 at once and no coroutine starts.
    /// </summary>
    public void ShowStart(List<object> iconList, Action<int> onShowEnd)
    {
        m_iconList = iconList;
        if (m_iconList.Count == 0)
        {
            if (onShowEnd != null)
                onShowEnd(0);
            return;
        }
        StartCoroutine(ShowEffect(m_iconList, onShowEnd));
    }

    /// <summary>
    /// Shows the wait indicator, then places icons one at a time. Each icon is parented to the grid
    /// with its transform reset and its layer copied from the grid. Entries that are not a BaseIcon
    /// are not placed but still cost the frame waits. Each icon takes at least three frames plus
    /// 0.15 seconds, so 10 icons take at least 1.5 seconds. The callback receives the list's
    /// length.
    /// </summary>
    IEnumerator ShowEffect(List<object> iconList, Action<int> onShowEnd)
    {
        WaitPrgs.show(false, false);

        // The top panel is looked up once and used for every icon's effect.
        UIPanel effectDepthPanel = UI_Utill.GetTopDepthPanel(gameObject, true);

        foreach (object o in iconList)
        {
            BaseIcon itemUI = null;
            if (o is BaseIcon)
            {
                itemUI = o as BaseIcon;

                itemUI.gameObject.SetActive(true);

                Transform t = itemUI.transform;

                t.parent = m_scrollGrid.transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;

                itemUI.gameObject.layer = m_scrollGrid.gameObject.layer;
            }

            // 대량의 아이템 추가 시 버벅 거림을 방지하기 위해
            // 아이템 하나를 추가 시킬 때마다 the_frame을 1장 이상 쉬고
            // 다음 frame에 AddIconEffect 한다.

            yield return null;
            // Repositioning waits a frame after parenting so the grid sees the newly added child.
            m_scrollGrid.Reposition();

            yield return null;
            // Moves the vertical scroll bar to 1 after the grid has repositioned, so the view
            // follows the icons as they are added.
            m_scrollView.verticalScrollBar.value = 1f;

            yield return null;

            if (itemUI != null)
            {
                BaseIcon.AddIconEffect(itemUI.gameObject, effectDepthPanel);

                yield return new WaitForSeconds(0.15f);
            }
        }

        WaitPrgs.hide();

        if (onShowEnd != null)
            onShowEnd(iconList.Count);

        yield return null;
    }

    public void OnClickConfirm()
    {
        A2X.Log("OnClickConfirm");
        OnClosePopup();
    }

    /// <summary>
    /// Compares the type after ToLower, so it ignores case. "ally" makes a CharIcon, the resource
    /// types make a MaterialIcon keyed by the type string, "material" makes one from MaterialData,
    /// and the equipment types load the EquipInvenIcon prefab. Any other type returns null. Every
    /// icon is created inactive with drag scrolling enabled, so it scrolls with the view until
    /// ShowEffect places it.
    /// </summary>
    public static BaseIcon MakeIcon(string type, int count, string itemid = "")
    {
        if (type.ToLower() == "ally") {
            AllyCharacterInfo info = AllyCharacterData.GetData(itemid);

            CharIcon charIcon = CharIcon.Create(null);
            charIcon.GetComponent<UIDragScrollView>().enabled = true;
            charIcon.SetAlly(info);
            charIcon.transform.localScale = Vector3.one;
            charIcon.gameObject.SetActive(false);
            return charIcon;
        }
        else if (type.ToLower() == "crystal" || type.ToLower() == "gold" || type.ToLower() == "friend_point" ||
                type.ToLower() == "elite_point" || type.ToLower() == "exp") 
        {
            MaterialIcon itemUI = MaterialIcon.Create();
            itemUI.GetComponent<UIDragScrollView>().enabled = true;
            itemUI.m_useDefaultClickHandler = true;
            itemUI.SetData(type, count);
            itemUI.gameObject.SetActive(false);
            return itemUI;
        }
        else if (type.ToLower() == "material")
        {
            MaterialInfo material = MaterialData.GetData(itemid);
            MaterialIcon itemUI = MaterialIcon.Create(material);
            itemUI.GetComponent<UIDragScrollView>().enabled = true;
            itemUI.m_useDefaultClickHandler = true;
            itemUI.SetData(material, count);
            itemUI.gameObject.SetActive(false);
            return itemUI;
        }
        else if (type.ToLower() == "weapon" || type.ToLower() == "armor" || type.ToLower() == "accessory")
        {
            GameObject go = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
            go = UnityEngine.Object.Instantiate(go) as GameObject;
            go.GetComponent<UIDragScrollView>().enabled = true;
            EquipInvenIcon itemUI = go.GetComponent<EquipInvenIcon>();
            itemUI.m_useDefaultClickHandler = true;
            itemUI.transform.localScale = Vector3.one;
            itemUI.SetData(itemid, type, "Normal");
            itemUI.gameObject.SetActive(false);
            return itemUI;
        }
        return null;
    }

    /// <summary>
    /// Builds an equipment icon straight from an owned item instead of from an id. A missing prefab
    /// is logged, but the method carries on.
    /// </summary>
    static private BaseIcon MakeIcon(EquipInvenItem item)
    {
        GameObject go = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
        if (go == null) {
            A2X.LogError("EquipInvenIcon == null");
        }

        go = UnityEngine.Object.Instantiate(go) as GameObject;
        go.GetComponent<UIDragScrollView>().enabled = true;
        EquipInvenIcon itemUI = go.GetComponent<EquipInvenIcon>();
        itemUI.m_useDefaultClickHandler = true;

        itemUI.transform.localScale = Vector3.one;
        itemUI.SetData(item);
        itemUI.gameObject.SetActive(false);
        return itemUI;
    }
}
