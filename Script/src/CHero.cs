/*
 * Builds and dresses a hero character and runs its non-combat behaviour. Face, hair, body colour,
 * armour and weapon are changed through paired synchronous and asynchronous methods: most write
 * the requested id into the shared Feature record first, then attach a model whose asset path is
 * the id plus the gender postfix. The async variants pass an onLoad callback through the
 * model-attach callbacks and count completions when several loads must finish together. Behaviour
 * runs as coroutine states chosen by assigning executeState; each state polls executeState and
 * ends once it no longer names itself. Gathering spans two steps: GettingFieldItem picks the
 * animation, sound and completion callback, and State_GetFieldItem later plays and finishes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CHero : CAlly 
{
	public const float damping = 12.0f;
	/// <summary>
	/// Base speed for MoveSpeed; with the default multiplier 1.4 and no addend, MoveSpeed is 5 *
	/// 1.4 + 0 = 7.
	/// </summary>
	public const float moveSpeed = 5f;
	
	protected Vector3 m_targetPosition;
    protected System.Action m_EndMoveCallBack;
    /// <summary>
    /// Item being gathered, set by GettingFieldItem and handed to On_CollectAnimCallback when
    /// State_GetFieldItem finishes.
    /// </summary>
    protected GameObject m_CollectTarget;
    /// <summary>
    /// Gathering animation chosen by CollectfieldItemBeginProcess; State_GetFieldItem plays it and
    /// checks for "mining_01" to know whether the pickaxe must be removed.
    /// </summary>
    protected string m_strCollectAnim;

    public CHeroModel HeroModel
    {
        get
        {
            // The as-cast yields null when ActorModel is not a CHeroModel, and the appearance
            // methods below use the result without checking.
            return ActorModel as CHeroModel;
        }
    }
	
	override protected void Awake()
	{
        base.Awake();

        // VisualModel may not exist yet during Awake; in that case the same clip registration is
        // deferred behind a test for VisualModel becoming non-null.
        if (VisualModel != null)
        {
            VisualModel.AddAnimationClip("Emo_Animation", null);
        }
        else
        {
            WaitCallback.Subscribe(
                        () => { return VisualModel != null; },
                        () =>
                        {
                            VisualModel.AddAnimationClip("Emo_Animation", null);

                        }
                        );
        }
	}
	
	public override void InitActorModel()
	{
		base.InitActorModel();
	    
		gameObject.name = "Hero";
		
		gameObject.tag = "Hero";
        // The model child gets the same tag and layer as the root so either object matches "Hero"
        // and "Character".
        ModelObject.tag = gameObject.tag;
		
        gameObject.layer = LayerMask.NameToLayer("Character");
        ModelObject.layer = LayerMask.NameToLayer("Character");
	}

    /// <summary>
    /// Emote currently requested; State_ChatAction compares it each pass to spot a new request and
    /// clears it on exit, which lets the same emote be requested again later.
    /// </summary>
    protected string						   m_EmoAction				               = string.Empty;
    /// <summary>
    /// Requests are dropped when the id is empty, during battle, or equal to the emote already
    /// requested; otherwise the id is stored and the chat state is selected, and a running
    /// State_ChatAction notices the new id on its next pass.
    /// </summary>
    public void ChatAction(string actionId)
    {
        if(string.IsNullOrEmpty(actionId))
            return;

        if (BattleManager.IsBattle)
            return;

        if (m_EmoAction == actionId)
            return;

        m_EmoAction = actionId;

        executeState = State_ChatAction;
    }
    protected List<Vector3> m_NavPath                 = new List<Vector3>();
    protected int m_NavPathIndex = 1;

    #region Voice
    public override void PlayVoice(string type, int index = -1)
    {
        // Voice lines come from the hero data for the current job.
        var heroInfofData = HeroData.GetDataByJob(Status.JOB);

        string voiceString = null;
        // An index of -1 picks a random line of the type; any other value asks for that specific
        // line.
        if (index == -1)
            voiceString = heroInfofData.GetRandomVoice(type);
        else
            voiceString = heroInfofData.GetVoice(type, index);
        
        // Nothing plays when no voice id is found; otherwise the gender postfix is appended so the
        // same line resolves per gender.
        if (!voiceString.IsNullOrEmpty())
        {
            voiceString += GetGenderPostFix();
            AudioLive.PlayVoice(voiceString);
        }
    }
    #endregion

    // 필드 아이템을 줍는 동작을 시작한다.
	private System.Action<GameObject>				On_CollectAnimCallback = null;
    /// <summary>
    /// Starts gathering an item: a null item is logged and ignored, otherwise the item is stored,
    /// its collider is switched off, animation and sound are chosen from the item's GameObject
    /// name, and the completion callback replaces any earlier one.
    /// </summary>
    public virtual void GettingFieldItem(GameObject itemObj, System.Action<GameObject> onCollectAnimEnd = null)
    {
		if(itemObj == null)
		{
			A2X.LogError("itemObj == null");
            return;
		}
		
        m_CollectTarget = itemObj;

        // The item is expected to carry a Collider on itself or a child; the first one found is
        // disabled.
        var collier = itemObj.GetComponentInChildren<Collider>();
        collier.enabled = false;
		
		CollectfieldItemBeginProcess(itemObj, itemObj.name);

		On_CollectAnimCallback = onCollectAnimEnd;
    }

    /// <summary>
    /// The pickaxe is a child named "PickAx" under the "rhand" dummy; it is created once on first
    /// equip and afterwards only shown or hidden, so repeated mining reuses the same instance.
    /// </summary>
    protected void EquipPickax(bool equip)
    {
        string strPickAxName = "PickAx";
        var rhandTr = GetDummy("rhand");

        var pickAxTr = rhandTr.Find(strPickAxName);
        if (equip)
        {
            if (pickAxTr == null)
            {
                // The new instance starts at the hand's position and rotation and is then parented
                // to it, so it follows the hand.
                var go = ResourceDB.CreateInstance(strPickAxName, rhandTr.position, rhandTr.rotation);
                go.name = strPickAxName;
                go.transform.parent = rhandTr;
                go.layer = LayerMask.NameToLayer("Character");

                CActorModel.SettingRenderer(go);
                pickAxTr = go.transform;
            }

            pickAxTr.gameObject.SetActive(true);
        }
        else
        {
            if (pickAxTr != null)
                pickAxTr.gameObject.SetActive(false);
        }

        // The normal weapon is visible exactly when the pickaxe is not.
        SetWeaponVisible(!equip);
    }

	/// <summary>
	/// Faces the item, hides the weapon and maps the type name to an animation and sound: "Herb"
	/// gives collect_01 and UI_Dig_Plant, "Ore" gives mining_01 and mining plus the pickaxe, and
	/// anything else gives making_01 and UI_BoxOpen. The match is exact, so a name such as
	/// "Herb(Clone)" falls to the default case.
	/// </summary>
	protected void CollectfieldItemBeginProcess(GameObject itemObj, string collectItemType)
	{
        LookAtTarget(itemObj);
		
        SetWeaponVisible(false);
		
		string strCollectAnimationName = string.Empty;
		string strAudioName = string.Empty;
		if(collectItemType == "Herb")
		{
			strCollectAnimationName = "collect_01";
			strAudioName = "UI_Dig_Plant";
		}
		else if(collectItemType == "Ore")
		{
			strCollectAnimationName = "mining_01";
			strAudioName = "mining";
		
            EquipPickax(true);
		}
		else
		{
			strCollectAnimationName = "making_01";
			strAudioName = "UI_BoxOpen";
		}
		
        m_strCollectAnim = strCollectAnimationName;
		
		AudioLive.PlayClip(strAudioName);
	}

	/// <summary>
	/// Returns the item previously in the slot, or null if the slot was never filled; the slot
	/// entry is set to null rather than removed.
	/// </summary>
	public override EquipInvenItem UnEquipItem(EquipSlot slot)
	{
        EquipInvenItem OldItem = null;
        if (m_EquipmentItems.ContainsKey(slot))
            OldItem = m_EquipmentItems[slot];
        m_EquipmentItems[slot] = null;

        // Unlike UnEquipItemAsync, this also writes an empty Weapon entry into Feature.ArmorIds,
        // so a later ChangeArmor over ArmorIds reaches EquipBaseModel for the weapon slot.
        Feature.ArmorIds[slot] = string.Empty;

        var bodySlot = ConvertEquipSlotToMeshSlot(slot);

        if ((slot == EquipSlot.Armor_Helmet))
        {
            ActorModel.SwitchHelmet(false, Feature.HairColor);
        }

		// While a costume is worn the equipment mesh is left in place; the base model is still
		// applied below, and through ChangeArmor it may write the base model's id back into
		// Feature.ArmorIds.
		if(Feature.CostumeID.IsNullOrEmpty())
		{
			ActorModel.DestroyedEquipment(bodySlot);
		}

		EquipBaseModel(slot);

        return OldItem;
	}	
	
    /// <summary>
	/// 착용한 장비를 기본 모델로 바꾼다.
	/// </summary>
	public override void EquipBaseModel(EquipSlot slot)
	{
        // Base models are looked up by job; the weapon uses the slot's enum name as the key and
        // other slots use the mesh slot's enum name.
        HeroInfo data = HeroData.GetDataByJob(Status.JOB);

        if (slot == EquipSlot.Weapon)
        {
            var weaponModel = data.GetBaseModel(slot.ToString());
            ChangeWeapon(weaponModel);
            
            return;
        }
        MeshSlot bodySlot = ConvertEquipSlotToMeshSlot(slot);
        // Helmet, hand, foot and unmapped slots get no base model, so they stay empty after
        // unequipping.
        if (bodySlot == MeshSlot.None || bodySlot == MeshSlot.Helmet || bodySlot == MeshSlot.Hand 
            || bodySlot == MeshSlot.Foot)
            return;
		
		var model = data.GetBaseModel(bodySlot.ToString());
		// Only armour and accessory entries are applied; any other model type is ignored.
		if(model is ArmorInfo)
		   ChangeArmor((ArmorInfo)model);
        else if(model is AccessoryInfo )
            ChangeArmor((AccessoryInfo)model);
	}
	
	/// <summary>
	/// Gender is set first because ChangeFace and ChangeHairStyle build their asset paths with the
	/// gender postfix; each call ignores empty values, so empty fields in feature keep the current
	/// look.
	/// </summary>
	public void DefaultBody(CFeature feature)
	{		
		Feature.Gender = feature.Gender;
		
		ChangeFace(feature.FaceType);
		ChangeBodyColor(feature.BodyColorId);
		
		ChangeHairStyle(feature.HairStyle);
		ChangeHairColor(feature.HairColorId);
	}

    /// <summary>
    /// Re-attaches face, hair and all armour so every mesh uses the new gender postfix; an empty
    /// gender changes nothing.
    /// </summary>
    public void ChangeGender(string gender)
	{
		if(string.IsNullOrEmpty(gender))
			return;
		
		Feature.Gender = gender;
		
		var genderPostFix = GetGenderPostFix();

		if(!string.IsNullOrEmpty(Feature.FaceType))
		{
			// The check uses the same path ChangeFace would build, and the fallback "Face_01" also
			// replaces Feature.FaceType because ChangeFace stores what it is given.
			if(ResourceDB.IsPreparedAssets(Feature.FaceType + genderPostFix))
				ChangeFace(Feature.FaceType);
			else
				ChangeFace("Face_01");
		}
		
		
		if(!string.IsNullOrEmpty(Feature.HairStyle))
		{
			if(ResourceDB.IsPreparedAssets(Feature.HairStyle + genderPostFix))
				ChangeHairStyle(Feature.HairStyle);
			else
				ChangeHairStyle("Hair_01");
		}
        		
        // Armour is reapplied from Feature.ArmorIds so armour meshes reload with the new postfix.
        ChangeArmor(Feature.ArmorIds);
	}
    public override void ChangeWeapon(string weaponId)
    {
        // An empty id unequips the weapon, which puts the job's base weapon back through
        // EquipBaseModel.
        if (string.IsNullOrEmpty(weaponId))
        {
            UnEquipItem(EquipSlot.Weapon);
            return;
        }

        // WeaponID is stored before the data lookup, and the lookup result is passed on unchecked.
        WeaponID = weaponId;

        var info = WeaponData.GetData(weaponId);

        ChangeWeapon(info);
    }

    public void ChangeFace(string faceType)
	{			
		if(string.IsNullOrEmpty(faceType))
			return;
		
		Feature.FaceType = faceType;
		
		string strFacePath = faceType + GetGenderPostFix();
		
		HeroModel.AttachModel(MeshSlot.Face, strFacePath);
		// The new face mesh is tinted with the current body colour so it matches the skin.
		HeroModel.ChangeMeshColor(MeshSlot.Face, Feature.BodyColor);
	}
    public void ChangeBodyColor(string bodyColor)
	{
		if(string.IsNullOrEmpty(bodyColor))
			return;
			
		Feature.BodyColorId = bodyColor;
		HeroModel.ChangeBodyColor(Feature.BodyColor);
	}
    public void ChangeHairStyle(string hairStyle)
	{			
		if(string.IsNullOrEmpty(hairStyle))
			return;
		
		Feature.HairStyle = hairStyle;
		
		string strHairPath = hairStyle + GetGenderPostFix();
		
		HeroModel.AttachModel(MeshSlot.Hair, strHairPath);
		// The new hair mesh is tinted with the stored hair colour, since a freshly attached mesh
		// carries its own colours.
		HeroModel.ChangeHairColor(Feature.HairColor);
	}
    public void ChangeHairColor(string hairColor)
	{
		if(string.IsNullOrEmpty(hairColor))
			return;
			
		Feature.HairColorId = hairColor;
		HeroModel.ChangeHairColor(Feature.HairColor);
	}

    /// <summary>
    /// The id is recorded in Feature even while a costume is worn, so it is there to reapply later;
    /// the mesh is swapped only when no costume is set.
    /// </summary>
    public override void ChangeArmor(EquipItemBase info)
    {
        EquipSlot itemSlot = GetArmorSlot(info.Type);

        Feature.ArmorIds[itemSlot] = info.Id;

		// 코스튬을 착용중이면 아머를 교체하지 않는다.
        if(Feature.CostumeID.IsNullOrEmpty())
		{
            MeshSlot bodySlot = ConvertEquipSlotToMeshSlot(itemSlot);
            string strArmorPath = info.Model + GetGenderPostFix();
            
           HeroModel.AttachModel(bodySlot, strArmorPath);
           HeroModel.ChangeMeshColor(MeshSlot.Face, Feature.BodyColor);
		}
			
		if(itemSlot == EquipSlot.Armor_Helmet)
		{
			// UseHelmet runs after the id is stored, so the helmet state is applied to the new
			// helmet.
			UseHelmet(Feature.IsHelmet); // 헬멧을 착용중일때 다른 헬멧으로 변경하면 헬멧 상태를 다시 리프레쉬 해준다.
		}
		
        HideArmorMeshProcess();
	}

    /// <summary>
    /// Only ArmorItem is handled here; other item types are ignored, while the async overload also
    /// accepts AccessoryItem.
    /// </summary>
    public void ChangeArmor(InvenItem enItem)
    {
        if (enItem == null || string.IsNullOrEmpty(enItem.Id))
            return;

        if (enItem is ArmorItem)
        {
            ArmorItem armorItem = (ArmorItem)enItem;
            ArmorInfo info = ArmorData.GetData(armorItem.Id);
            ChangeArmor(info);
        }
    }
	/// <summary>
	/// The id is tried as armour first, then as an accessory; an id found in neither is ignored.
	/// </summary>
	public void ChangeArmor(string armorId)
    {
        if (string.IsNullOrEmpty(armorId))
            return;
		
		var armorInfo = ArmorData.GetData(armorId);
		if(armorInfo != null)
		{
			 ChangeArmor(armorInfo);
		}
		else
		{
			var acceInfo = AccessoryData.GetData(armorId);
			if(acceInfo != null)
            {
                ChangeArmor(acceInfo);
            }
		}     
	}

    public void ChangeArmor(Dictionary<EquipSlot, string> armorIds)
    {
        // The entries are copied before iterating because the calls below write into
        // Feature.ArmorIds, which is the dictionary passed in from ChangeGender, and changing a
        // Dictionary while enumerating it invalidates the enumerator.
        Dictionary<EquipSlot, string> armorClone = new Dictionary<EquipSlot, string>();
        foreach (var keyValue in armorIds)
        {
            armorClone.Add(keyValue.Key, keyValue.Value);
        }
       
        foreach (var item in armorClone)
        {
            string id = item.Value;
            var slot = item.Key;
            // An empty id restores the base model for that slot instead of leaving it bare.
            if (!id.IsNullOrEmpty())
            {
                ChangeArmor(id);
            }
            else
            {
                EquipBaseModel(slot);
            }
        }
    }

    public void HideArmorMeshProcess()
	{
        HeroModel.HideArmorMeshProcess();
    }
	public override string GetGenderPostFix() 
	{ 
		return GetGenderPostFix(Feature.Gender); 
	}


    /// <summary>
    /// Mirrors UnEquipItem, except the Weapon slot is not written into Feature.ArmorIds and onLoad
    /// is passed on to the base-model load.
    /// </summary>
    public override EquipInvenItem UnEquipItemAsync(EquipSlot slot, Action onLoad)
    {
        EquipInvenItem OldItem = null;
        if (m_EquipmentItems.ContainsKey(slot))
            OldItem = m_EquipmentItems[slot];
        m_EquipmentItems[slot] = null;

        if (slot != EquipSlot.Weapon)
            Feature.ArmorIds[slot] = string.Empty;

        var bodySlot = ConvertEquipSlotToMeshSlot(slot);
        if (slot == EquipSlot.Armor_Helmet)
            ActorModel.SwitchHelmet(false, Feature.HairColor);
        if (Feature.CostumeID.IsNullOrEmpty())
            ActorModel.DestroyedEquipment(bodySlot);

        EquipBaseModelAsync(slot, onLoad);
        return OldItem;
    }
    /// <summary>
    /// The skipped-slot and missing-model exits call onLoad directly, so a caller counting
    /// completions, such as eChangeArmorAsync, is still notified.
    /// </summary>
    public override void EquipBaseModelAsync(EquipSlot slot, Action onLoad)
    {
        HeroInfo data = HeroData.GetDataByJob(Status.JOB);

        if (slot == EquipSlot.Weapon)
        {
            var weaponModel = data.GetBaseModel(slot.ToString());
            if (weaponModel == null)
            {
                if (onLoad != null)
                    onLoad();
                return;
            }

            ChangeWeaponAsync(weaponModel, onLoad);

            return;
        }
        MeshSlot bodySlot = ConvertEquipSlotToMeshSlot(slot);
        if (bodySlot == MeshSlot.None || bodySlot == MeshSlot.Helmet || bodySlot == MeshSlot.Hand
            || bodySlot == MeshSlot.Foot)
        {
            if (onLoad != null)
                onLoad();
            return;
        }

        var model = data.GetBaseModel(bodySlot.ToString());
        if (model == null)
        {
            if (onLoad != null)
                onLoad();
            return;
        }
        if (model is ArmorInfo)
            ChangeArmorAsync((ArmorInfo)model, onLoad);
        else if (model is AccessoryInfo)
            ChangeArmorAsync((AccessoryInfo)model, onLoad);
    }

    /// <summary>
    /// Loads run one after another: face, then body colour, then hair, then hair colour, and onLoad
    /// is called last from inside the hair callback.
    /// </summary>
    public void DefaultBodyAsync(CFeature feature, Action onLoad)
    {
        
        Feature.Gender = feature.Gender;

        ChangeFaceAsync(feature.FaceType, () => {
            ChangeBodyColor(feature.BodyColorId);

            ChangeHairStyleAsync(feature.HairStyle, () => {
                ChangeHairColor(feature.HairColorId);

                if (onLoad != null)
                    onLoad();
            });
        });  
    }

    public void ChangeGenderAsync(string gender, Action onLoad)
    {
        if (string.IsNullOrEmpty(gender))
            return;

        Feature.Gender = gender;

        var genderPostFix = GetGenderPostFix();

        // Completion is counted across the face and hair loads, and onLoad runs when the count
        // reaches 2. An empty FaceType or HairStyle skips that load, so it is counted up front.
        // The armour below is applied synchronously and is not part of the count.
        var nLoadCount = (string.IsNullOrEmpty(Feature.FaceType) ? 1 : 0) + (string.IsNullOrEmpty(Feature.HairStyle) ? 1 : 0);
        // A no-op default spares the completion lambdas a null check.
        if (onLoad == null)
            onLoad = () => { };
        // Example: with FaceType set and HairStyle empty the count starts at 1, the face callback
        // raises it to 2 and onLoad runs; with both empty it is already 2 and onLoad runs here.
        if (nLoadCount == 2)
            onLoad();

        if (!string.IsNullOrEmpty(Feature.FaceType))
        {
            if (ResourceDB.IsPreparedAssets(Feature.FaceType + genderPostFix))
                ChangeFaceAsync(Feature.FaceType, () => {
                    // nLoadCount is a captured local shared by every completion lambda, so
                    // whichever load finishes second fires onLoad.
                    nLoadCount++;
                    if (nLoadCount == 2)
                    {
                        onLoad();
                    }
                });
            else
                ChangeFaceAsync("Face_01", () => {
                    nLoadCount++;
                    if (nLoadCount == 2)
                    {
                        onLoad();
                    }
                });
        }


        if (!string.IsNullOrEmpty(Feature.HairStyle))
        {
            if (ResourceDB.IsPreparedAssets(Feature.HairStyle + genderPostFix))
                ChangeHairStyleAsync(Feature.HairStyle, () => {
                    nLoadCount++;
                    if (nLoadCount == 2)
                    {
                        onLoad();
                    }
                });

            else
                ChangeHairStyleAsync("Hair_01", () => {
                    nLoadCount++;
                    if (nLoadCount == 2)
                    {
                        onLoad();
                    }
                });
        }

        ChangeArmor(Feature.ArmorIds);
    }
    public override void ChangeWeaponAsync(string weaponId, Action onLoad)
    {
        // UnEquipItemAsync hands onLoad to the base weapon load, which calls it once.
        if (string.IsNullOrEmpty(weaponId))
        {
            UnEquipItemAsync(EquipSlot.Weapon, onLoad);
            return;
        }

        // The data lookup result is passed on unchecked.
        var info = WeaponData.GetData(weaponId);

        ChangeWeaponAsync(info, onLoad);
    }

    /// <summary>
    /// Feature.FaceType changes at once, before the mesh has loaded; an empty faceType returns
    /// without calling onLoad.
    /// </summary>
    public void ChangeFaceAsync(string faceType, Action onLoad)
    {
        if (string.IsNullOrEmpty(faceType))
            return;

        Feature.FaceType = faceType;

        string strFacePath = faceType + GetGenderPostFix();

        HeroModel.AttachModelAsync(MeshSlot.Face, strFacePath, (go) =>
                              {
                                  // The hero may be destroyed while the asset loads, so the tint
                                  // is applied only if it still exists, while onLoad is called
                                  // either way.
                                  if (!UI_Utill.IsDestroyed(HeroModel.gameObject))
                                  {
                                      HeroModel.ChangeMeshColor(MeshSlot.Face, Feature.BodyColor);
                                  }

                                  if (onLoad != null)
                                      onLoad();
                              });
    }
    public void ChangeHairStyleAsync(string hairStyle, Action onLoad)
    {
        if (string.IsNullOrEmpty(hairStyle))
            return;

        Feature.HairStyle = hairStyle;

        string strHairPath = hairStyle + GetGenderPostFix();

        HeroModel.AttachModelAsync(MeshSlot.Hair, strHairPath, (go) =>
                               {
                                   if (!UI_Utill.IsDestroyed(HeroModel.gameObject))
                                   {
                                       HeroModel.ChangeHairColor(Feature.HairColor);
                                   }

                                   if (onLoad != null)
                                   {
                                       onLoad();
                                       // Clearing onLoad makes it run at most once even if this
                                       // callback is invoked again.
                                       onLoad = null;
                                   }
                                   
                               });
    }

    public override void ChangeArmorAsync(EquipItemBase info, Action onLoad)
    {
        EquipSlot slot = GetArmorSlot(info.Type);



        // The id is recorded before the costume check, so Feature keeps the requested armour even
        // when no mesh is changed.
        Feature.ArmorIds[slot] = info.Id;

        // 코스튬을 착용중이면 아머를 교체하지 않는다.
        if (!Feature.CostumeID.IsNullOrEmpty())
        {
            if (onLoad != null)
                onLoad();
            return;
        }
        MeshSlot bodySlot = ConvertEquipSlotToMeshSlot(slot);
        string strArmorPath = info.Model + GetGenderPostFix();

        // Tinting, helmet state and mesh hiding wait for the load callback because the new mesh
        // exists only then.
        HeroModel.AttachModelAsync(bodySlot, strArmorPath, (go) =>
        {
            if (!UI_Utill.IsDestroyed(HeroModel.gameObject))
            {
                HeroModel.ChangeMeshColor(MeshSlot.Face, Feature.BodyColor);
                if (slot == EquipSlot.Armor_Helmet)
                {
                    UseHelmet(Feature.IsHelmet, false);
                }
                HideArmorMeshProcess();
            }

            if (onLoad != null)
                onLoad();
        });
    }
    public void ChangeArmorAsync(InvenItem enItem, Action onLoad)
    {
        if (enItem == null || string.IsNullOrEmpty(enItem.Id))
            return;

        // Armour and accessory items are both handled; other item types and empty ids return
        // without calling onLoad.
        if (enItem is ArmorItem)
        {
            ArmorItem armorItem = (ArmorItem)enItem;
            ArmorInfo info = ArmorData.GetData(armorItem.Id);
            ChangeArmorAsync(info, onLoad);            
        }
        else if (enItem is AccessoryItem)
        {
            AccessoryItem accssorItem = (AccessoryItem)enItem;
            AccessoryInfo info = AccessoryData.GetData(accssorItem.Id);
            ChangeArmorAsync(info, onLoad);       
        }
    }
    public void ChangeArmorAsync(string armorId, Action onLoad)
    {
        if (string.IsNullOrEmpty(armorId))
            return;

        var armorInfo = ArmorData.GetData(armorId);
        if (armorInfo != null)
        {
            ChangeArmorAsync(armorInfo, onLoad);
        }
        else
        {
            var acceInfo = AccessoryData.GetData(armorId);
            if (acceInfo != null)
            {
                ChangeArmorAsync(acceInfo, onLoad);
            }
        }
    }
    public void ChangeArmorAsync(Dictionary<EquipSlot, string> armorIds, Action onLoad)
    {
        // Runs as a coroutine on this component, so onLoad is called in a later frame, not before
        // this returns.
        StartCoroutine(eChangeArmorAsync(armorIds, onLoad));
    }
    IEnumerator eChangeArmorAsync(Dictionary<EquipSlot,string> armorIds, Action onLoad)
    {
        // The copy fixes the set of entries, since the loads write into Feature.ArmorIds across
        // frames.
        Dictionary<EquipSlot, string> armorClone = new Dictionary<EquipSlot, string>();
        foreach (var keyValue in armorIds)
        {
            armorClone.Add(keyValue.Key, keyValue.Value);
        }

        // nLoad starts at the entry count and each completion subtracts one; with three entries of
        // which two complete at once, it sits at 1 until the last load reports.
        int nLoad = armorClone.Count;
        foreach (var item in armorClone)
        {
            string id = item.Value;
            var slot = item.Key;
            if (!id.IsNullOrEmpty())
            {
                ChangeArmorAsync(id, () => {
                    nLoad--;
                });
            }
            else
            {
                EquipBaseModelAsync(slot, () =>
                {
                    nLoad--;
                    
                });
            }
        }

        // Polls once per frame until every load has reported, then calls onLoad.
        while (nLoad != 0)
            yield return null;

        if (onLoad != null)
            onLoad();
    }

    /// <summary>
	/// 대기 상태에서 수행 될 동작들
	/// </summary>
	override protected IEnumerator State_StandIdle()
	{
		// Alternates idle_01, held for a random 9 to 14 seconds, with idle_02, held until that
		// animation ends; at Time.time 100 with a roll of 11, idle_01 switches at 111.
		float randomTime = 0.0f;
		float nextAnimTime = 0f;
		bool isIdle01 = true;

		while(true)
		{
			Func<bool> IsEnd;
			if(isIdle01)
			{
                AnimationPlay("idle_01", string.Empty);

				randomTime = Utils.RandomRange(9, 14);
				nextAnimTime = Time.time + randomTime;

				IsEnd = () => { return nextAnimTime <= Time.time; };
			}
			else
			{
                AnimationPlay("idle_02", "idle_01", 0.4f);

				IsEnd = () => { return IsEndAnimation; };
			}

			while(! IsEnd() )
			{
				// Checked each fixed update, so the state ends within one physics step once
				// another state is selected.
				if(executeState != State_StandIdle)
					yield break;

				yield return new WaitForFixedUpdate();
			}

			isIdle01 = !isIdle01;
		}
	}
	
    protected IEnumerator State_ChatAction()
    {	
        // Hides the weapon for the emote and shows it again after the loop, whichever way the loop
        // ends.
        SetWeaponVisible(false);
        string prevEmoAction = string.Empty;
        ChatActionInfo chatAction = null;
        while (true)
        {
            // A changed emote id is looked up and crossfaded in over 0.2 seconds; emotes that are
            // not endless queue idle_01 to follow.
            if (prevEmoAction != m_EmoAction)
            {
                chatAction = ChatActionData.GetData(m_EmoAction);
                prevEmoAction = m_EmoAction;
                m_Animation.CrossFade(chatAction.AnimClip, 0.2f);
                
                if (!chatAction.IsEndless)
                    m_Animation.CrossFadeQueued("idle_01", 0.2f);

                // continue skips the yield, so the next pass runs the exit checks in the same
                // frame with prevEmoAction now up to date.
                continue;
            }

            if (executeState != State_ChatAction)
                break;

            // An emote that is not endless returns to idle once its clip stops playing; endless
            // ones run until another state is selected.
            if(!IsPlayingAnimation(chatAction.AnimClip) && !chatAction.IsEndless)
            {
                executeState = State_StandIdle;
                break;
            }
            yield return null;
        }

        // Clearing the id lets ChatAction accept the same emote again, since it drops duplicates.
        m_EmoAction = string.Empty;
            
        SetWeaponVisible(true);
    }

    protected float moveSpeed_multiplier = 1.4f;
    protected float moveSpeed_Add = 0.0f;
    /// <summary>
    /// Example: multiplier 2.0 with addend 0.5 gives 5 * 2.0 + 0.5 = 10.5.
    /// </summary>
    public float MoveSpeed
    {
        get
        {
            return moveSpeed * moveSpeed_multiplier + moveSpeed_Add;
        }
    }

    public float Speed_constant
    {
        get
        {
            return moveSpeed_multiplier;
        }
        // Setting the multiplier also sets the run_01 playback speed to the same value when that
        // clip exists, so a multiplier of 2.0 runs the animation at double speed.
        set 
        {
            moveSpeed_multiplier = value;
            var clip = m_Animation.GetClip("run_01");
            if (clip != null)
                m_Animation["run_01"].speed = moveSpeed_multiplier;
        }
    }

    protected void PlayRunAnimation()
    {
        AnimationPlay("run_01", string.Empty);
    }

    public void AttackInLobby()
    {
        executeState = State_BattleActionInLobby;
    }

    /// <summary>
    /// Plays the chosen gathering animation and then restores the pickaxe or weapon and fires the
    /// completion callback with the gathered item; the cleanup runs both when another state
    /// interrupts and when the animation ends, but only the natural end returns to idle.
    /// </summary>
    protected IEnumerator State_GetFieldItem()
    {
        AnimationPlay(m_strCollectAnim, string.Empty);

        System.Action endGetFieldItem =
            () =>
            {
                if (m_strCollectAnim == "mining_01")
                {
                    // EquipPickax(false) also makes the weapon visible again, so the mining branch
                    // needs no separate SetWeaponVisible call.
                    EquipPickax(false);
                }
                else
                {
                    SetWeaponVisible(true);
                }
                
                if (On_CollectAnimCallback != null)
                    On_CollectAnimCallback(m_CollectTarget);
            };
        while (true)
        {
            if (executeState != State_GetFieldItem)
            {
                endGetFieldItem();
                break;
            }

            if (IsEndAnimation)
            {
                endGetFieldItem();
                executeState = State_StandIdle;
                break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Picks one lobby attack at random from the active skills that pass IsSkillActive and are not
    /// on-off effects, plus the base attack, so the list is never empty; it waits for the attack
    /// animation, clears the current attack and returns to idle.
    /// </summary>
    protected IEnumerator State_BattleActionInLobby()
    {
        var actionList = new List<CSkill>();
        foreach (CSkill activeSkill in Skill.ActiveSkills.Values)
        {
            if (!IsSkillActive(activeSkill.SkillInfo))
                continue;

            var effect = activeSkill.LevelEffect.GetMainEffect();
            var skillEffectinfo = SkillEffectData.GetData(effect.EffectId);
            //on off 기술은 로비에서 제외
            if(skillEffectinfo.eEffectType == Dalsanex.Net.Constants.SkillEffectTypes.OnOff)
                continue;
            
            actionList.Add(activeSkill);
        }

        actionList.Add(Skill.BaseAttack);

        m_CurrentAttack = actionList.Random() as CSkill;

        var attackEffect  = Skill.BaseAttack.LevelEffect.GetMainEffect();

        // yield return on StartCoroutine suspends this state until the attack animation coroutine
        // finishes.
        yield return StartCoroutine(PlayAttackAnimation());

        m_CurrentAttack = null;

        executeState = State_StandIdle;
    }
}
