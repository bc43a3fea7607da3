/*
 * Extends CActor with equipment, appearance and voice handling for an ally character. Equipped
 * inventory items sit in a slot-keyed dictionary that stat totals and the weapon effect read,
 * while Feature records the weapon, costume, colours and helmet choice that model updates are
 * driven from. Equipping resolves a slot from the item type, stores the item, then sends its
 * static info down the armor or weapon path; unequipping a weapon falls back to the character's
 * base weapon. Async twins report completion through an onLoad callback, and a battle-stand
 * coroutine cycles idle animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalsanex.Net.Constants;

public class CAlly : CActor
{
  /// <summary>
  /// Appearance record kept by the equip and costume methods. ChangeWeapon writes WeaponId here
  /// before touching the model, and SetCostume reads the colours and WeaponId back from it.
  /// </summary>
  [HideInInspector]
  public CFeature Feature;
  /// <summary>
  /// WeaponID and WeaponLv are used by WeaponEffect only when no WeaponItem is equipped. WeaponLv
  /// starts at -1, so that fallback draws nothing until a level above zero is set.
  /// </summary>
  public string WeaponID;
  public int WeaponLv;

  /// <summary>
  /// Maps each slot to its equipped item. An unequipped slot can stay as a key with a null value,
  /// so readers check for null as well as for the key.
  /// </summary>
  protected Dictionary<EquipSlot, EquipInvenItem> m_EquipmentItems;
  public CAlly()
  {
    m_EquipmentItems = new Dictionary<EquipSlot, EquipInvenItem>();
    Feature = new CFeature();
    WeaponID = string.Empty;
    WeaponLv = -1;
  }

  /// <summary>
  /// Starts from CalcBaseStats and adds every stat of each equipped item by stat type; the CStats
  /// indexer reads a missing type as 0, so the first addition creates it. Example: base Attack 10
  /// plus a weapon Attack 5 and a ring Attack 2 gives 17.
  /// </summary>
  public CStats CalcTotalStats()
  {
    CStats totalStats = CalcBaseStats();
    // 장비에 의한 추가 옵션
    foreach (EquipInvenItem item in m_EquipmentItems.Values)
    {
      if (item == null) continue;

      foreach (CStat equipStat in item.Stats.Stats.Values)
      {
        totalStats[equipStat.Type] += equipStat.Value;
      }
    }

    return totalStats;
  }

  public override CStats CalcItemStats()
  {
    // Same per-type accumulation as CalcTotalStats, but on top of the base class item stats
    // instead of the base stats.
    CStats totalStats = base.CalcItemStats();
    // 장비에 의한 추가 옵션
    foreach (EquipInvenItem item in m_EquipmentItems.Values)
    {
      if (item == null) continue;

      foreach (CStat equipStat in item.Stats.Stats.Values)
      {
        totalStats[equipStat.Type] += equipStat.Value;
      }
    }

    return totalStats;
  }

  /// <summary>
  /// 유저 캐릭터에 대한 보이스 재생
  /// </summary>
  public override void PlayVoice(string type, int index = -1)
  {
    // While the ally voice bundle is not loaded, no voice plays. Only a voice-button request opens
    // a download prompt, and its OK runs the ally voice load.
    if (ResourceDB.isLoadedAssetBundle("voice_ally",true) == false)
    {
       if ("VoiceButton" == type)
       {
        PopTitleMsgBox msgTitleBox = null;
        msgTitleBox = PopTitleMsgBox.Pop(null,
                                            LM.Tr("KEY_VoiceDataDownload"),
                                                LM.Tr("KEY_VoiceDownloadDesc", new object[] { "29" }),
                                                    PopTitleMsgBox.MT_OK_CANCEL,
                                                      (o) => 
        {
          PopOption.LoadAllyVoice(null);
        }, null, null);

        msgTitleBox.SetOkButtonLabel(LM.Tr("KEY_Download"));
       }

      return;
    }
    AllyCharacterInfo allyInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(Status.ID);

    string voice = null;
    // The default index of -1 picks a random line of the given type; any other value selects that
    // line directly.
    if (index == -1)
      voice = allyInfo.GetRandomVoice(type);
    else
      voice = allyInfo.GetVoice(type, index);

    if (!StringExtension.IsNullOrEmpty(voice))
    {
      AudioLive.PlayVoice(voice);
    }
  }


  /// <summary>
  /// 현재 애니메이션을 무시하고 애니효과를 보여줌
  /// onCurAnimChanged에 따른 Render 객체처리에 문제가 생기기 쉬우므로 장비 장착 및 해제 이후 호출하는 형태로 처리해야 함
  /// </summary>
  /// <param name="playAnim"></param>
  public virtual void InstantAnimation(string playAnim, System.Action onEnd = null, float fade = 0.15f)
  {
    if (string.IsNullOrEmpty(playAnim))
      return;

    A2X.Log(playAnim);

    // The coroutine only starts on an active object, since Unity cannot run coroutines on an
    // inactive GameObject; in that case onEnd is never invoked.
    if (gameObject.activeSelf)
      StartCoroutine(eInstantAnimation(playAnim, onEnd, fade));
  }

  /// <summary>
  /// Cross-fades into the clip and polls once per frame until it stops playing, then fades back to
  /// idle_01 and calls onEnd. If the Animation component goes away mid-play, the loop exits without
  /// calling onEnd.
  /// </summary>
  protected virtual IEnumerator eInstantAnimation(string playAnim, System.Action onEnd, float fade = 0.15f)
  {
    if (m_Animation == null)
      yield break;

    m_Animation.CrossFade(playAnim, fade);
    while (true)
    {
      if (m_Animation == null)
        break;

      if (m_Animation.IsPlaying(playAnim) == false)
      {
        m_Animation.CrossFade("idle_01", fade);
        if (onEnd != null)
          onEnd();
        break;
      }

      yield return null;
    }
  }
  public override void SetActive(bool active)
  {
    base.SetActive(active);

    // Reapplies the weapon effect each time the ally is shown.
    if (active)
      WeaponEffect();
  }

  public void AttachWeaponEffect()
  {
    // Only an equipped WeaponItem whose static info is WeaponInfo gets attached; otherwise nothing
    // changes, including Feature.WeaponId.
    var info = GetEquipedItem( EquipSlot.Weapon) as WeaponItem;
    if (info == null)
      return;

    var weaponInfo = info.GetStaticInfo() as WeaponInfo;
    
    if (weaponInfo == null)
      return;

    Feature.WeaponId = weaponInfo.Id;
    ActorModel.AttachWeapon(weaponInfo);
    WeaponEffect();
  }
    #region Equip Item
  /// <summary>
  /// 장비가 없다면 기본 장비를 장착
  /// </summary>
  /// <param name="slot"></param>
  public virtual EquipInvenItem UnEquipItem(EquipSlot slot)
  {
    // Returns whatever was in the slot, or null if it was empty, and leaves the key with a null
    // value. Only the weapon slot is refilled with the base model; armor slots are left bare.
    EquipInvenItem outItem = null;
    if (m_EquipmentItems.ContainsKey(slot))
      outItem = m_EquipmentItems[slot];

    m_EquipmentItems[slot] = null;

    if (slot == EquipSlot.Weapon)
    {
      EquipBaseModel(slot);
    }

    return outItem;
  }

  /// <summary>
  /// 기본 장비를 장착한다
  /// </summary>
  /// <param name="slot"></param>
  public virtual void EquipBaseModel(EquipSlot slot)
  {
    // Reads the base weapon ID from this character's AllyCharacterData entry; slots other than
    // Weapon do nothing.
    AllyCharacterInfo allyCharInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(Status.ID);

    if (slot == EquipSlot.Weapon)
    {
      string baseWeaponId = allyCharInfo.GetBaseEquipment(ItemTypes.Weapon);
      ChangeWeapon(baseWeaponId);
    }
  }
  
  
  /// <summary>
  /// 인벤토리에서 가져온 장비를 장착한다
  /// </summary>
  /// <returns>The item.</returns>
  /// <param name="itemUID">Item UI.</param>
  public EquipInvenItem EquipItem(string itemUID)
  {
    // An UID not found in the inventory, or an item that is not an EquipInvenItem, reaches the
    // overload as null and is logged there as an error.
    EquipInvenItem enItem = PlayerInventory.GetItemByUID(itemUID) as EquipInvenItem;
    return EquipItem(enItem);
  }

  public EquipInvenItem EquipItem(EquipInvenItem enItem)
  {
    if (enItem == null)
    {
      A2X.LogError("enItem == null");
      return null;
    }

    if (enItem is EquipInvenItem == false)
      return null;

    // GetEquipSlot returns EquipSlot.MAX for an armor type string it does not know, and such items
    // are refused.
    var slot = GetEquipSlot(enItem);
    if (slot == EquipSlot.MAX)
      return null;

    EquipInvenItem replacedItem = null;
    if (m_EquipmentItems.ContainsKey(slot))
    {
      replacedItem = m_EquipmentItems[slot];
      // Re-equipping the item already in the slot, matched by UID, returns that same item without
      // reloading any model.
      if (replacedItem != null && replacedItem.UID == enItem.UID)
      {
        A2X.Log("EquipItem  SameItem ! : " + enItem.Id);
        return replacedItem;
      }
    }

    // The dictionary is updated before the model change, so the GetEquipedItem call inside
    // WeaponEffect, reached through ChangeWeapon, already sees the new item.
    m_EquipmentItems[slot] = enItem;

    ChangeItem(enItem.GetStaticInfo() as EquipItemBase);
    // Returns the displaced item, or null when the slot was empty.
    return replacedItem;
  }

  public void ChangeItem(EquipItemBase info)
  {
    // Static info that is neither ArmorInfo nor WeaponInfo updates no model.
    if (info is ArmorInfo)
    {
      ChangeArmor(info);
    }
    else if (info is WeaponInfo)
    {
      ChangeWeapon(info as WeaponInfo);
    }
  }

  /// <summary>
  /// No-op at this level; armor visuals only change where a derived class overrides it.
  /// </summary>
  public virtual void ChangeArmor(EquipItemBase info) { }

  public virtual void ChangeWeapon(string weaponId)
  {
    if (string.IsNullOrEmpty(weaponId))
      return;

    WeaponInfo WeaponData = GameData_EX<WeaponData, WeaponInfo>.GetData(weaponId);

    ChangeWeapon(WeaponData);
  }

  public void ChangeWeapon(ItemBase info)
  {
    // WeaponId is recorded even when no model exists yet, so a later SetCostume can reattach the
    // same weapon.
    Feature.WeaponId = info.Id;

    if (ActorModel != null)
    {
      ActorModel.AttachWeapon(info);
      WeaponEffect();
    }
  }

  public virtual void WeaponEffect()
  {
    // An equipped WeaponItem drives the effect. Without one, the effect comes from WeaponID,
    // WeaponLv and the weapon's table grade. The visual model receives it when present and active,
    // otherwise the actor model does.
    var slot = GetEquipedItem(EquipSlot.Weapon);
    var weaponItem = slot as WeaponItem;

    if (weaponItem != null)
    {
      if (VisualModel != null && VisualModel.gameObject.activeSelf)
        VisualModel.WeaponEffect(weaponItem);
      else
        ActorModel.WeaponEffect(weaponItem);
    }
    else
    {
      // The fallback stops silently when the level is 0 or less, the ID is empty, or the ID is not
      // found in WeaponData.
      if (WeaponLv <= 0)
        return;

      if (StringExtension.IsNullOrEmpty(WeaponID))
        return;

      var weaponData = GameData_EX<WeaponData, WeaponInfo>.GetData(WeaponID);
      if (weaponData == null)
        return;

      if (VisualModel != null && VisualModel.gameObject.activeSelf)
        VisualModel.WeaponEffect(WeaponLv, weaponData.Grade);
      else
        ActorModel.WeaponEffect(WeaponLv, weaponData.Grade);
    }
  }
  #endregion
  #region EquipFunctions
  /// <summary>
  /// 해당 성별의 Postfix를 리턴합니다
  /// </summary>
  /// <returns>The gender postfix.</returns>
  /// <param name="gender">Gender.</param>
  public static string GetGenderPostFix(string gender)
  {
    // An empty gender yields _w; otherwise the first letter is lower-cased and prefixed, so M
    // gives _m and F gives _f.
    if (string.IsNullOrEmpty(gender))
      return "_w";

    return "_" + gender.ToLower()[0];
  }

  /// <summary>
  /// 해당 객체의 성별 postfix를 리턴합니다
  /// </summary>
  /// <returns>The gender postfix.</returns>
  public override string GetGenderPostFix()
  {
    AllyCharacterInfo allyCharInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(Status.ID);
    return GetGenderPostFix(allyCharInfo.Gender);
  }

  /// <summary>
  /// 코스튬을 벗는다
  /// </summary>
  public override void UnequipCostume()
  {
    // Clears both costume fields before detaching, so UseHelmet treats the ally as costume-free
    // afterwards.
    Feature.CostumeID = string.Empty;
    Feature.CostumeUID = string.Empty;

    ActorModel.DetachCostume(Feature);
  }

  /// <summary>
  /// 코스튬을 입는다
  /// </summary>
  /// <param name="id">Id.</param>
  public override void SetCostume(string id, bool isPreview = false)
  {
    if (string.IsNullOrEmpty(id))
    {
      UnequipCostume();
    }
    else
    {
      // A preview attaches the costume model without recording it in Feature, so the saved costume
      // ID stays as it was.
      if (!isPreview)
        Feature.CostumeID = id;
      string resourceName = CostumeData.CostumeModelId(id, this);
      
      ActorModel.AttachCostume(resourceName);

      // Colours are reapplied after the costume attach, since the new costume model is coloured
      // from Feature.
      ActorModel.ChangeBodyColor(Feature.BodyColor);
      ActorModel.ChangeHairColor(Feature.HairColor);

      // Mirrors the costume onto the player's visual ally model when that model shows this
      // character, this ally is not the player, and this is not a preview.
      if (!isPreview && PlayerHeros.Player != null && PlayerHeros.Player != this && PlayerHeros.Player.VisualAllyId == Status.CHARID)
      {
        PlayerHeros.Player.VisualAllyModel.AttachCostume(resourceName);
        PlayerHeros.Player.VisualAllyModel.ChangeBodyColor(Feature.BodyColor);
        PlayerHeros.Player.VisualAllyModel.ChangeHairColor(Feature.HairColor);
      }

      // Reattaches the recorded weapon after the costume change; an empty WeaponId does nothing.
      ChangeWeapon(Feature.WeaponId);
    }
  }

  /// <summary>
  /// 장비 슬롯에 대응하는 메시 슬롯을 리턴
  /// </summary>
  /// <returns>The mesh slot.</returns>
  /// <param name="slot">Equip slot.</param>
  public static MeshSlot ConvertEquipSlotToMeshSlot(EquipSlot slot)
  {
    // Only the five armor slots map to mesh slots; weapon, accessory and any other slot return
    // MeshSlot.None.
    switch (slot)
    {
      case EquipSlot.Armor_Helmet: return MeshSlot.Helmet;
      case EquipSlot.Armor_Body: return MeshSlot.Body;
      case EquipSlot.Armor_Hand: return MeshSlot.Hand;
      case EquipSlot.Armor_Pants: return MeshSlot.Pants;
      case EquipSlot.Armor_Foot: return MeshSlot.Foot;
    }

    return MeshSlot.None;
  }

  public void SetWeaponVisible(bool active)
  {
    VisualModel.SetWeaponVisible(active);
  }

  /// <summary>
  /// 헬멧 켜고 끄기
  /// 코스튬을 입고 있으면 모델에 반영하지 않음
  /// </summary>
  /// <param name="active">If set to <c>true</c> active.</param>
  public void UseHelmet(bool active, bool alphaAni = false)
  {
    Feature.IsHelmet = active;

    // The model's helmet changes only when no costume UID is set. Feature.IsHelmet is recorded
    // either way, so the choice is kept.
    if (StringExtension.IsNullOrEmpty(Feature.CostumeUID))
      ActorModel.SwitchHelmet(active, Feature.HairColor, alphaAni);
  }

  public static EquipSlot GetArmorSlot(string type)
  {
    var slot = EquipSlot.MAX;

    // Matches the armor type string exactly. Any other value returns EquipSlot.MAX, which the
    // equip methods reject.
    switch(type)
    {
      case "Helmet": slot = EquipSlot.Armor_Helmet; break;
      case "Body": slot = EquipSlot.Armor_Body; break;
      case "Pants": slot = EquipSlot.Armor_Pants; break;
      case "Hand": slot = EquipSlot.Armor_Hand; break;
      case "Foot": slot = EquipSlot.Armor_Foot; break;
    }

    return slot;
  }

  public static EquipSlot GetEquipSlot(EquipInvenItem enItem)
  {
    var slot = EquipSlot.MAX;

    // WeaponItem is tested before ArmorItem. Every other equip item, including a plain
    // EquipInvenItem, shares the single Accessory slot.
    if (enItem is WeaponItem)
    {
      slot = EquipSlot.Weapon;
    }
    else if (enItem is ArmorItem)
    {
      slot = GetArmorSlot((enItem.GetStaticInfo() as EquipItemBase).Type);
    }
    else
    {
      slot = EquipSlot.Accessory;
    }

    return slot;
  }
  #endregion


  public EquipInvenItem GetEquipedItem(EquipSlot slot)
  {
    if (m_EquipmentItems.ContainsKey(slot) == false)
      return null;
    return m_EquipmentItems[slot];
  }

  /// <summary>
  /// 해당 아이템을 착용중인지 체크
  /// </summary>
  /// <param name="enItem"></param>
  /// <returns></returns>
  public bool IsEquipItem(EquipInvenItem enItem)
  {
    // Compares by reference, so a different instance with the same UID does not count as equipped.
    return (GetEquipedItem(GetEquipSlot(enItem)) == enItem);
  }

  #region Async
  /// <summary>
  /// 현재 장착된 장비를 해제합니다.
  /// </summary>
  /// <param name="slot"></param>
  public virtual EquipInvenItem UnEquipItemAsync(EquipSlot slot, System.Action onLoad)
  {
    // Clears the slot the same way as UnEquipItem. On each shown path onLoad runs once, either
    // handed to ChangeWeaponAsync for the base weapon or invoked directly below. If the character
    // data is missing, onLoad still runs but null is returned instead of the removed item.
    EquipInvenItem outItem = null;
    if (m_EquipmentItems.ContainsKey(slot))
      outItem = m_EquipmentItems[slot];

    m_EquipmentItems[slot] = null;

    if (slot == EquipSlot.Weapon)
    {
      AllyCharacterInfo allyInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(Status.ID);
      if (allyInfo == null)
      {
        A2X.LogError("error UnEquipItem : " + Status.ID);
        if (onLoad != null)
          onLoad();
        return null;
      }
      List<HeroBaseEquip> baseEquips = allyInfo.BaseEquipment;

      // Takes the first base equipment entry whose type parses to Weapon. Nulling onLoad
      // afterwards keeps the tail call below from firing it a second time.
      for (int i = 0; i < baseEquips.Count; ++i)
      {
        HeroBaseEquip baseEquip = baseEquips[i];
        if (StringExtension.ParseEnum<ItemTypes>(baseEquip.Type) == ItemTypes.Weapon)
        {
          ChangeWeaponAsync(baseEquip.ItemId, onLoad);
          onLoad = null;
          break;
        }
      }
    }

    if (onLoad != null)
      onLoad();

    return outItem;
  }

  /// <summary>
  /// 기본 장비를 장착합니다
  /// </summary>
  /// <param name="slot"></param>
  public virtual void EquipBaseModelAsync(EquipSlot slot, System.Action onLoad)
  {
    AllyCharacterInfo allyCharInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(Status.ID);

    // Only the weapon slot is handled; for any other slot onLoad is not invoked.
    if (slot == EquipSlot.Weapon)
    {
      string baseWeaponId = allyCharInfo.GetBaseEquipment(ItemTypes.Weapon);
      ChangeWeaponAsync(baseWeaponId, onLoad);
    }
  }

  /// <summary>
  /// 인벤토리에 게임에서 사용할 장비모델을 장착하게 됩니다
  /// </summary>
  /// <param name="itemUID"></param>
  /// <param name="onLoad"></param>
  /// <returns></returns>
  public EquipInvenItem EquipItemAsync(string itemUID, System.Action onLoad)
  {
    EquipInvenItem enItem = PlayerInventory.GetItemByUID(itemUID) as EquipInvenItem;
    return EquipItemAsync(enItem, onLoad);
  }

  /// <summary>
  /// 장비모델을 장착하게 됩니다
  /// </summary>
  /// <param name="Item"></param>
  /// <param name="onLoad"></param>
  public EquipInvenItem EquipItemAsync(EquipInvenItem enItem, System.Action onLoad)
  {
    if (enItem == null)
    {
      A2X.LogError("enItem == null");
      return null;
    }

    if (enItem is EquipInvenItem == false)
      return null;

    // Uses the same slot resolution and same-UID check as EquipItem, and the dictionary is again
    // updated before the model load begins.
    var slot = GetEquipSlot(enItem);
    if (slot == EquipSlot.MAX)
      return null;

    EquipInvenItem replacedItem = null;
    if (m_EquipmentItems.ContainsKey(slot))
    {
      replacedItem = m_EquipmentItems[slot];
      if (replacedItem != null && replacedItem.UID == enItem.UID)
      {
        A2X.Log("EquipItem  SameItem ! : " + enItem.Id);
        return replacedItem;
      }
    }

    m_EquipmentItems[slot] = enItem;

    ChangeItemAsync(enItem.GetStaticInfo() as EquipItemBase, onLoad);
    return replacedItem;
  }

  /// <summary>
  /// 아이템 모델 변경(비동기)
  /// </summary>
  /// <param name="info"></param>
  /// <param name="onLoad"></param>
  public void ChangeItemAsync(EquipItemBase info, System.Action onLoad)
  {
    // Unlike ChangeItem, anything that is not ArmorInfo goes down the weapon path. There, a
    // non-WeaponInfo hits the null check in ChangeWeaponAsync and only calls onLoad.
    if (info is ArmorInfo)
    {
      ChangeArmorAsync(info, onLoad);
    }
    else
    {
      ChangeWeaponAsync(info as WeaponInfo, onLoad);
    }
  }

  /// <summary>
  /// The base armor load does no work and completes immediately.
  /// </summary>
  public virtual void ChangeArmorAsync(EquipItemBase info, System.Action onLoad)
  {
    if (onLoad != null)
      onLoad();
  }

  public virtual void ChangeWeaponAsync(string weaponId, System.Action onLoad)
  {
    if (string.IsNullOrEmpty(weaponId))
    {
      if (onLoad != null)
        onLoad();
      return;
    }

    WeaponInfo WeaponData = GameData_EX<WeaponData, WeaponInfo>.GetData(weaponId);

    ChangeWeaponAsync(WeaponData, onLoad);
  }

  public void ChangeWeaponAsync(ItemBase Info, System.Action onLoad = null)
  {
    WeaponInfo wInfo = Info as WeaponInfo;

    if (wInfo == null)
    {
      A2X.Log("WeaponInfo null !");
      if (onLoad != null)
        onLoad();
      return;
    }

    // Records the weapon first, then attaches the left hand and the right hand in sequence. onLoad
    // fires after the right-hand attach reports back.
    Feature.WeaponId = wInfo.Id;

    AttachWeaponAsync(wInfo.LHandPrefab, MeshSlot.LWeapon, (b) =>
    {
      AttachWeaponAsync(wInfo.RHandPrefab, MeshSlot.RWeapon, (b2) =>
      {
        if (onLoad != null)
        {
          onLoad();
          onLoad = null;
        }
      });
    });

    // Clips are switched to the weapon type after the attach calls return, outside the callbacks.
    SetAnimationClips(wInfo.Type);

  }

  /// <summary>
  /// 무기 오브젝트를 생성하여 해당 손에 장착합니다.
  /// onLoad에 생성된 오브젝트가 전달됩니다
  /// </summary>
  /// <param name="weaponID"></param>
  /// <param name="hand"></param>
  /// <param name="onLoad"></param>
  public void AttachWeaponAsync(string weaponID, MeshSlot hand, System.Action<GameObject> onLoad)
  {
    // The instance comes from ResourceDB.CreateInstance and onLoad runs before this method
    // returns. The early exits call onLoad without a null check, so a callback must be supplied;
    // ChangeWeaponAsync passes one in both nested calls.
    if (ActorModel == null)
    {
      A2X.LogError("AttachWeapon : ActorModel == null");
      onLoad(null);
      return;
    }

    if (string.IsNullOrEmpty(weaponID))
    {
      // An empty prefab name clears that hand, so a weapon with no prefab for one hand removes
      // whatever that hand held.
      ActorModel.DestroyedEquipment(hand);
      onLoad(null);
      return;
    }

    var GoWeapon = ResourceDB.CreateInstance(weaponID);

    // When no instance is created, nothing is attached but onLoad is still called with null.
    if (GoWeapon != null)
    {
      ActorModel.AttachWeapon(GoWeapon, hand);
    }

    if (onLoad != null)
    {
      onLoad(GoWeapon);
      onLoad = null;
    }
  }

  /// <summary>
  /// 코스튬을 장착합니다(비동기)
  /// </summary>
  /// <param name="id"></param>
  /// <param name="isPreview"></param>
  /// <param name="onLoad"></param>
  public void SetCostumeAsync(string id, bool isPreview = false, System.Action onLoad = null)
  {
    // Mirrors SetCostume, but when the player's visual ally model shows this character, the weapon
    // reload waits for that model's costume load. onLoad is only passed on the non-empty path, so
    // removing the costume never calls it.
    if (string.IsNullOrEmpty(id) == true)
    {
      UnequipCostume();
    }
    else
    {
      if (isPreview == false)
        Feature.CostumeID = id;

      string resourceName = CostumeData.CostumeModelId(id, this);

      ActorModel.AttachCostume(resourceName);

      ActorModel.ChangeBodyColor(Feature.BodyColor);
      ActorModel.ChangeHairColor(Feature.HairColor);

      if (!isPreview && PlayerHeros.Player != null && PlayerHeros.Player != this && PlayerHeros.Player.VisualAllyId == Status.CHARID)
      {
        PlayerHeros.Player.VisualAllyModel.AttachCostumeAsync(resourceName, () =>
        {
          PlayerHeros.Player.VisualAllyModel.ChangeBodyColor(Feature.BodyColor);
          PlayerHeros.Player.VisualAllyModel.ChangeHairColor(Feature.HairColor);
          
          ChangeWeaponAsync(Feature.WeaponId, onLoad);
        });
      }
      else
      {
        ChangeWeaponAsync(Feature.WeaponId, onLoad);
      }
    }
  }
  #endregion
  protected override IEnumerator State_BattleStand()
  {
    // Alternates a stand animation held for a random 5 to 10 seconds with a one-shot idle_04 that
    // falls back to idle_03. Each fixed update it checks that this is still the running state and
    // exits otherwise.
    float randomTime = 0;
    float nextAnimTime = 0;
    bool isIdle03 = true;

    string animId = GetBattleStandAnimation();

    while (true)
    {
      System.Func<bool> IsEnd = null;
      if (isIdle03)
      {
        AnimationPlay(animId);
        randomTime = Utils.RandomRange(5, 10); // 5~10초 중 하나
        nextAnimTime = Time.time + randomTime;
        IsEnd = () => nextAnimTime <= Time.time;
      }
      else
      {
        AnimationPlay("idle_04", "idle_03", 0.4f);
        IsEnd = () => IsEndAnimation;
      }

      while (IsEnd() == false)
      {
        if (executeState != State_BattleStand)
          yield break;

        yield return new WaitForFixedUpdate();
      }

      animId = GetBattleStandAnimation();
      // The ping-pong only happens on the player's turn when the stand clip is an idle clip;
      // otherwise the timed stand clip repeats. Example: on the player's turn with an idle stand
      // clip, the loop plays that clip for 5 to 10 seconds, then idle_04 once, then the stand clip
      // again.
      if (BattleManager.IsPlayerTurn && animId.Contains("idle"))
      {
        isIdle03 = !isIdle03;//true면 false로false면 true로 ping-pong
      }
      else
      {
        isIdle03 = true;
      }
    }
  }

}//end
