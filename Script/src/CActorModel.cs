/*
 * Manages a character's visual model: it loads model prefabs, swaps equipment and costume meshes
 * into named slots, and rebinds skinned meshes to this model's own skeleton. m_EquipmentMeshs maps
 * each MeshSlot to the object currently shown there. The attach paths (AttachWeapon and
 * AttachModel) destroy the previous occupant through DestroyedEquipment before adding, because
 * Dictionary.Add throws on a duplicate key. Costume and model swaps lift slot nodes out of a
 * temporary instance, re-parent them here, remap their bones by name through m_BoneObjects, and
 * then destroy the leftover instance. Weapon-type animation clips are loaded asynchronously and
 * merged into this model's Animation component, while event keys and controller hits are forwarded
 * to the owning actor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CActorModel : MonoBehaviour
{
    // 기존 메쉬는 최대한 변경하지 않는다. 26/05/15

    public GameObject m_Shadow;
    /// <summary>
    /// Bone whose horizontal position the shadow follows in LateUpdate. Awake sets it from "Bip01
    /// Footsteps", or from "Bip01" when that is missing; it stays null if neither exists.
    /// </summary>
    Transform m_ShadowDummy;
    Animation m_Animation;

    CActor m_actor;
    /// <summary>
    /// Looks up the CActor through UI_Utill.GetComponentToParent on first use and caches it. While
    /// the lookup keeps returning null, every access searches again.
    /// </summary>
    public CActor Actor
    {
        get
        {
            if (null == m_actor)
            {
                m_actor = UI_Utill.GetComponentToParent<CActor>(this.gameObject);
            }
            return m_actor;
        }
    }

    /// <summary>
    /// Null when the owning actor is not a CAlly. DetachCostume and DetachCostumeAsync read
    /// Ally.Status, so they need an ally owner.
    /// </summary>
    public CAlly Ally
    {
        get
        {
            return Actor as CAlly;
        }
    }


    // 전투 캐릭터 관련
    public DummObjects m_Dummys = new DummObjects();
    /// <summary>
    /// Slot to the mesh or weapon object currently occupying it. Awake seeds helmet, face and body
    /// from the prefab's children; attach and destroy calls keep the entries in step with the
    /// hierarchy.
    /// </summary>
    protected Dictionary<MeshSlot, GameObject> m_EquipmentMeshs = new Dictionary<MeshSlot, GameObject>();
    /// <summary>
    /// Bone name to bone transform for this model's skeleton under "foot_dummy". It is built lazily
    /// by InitBoneMeshs on the first AddSkinnedMeshTo call and is used to retarget costume meshes.
    /// </summary>
    protected Dictionary<string, Transform> m_BoneObjects = new Dictionary<string, Transform>();


    /// <summary>
    /// Fetches the Animation component lazily and sets BasedOnRenderers culling, so the animation
    /// is not updated while none of the model's renderers are visible. It logs an error when the
    /// component is missing.
    /// </summary>
    public Animation Animation
    {
        get
        {
            if (null == m_Animation)
            {
                m_Animation = GetComponent<Animation>();
                if (m_Animation != null)
                {
                    m_Animation.cullingType = AnimationCullingType.BasedOnRenderers;
                }
                else
                {
                    A2X.LogError("m_Animation == null!!!");
                }
            }
            return m_Animation;
        }
    }

    /// <summary>
    /// Synchronous creation path. It instantiates the prefab, names it "model", optionally parents
    /// it, adds this component and collects the dummies. It returns null when the resource cannot
    /// be instantiated.
    /// </summary>
    public static CActorModel CreateActorModel(string id, GameObject parent = null)
    {
        GameObject obj = ResourceDB.CreateInstance(id, Vector3.zero, Quaternion.identity, null);
        if (null == obj)
        {
            A2X.Log("Can't find resoure : " + id);
            return null;
        }

        obj.name = "model";
        if (null != parent)
        {
            obj.transform.parent = parent.transform;
        }

        // The local position and rotation are reset to place the model on its parent.
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        CActorModel actor = obj.AddComponent<CActorModel>();
        actor.m_Dummys.FindDummysInObject(actor.transform);
        return actor;
    }




    //-----------------------------------------------------------------------------
    protected virtual void Awake()
    {
        // The order matters. Dummies are collected first, then every active renderer goes onto the
        // "Character" layer, then the helmet, face and body children are registered as the default
        // meshes.
        m_Dummys.FindDummysInObject(this.transform);
        InitRenderObject();
        InitDefalutMesh();
        // An optional direct child named "Shadow" becomes the shadow object and is forced onto the
        // "Character" layer.
        Transform shadow = gameObject.transform.FindChild("Shadow");
        if (null != shadow)
        {
            m_Shadow = shadow.gameObject;
            m_Shadow.layer = LayerMask.NameToLayer("Character");
        }

        // Prefers the footsteps bone for the shadow anchor and falls back to the skeleton root.
        GameObject dummy = UI_Utill.findGameObjectRecursively(gameObject, "Bip01 Footsteps");
        if (null == dummy)
        {
            dummy = UI_Utill.findGameObjectRecursively(gameObject, "Bip01");
        }
        if (null != dummy)
        {
            m_ShadowDummy = dummy.transform;
        }

        m_Animation = GetComponent<Animation>();
        m_Animation.cullingType = AnimationCullingType.BasedOnRenderers;
    }

    /// <summary>
    /// Runs after animation has been applied for the frame, so it reads the bone's animated
    /// position. Example: bone at (2, 1.5, 3) and shadow at y 0 moves the shadow to (2, 0, 3).
    /// Unity's implicit bool on the two references also rejects destroyed objects.
    /// </summary>
    void LateUpdate()
    {
        // 캐릭터 높이에 따라 그림자 위치가 변하 않도록 y 를 고정시킨다.
        if (IsFollowShadow && m_ShadowDummy && m_Shadow)
        {
            Vector3 p = m_ShadowDummy.position;
            p.y = m_Shadow.transform.position.y;
            m_Shadow.transform.position = p;
        }
    }

    public void InitRenderObject()
    {
        ChangeLayer("Character");
    }

    /// <summary>
    /// Applies the layer to every active renderer under this model. Each renderer also gets the
    /// shared shadow and light-probe settings from SettingRenderer.
    /// </summary>
    public void ChangeLayer(string layerName)
    {
        Renderer[] rKids = GetComponentsInChildren<Renderer>();
        for (int iRend = 0; iRend < rKids.Length; iRend++)
        {
            rKids[iRend].gameObject.layer = LayerMask.NameToLayer(layerName);
            SettingRenderer(rKids[iRend]);
        }
    }

    /// <summary>
    /// Sets the renderer.
    /// </summary>
    /// <param name="obj">Object.</param>
    public static void SettingRenderer(GameObject obj)
    {
        // Uses the object's own renderer first, and otherwise the first active renderer found
        // among its children.
        Renderer renderer = obj.GetComponent<Renderer>();
        if (null == renderer)
        {
            renderer = obj.GetComponentInChildren<Renderer>();
        }
        SettingRenderer(renderer);
    }

    /// <summary>
    /// Shared by every attach path: meshes cast shadows, do not receive them, and are lit through
    /// light probes.
    /// </summary>
    public static void SettingRenderer(Renderer renderer)
    {
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        renderer.receiveShadows = false;
        renderer.useLightProbes = true;
    }

    /// <summary>
    /// Only direct children named "helmet", "face" and "body" are registered. The hair slot is
    /// never seeded here, so it exists only if something attaches it later.
    /// </summary>
    void InitDefalutMesh()
    {
        MeshSlot[] defaultMeshs = {
                      MeshSlot.Helmet ,
                      MeshSlot.Face,
                      MeshSlot.Body };

        foreach (MeshSlot meshSlot in defaultMeshs)
        {
            string slotName = ConvertMeshSlotToSlotName(meshSlot);
            Transform meshSlt = transform.Find(slotName);
            if (null != meshSlt)
            {
                m_EquipmentMeshs.Add(meshSlot, meshSlt.gameObject);
            }
        }
    }

    /// <summary>
    /// Each time the model becomes enabled, the Animation component's enabled flag is cycled off
    /// and on. The step is skipped when no Animation is found.
    /// </summary>
    public void OnEnable()
    {
        if (Animation)
        {
            Animation.enabled = false;
            Animation.enabled = true;
        }
    }


    /// <summary>
    /// Dummy names match the slot names from ConvertMeshSlotToSlotName; for example, RWeapon looks
    /// up "rhand".
    /// </summary>
    public Transform GetDummy(string dummyName)
    {
        return m_Dummys.GetDummy(dummyName);
    }

    // 무기를 장착한다.
    public void AttachWeapon(ItemBase info)
    {
        // A non-weapon item only logs and changes nothing. Both hands are always processed, so an
        // empty prefab id for one hand clears that hand. SetAnimationClips then returns early when
        // the weapon type is unchanged.
        WeaponInfo weaponInfo = info as WeaponInfo;
        if (null == weaponInfo)
        {
            A2X.Log("WeaponInfo null !");
            return;
        }

        AttachWeapon(weaponInfo.LHandPrefab, MeshSlot.LWeapon);
        AttachWeapon(weaponInfo.RHandPrefab, MeshSlot.RWeapon);

        // 애니메이션
        SetAnimationClips(weaponInfo.Type);
    }

    public void AttachWeapon(string weaponID, MeshSlot hand)
    {
        // An empty id means "no weapon in this hand", so the slot is cleared. A failed
        // instantiation leaves the current weapon in place.
        if (string.IsNullOrEmpty(weaponID))
        {
            DestroyedEquipment(hand);
            return;
        }

        GameObject wepObj = ResourceDB.CreateInstance(weaponID);
        if (null == wepObj)
        {
            return;
        }

        AttachWeapon(wepObj, hand); ;
    }

    /// <summary>
    /// The old occupant is removed before the null check, so passing null empties the slot.
    /// </summary>
    public void AttachWeapon(GameObject weapon, MeshSlot hand)
    {
        // 기존 슬롯에 무기가 있다면 제거한다.
        if (m_EquipmentMeshs.ContainsKey(hand))
        {
            DestroyedEquipment(hand);
        }

        if (null == weapon)
        {
            A2X.Log("AttachWeapon : weapon==null");
            return;
        }

        string slotName = ConvertMeshSlotToSlotName(hand);
        Transform slot = GetDummy(slotName);

        // The weapon is renamed to the slot name (for example "rhand") and snapped onto the hand
        // dummy with identity local position, rotation and scale.
        weapon.name = slotName;
        weapon.transform.parent = slot;
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        weapon.transform.localScale = Vector3.one;
        UI_Utill.ChangeLayerMask(weapon, "Character");
        SettingRenderer(weapon);
        // Registered last, so DestroyedEquipment and SetWeaponVisible can find the weapon by slot
        // later.
        m_EquipmentMeshs.Add(hand, weapon);
    }

    /// <summary>
    /// Reads the item's level and the grade from its static weapon info, then defers to the
    /// level-and-grade overload.
    /// </summary>
    public void WeaponEffect(WeaponItem wItem)
    {
        WeaponInfo info = wItem.GetStaticInfo<WeaponInfo>();
        WeaponEffect(wItem.ItemLv, info.Grade);
    }


    // 무기 강화 상태를 이펙트로 표시한다.
    /// <summary>
    /// 무기 강화 상태를 이펙트로 표시한다.
    /// </summary>
    /// <param name="nWeaponLv"></param>
    public void WeaponEffect(int nWeaponLv, int nGrade)
    {
        // The work runs inside a DelayedCall.onFixedUpdateCall callback. All four enchant effects
        // are first turned off on both hands, then at most one is turned on.
        DelayedCall.onFixedUpdateCall(() =>
        {
            Transform rhand = GetDummy("rhand");
            Transform lhand = GetDummy("lhand");

            if (rhand != null)
            {
                WeaponEffect(rhand.gameObject, "Enchant_01", false);
                WeaponEffect(rhand.gameObject, "Enchant_02", false);
                WeaponEffect(rhand.gameObject, "Enchant_03", false);
                WeaponEffect(rhand.gameObject, "Enchant_04", false);
            }

            if (lhand != null)
            {
                WeaponEffect(lhand.gameObject, "Enchant_01", false);
                WeaponEffect(lhand.gameObject, "Enchant_02", false);
                WeaponEffect(lhand.gameObject, "Enchant_03", false);
                WeaponEffect(lhand.gameObject, "Enchant_04", false);
            }

            // Effects show only from level 10. Grade 6 or higher selects Enchant_04, 4–5 selects
            // Enchant_03, 2–3 selects Enchant_02, and anything lower selects Enchant_01. Example:
            // level 12, grade 5 gives Enchant_03; level 9 leaves every effect off.
            if (10 <= nWeaponLv)
            {
                string enchantEffect = string.Empty;
                if (6 <= nGrade)
                {
                    enchantEffect = "Enchant_04";
                }
                else if (nGrade == 5 || nGrade == 4)
                {
                    enchantEffect = "Enchant_03";
                }
                else if (nGrade == 3 || nGrade == 2)
                {
                    enchantEffect = "Enchant_02";
                }
                else
                {
                    enchantEffect = "Enchant_01";
                }

                if (rhand != null)
                {
                    WeaponEffect(rhand.gameObject, enchantEffect, true);
                }

                if (lhand != null)
                {
                    WeaponEffect(lhand.gameObject, enchantEffect, true);
                }
            }

            // Reapplies this model's current layer to the whole hierarchy, so newly activated
            // effect objects render on the same layer as the character.
            UI_Utill.ChangeLayerMask(gameObject, UI_Utill.GetLayerMask(gameObject));
        });
    }

    /// <summary>
    /// Searches recursively under the hand for an object with that name. A missing effect is
    /// ignored.
    /// </summary>
    void WeaponEffect(GameObject root, string strName, bool active)
    {
        GameObject go = UI_Utill.findGameObjectRecursively(root, strName);
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    /// <summary>
    /// Synchronous counterpart of AttachCostumeAsync.
    /// </summary>
    public void AttachCostume(string id)
    {
        GameObject obj = ResourceDB.CreateInstance(id, Vector3.zero, Quaternion.identity);
        AttachCostume(obj);
    }

    /// <summary>
    /// Only the helmet and body nodes are taken from the costume, so the current face stays. The
    /// rest of the costume instance is destroyed; the moved nodes survive because they have already
    /// been re-parented.
    /// </summary>
    public virtual void AttachCostume(GameObject costume)
    {
        AttachModel(costume, MeshSlot.Helmet, MeshSlot.Body);
        Object.Destroy(costume);
    }

    /// <summary>
    /// For each slot, the direct child with the slot's name is moved under this model and replaces
    /// the old mesh, then its bones are remapped onto this skeleton. Slots the model lacks are
    /// skipped, so their current meshes remain.
    /// </summary>
    public void AttachModel(GameObject model, params MeshSlot[] slots)
    {
        for (int i = 0; i < slots.Length; ++i)
        {
            MeshSlot slot = slots[i];
            string slotName = ConvertMeshSlotToSlotName(slot);
            Transform slotNodeInModel = model.transform.Find(slotName);
            if (null == slotNodeInModel) continue;

            slotNodeInModel.transform.parent = transform;
            slotNodeInModel.transform.localScale = Vector3.one;
            slotNodeInModel.transform.localPosition = Vector3.zero;

            DestroyedEquipment(slot);
            m_EquipmentMeshs.Add(slot, slotNodeInModel.gameObject);
            AddSkinnedMeshTo(slotNodeInModel.gameObject);
        }
    }


    /// <summary>
    /// Restores the default look by rebuilding helmet, face and body from the ally's base model,
    /// which is found through its status ID.
    /// </summary>
    public virtual void DetachCostume(CFeature feature = null)
    {
        string id = Ally.Status.ID;
        ChangeActorModel(id);
    }

    public void ChangeActorModel(string id)
    {
        // Resolves the character's model prefab from AllyCharacterInfo, takes its helmet, face and
        // body nodes, and discards the remainder.
        AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(id);
        GameObject obj = ResourceDB.CreateInstance(info.Model, Vector3.zero, Quaternion.identity);
        AttachModel(obj, MeshSlot.Helmet, MeshSlot.Face, MeshSlot.Body);
        Object.Destroy(obj);
    }



    /// <summary>
    /// Returns null when the slot has never been filled or has been cleared.
    /// </summary>
    public GameObject GetEquipMesh(MeshSlot slot)
    {
        if (!m_EquipmentMeshs.ContainsKey(slot))
            return null;

        return m_EquipmentMeshs[slot];
    }

    /// <summary>
    /// Uses DestroyImmediate so the old object is already gone when a replacement is parented under
    /// the same name in the same frame. The key is removed even when the stored object was already
    /// destroyed.
    /// </summary>
    public void DestroyedEquipment(MeshSlot slot)
    {
        if (!m_EquipmentMeshs.ContainsKey(slot))
            return;

        if (m_EquipmentMeshs[slot] != null)
        {
            Object.DestroyImmediate(m_EquipmentMeshs[slot]);
        }

        m_EquipmentMeshs.Remove(slot);
    }

    /// <summary>
    /// These names serve both as child node names in model prefabs and as dummy names for weapons.
    /// Unmapped slots return an empty string.
    /// </summary>
    public static string ConvertMeshSlotToSlotName(MeshSlot slot)
    {
        switch (slot)
        {
            case MeshSlot.Helmet:
                {
                    return "helmet";
                }
            case MeshSlot.Hair:
                {
                    return "hair";
                }
            case MeshSlot.Face:
                {
                    return "face";
                }
            case MeshSlot.Body:
                {
                    return "body";
                }
            case MeshSlot.Hand:
                {
                    return "hand";
                }
            case MeshSlot.Pants:
                {
                    return "pants";
                }
            case MeshSlot.Foot:
                {
                    return "foot";
                }
            case MeshSlot.LWeapon:
                {
                    return "lhand";
                }
            case MeshSlot.RWeapon:
                {
                    return "rhand";
                }

            default:
                {
                    return string.Empty;
                }
        }
    }



    /// <summary>
    /// Does nothing when the slot is empty; otherwise it colours the slot's mesh.
    /// </summary>
    public void ChangeMeshColor(MeshSlot meshSlot, Color clr)
    {
        if (!m_EquipmentMeshs.ContainsKey(meshSlot))
        {
            return;
        }
        ChangeMeshColor(m_EquipmentMeshs[meshSlot], clr);
    }

    /// <summary>
    /// Sets the "_SkinColor" shader property on every skinned renderer, including inactive ones.
    /// Renderer.material gives each renderer its own material instance, so other models sharing the
    /// asset are unaffected.
    /// </summary>
    public void ChangeMeshColor(GameObject mesh, Color clr)
    {
        if (null == mesh)
        {
            return;
        }

        SkinnedMeshRenderer[] renderer = mesh.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (var rend in renderer)
        {
            rend.GetComponent<Renderer>().material.SetColor("_SkinColor", new Color(clr.r, clr.g, clr.b, clr.a));
        }
    }

    /// <summary>
    /// Changes only the alpha of the main material colour on each skinned renderer, inactive ones
    /// included. SwitchHelmet uses it to reset alpha to 1 on its instant path.
    /// </summary>
    public void ChangeMeshAlpha(GameObject mesh, float alpha)
    {
        if (null == mesh)
        {
            return;
        }

        SkinnedMeshRenderer[] renderer = mesh.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (var rend in renderer)
        {
            Color cClr = rend.GetComponent<Renderer>().material.color;
            cClr.a = alpha;
            rend.GetComponent<Renderer>().material.color = cClr;
        }

    }






    /// <summary>
    /// Skin colour covers both the body and the face meshes.
    /// </summary>
    public virtual void ChangeBodyColor(Color bodyColor)
    {
        ChangeMeshColor(MeshSlot.Body, bodyColor);
        ChangeMeshColor(MeshSlot.Face, bodyColor);
    }

    /// <summary>
    /// Hair colour also tints the helmet mesh. The hair mesh is tinted only when that slot exists.
    /// </summary>
    public virtual void ChangeHairColor(Color hairColor)
    {
        ChangeMeshColor(MeshSlot.Helmet, hairColor);
        if (!m_EquipmentMeshs.ContainsKey(MeshSlot.Hair))
        {
            return;
        }
        ChangeMeshColor(MeshSlot.Hair, hairColor);
    }


    /// <summary>
    /// Retargets each skinned renderer's bones onto this model's skeleton by matching names.
    /// Example: a costume bone called "Spine" is swapped for this model's "Spine" transform.
    /// Renderers whose root bone has no match are left untouched.
    /// </summary>
    protected void AddSkinnedMeshTo(GameObject targetObject)
    {
        // The bone map is built only once, so bones added to the skeleton afterwards are not
        // found.
        if (m_BoneObjects.Count <= 0)
        {
            InitBoneMeshs();
        }


        SkinnedMeshRenderer[] targetRenderers = targetObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        foreach (SkinnedMeshRenderer targetRenderer in targetRenderers)
        {
            List<Transform> newBones = new List<Transform>();
            // Unmatched or null bones are stored as null rather than dropped, because bone weights
            // refer to bones by index and the array must keep its length and order.
            for (int j = 0; j < targetRenderer.bones.Length; ++j)
            {
                if (targetRenderer.bones[j] == null)
                {
                    newBones.Add(null);
                    A2X.Log("targetRenderer.bones[j] == null" + j);
                    continue;
                }

                if (!m_BoneObjects.ContainsKey(targetRenderer.bones[j].name))
                {
                    newBones.Add(null);
                    A2X.Log("have not bone : " + targetRenderer.bones[j].name);
                    continue;
                }

                newBones.Add(m_BoneObjects[targetRenderer.bones[j].name]);
            }
            // A missing root bone skips the whole renderer before its bones array is replaced.
            if (!m_BoneObjects.ContainsKey(targetRenderer.rootBone.name))
            {
                A2X.LogError("targetRenderer.rootBone.name " + targetRenderer.rootBone.name);
                continue;
            }

            targetRenderer.rootBone = m_BoneObjects[targetRenderer.rootBone.name];
            targetRenderer.bones = newBones.ToArray();
            SetSkinnedMesh(targetRenderer);
        }
    }

    /// <summary>
    /// Also turns off updateWhenOffscreen, so the bounds are not recomputed while the mesh is off
    /// screen.
    /// </summary>
    protected void SetSkinnedMesh(SkinnedMeshRenderer smr)
    {
        smr.gameObject.layer = LayerMask.NameToLayer("Character");
        SettingRenderer(smr);
        smr.updateWhenOffscreen = false;
    }

    /// <summary>
    /// The skeleton root is the direct child "foot_dummy", and the map is cleared before it is
    /// rebuilt.
    /// </summary>
    protected void InitBoneMeshs()
    {
        Transform boneMesh = transform.Find("foot_dummy");
        m_BoneObjects.Clear();
        InitBoneMeshs(boneMesh);
    }

    /// <summary>
    /// Depth-first walk. Nodes whose names contain "_dummy" or "camera" are skipped together with
    /// their whole subtree. Bone names must be unique, since Dictionary.Add throws on a repeated
    /// name.
    /// </summary>
    protected void InitBoneMeshs(Transform boneMesh)
    {
        int cCount = boneMesh.childCount;
        for (int iBone = 0; iBone < cCount; iBone++)
        {
            Transform cTrans = boneMesh.GetChild(iBone);
            if (cTrans.name.Contains("_dummy") || cTrans.name.Contains("camera"))
                continue;

            m_BoneObjects.Add(cTrans.name, cTrans);
            if (cTrans.childCount > 0)
                InitBoneMeshs(cTrans);
        }
    }


    /// <summary>
    /// Only toggles active state; the weapons stay registered and attached.
    /// </summary>
    public void SetWeaponVisible(bool active)
    {
        if (m_EquipmentMeshs.ContainsKey(MeshSlot.LWeapon))
        {
            m_EquipmentMeshs[MeshSlot.LWeapon].SetActive(active);
        }
        if (m_EquipmentMeshs.ContainsKey(MeshSlot.RWeapon))
        {
            m_EquipmentMeshs[MeshSlot.RWeapon].SetActive(active);
        }
    }

    /// <summary>
    /// true : 헬멧 on + 머리 off color false : 헬멧 off + 머리 on
    /// </summary>
    /// <param name="isEquip"> </param>
    public void SwitchHelmet(bool isEquip, Color color, bool alphaAni=false)
    {
        // Without a helmet entry nothing changes, not even the hair.
        if (!m_EquipmentMeshs.ContainsKey(MeshSlot.Helmet))
        {
            return;
        }

        // The model's current layer is captured once and applied to whichever meshes are switched.
        int layerMask = UI_Utill.GetLayerMask(gameObject);

        // Instant path, used when no animation is asked for or the object itself is inactive. The
        // helmet takes isEquip and the hair takes its opposite; both are tinted and set back to
        // full alpha, which undoes any earlier partial fade.
        if(!alphaAni || !gameObject.activeSelf)
        {
            if (m_EquipmentMeshs.ContainsKey(MeshSlot.Helmet) && m_EquipmentMeshs[MeshSlot.Helmet] != null)
            {
                m_EquipmentMeshs[MeshSlot.Helmet].SetActive(isEquip);
                UI_Utill.ChangeLayerMask(m_EquipmentMeshs[MeshSlot.Helmet], layerMask);
                ChangeMeshColor(m_EquipmentMeshs[MeshSlot.Helmet], color);
                ChangeMeshAlpha(m_EquipmentMeshs[MeshSlot.Helmet], 1);
            }

            if (m_EquipmentMeshs.ContainsKey(MeshSlot.Hair) && m_EquipmentMeshs[MeshSlot.Hair] != null)
            {
                m_EquipmentMeshs[MeshSlot.Hair].SetActive(!isEquip);
                UI_Utill.ChangeLayerMask(m_EquipmentMeshs[MeshSlot.Hair], layerMask);
                ChangeMeshColor(m_EquipmentMeshs[MeshSlot.Hair], color);
                ChangeMeshAlpha(m_EquipmentMeshs[MeshSlot.Hair], 1);
            }
        }
        else
        {
            // Animated path: onSlot is the mesh being shown and hideSlot the one being hidden. For
            // example, isEquip false shows the hair and hides the helmet.
            var onSlot = MeshSlot.Helmet;
            var hideSlot = MeshSlot.Hair;

            if (!isEquip)
            {
                onSlot = MeshSlot.Hair;
                hideSlot = MeshSlot.Helmet;
            }

            // The shown mesh fades from 0 to 1 over 0.3 s. The hidden mesh fades from 1 to 0 and
            // is deactivated once the same time has passed.
            float aniTime = 0.3f;

            if (m_EquipmentMeshs.ContainsKey(onSlot))
            {
                m_EquipmentMeshs[onSlot].SetActive(true);
                UI_Tweener.TweenAlphaRenderer<SkinnedMeshRenderer>(m_EquipmentMeshs[onSlot], aniTime, 0f, 1f);
                UI_Utill.ChangeLayerMask(m_EquipmentMeshs[onSlot], layerMask);
            }
            if(m_EquipmentMeshs.ContainsKey(hideSlot))
            {
                UI_Tweener.TweenAlphaRenderer<SkinnedMeshRenderer>(m_EquipmentMeshs[hideSlot], aniTime, 1f, 0f);
                // The lambda captures hideSlot and reads the dictionary only when it fires.
                DelayedCall.delayCall(aniTime, () => { m_EquipmentMeshs[hideSlot].SetActive(false); });
            }

            // Only the mesh being shown is tinted.
            if (m_EquipmentMeshs.ContainsKey(onSlot))
            {
                ChangeMeshColor(m_EquipmentMeshs[onSlot], color);
            }
        }
    }

    /// <summary>
    /// Event keys reaching the model object are passed straight to the owning actor.
    /// </summary>
    public virtual void On_EventKey_RUN(string key)
    {
        Actor.On_EventKey_RUN(key);
    }

    public virtual void On_EventKey(string key)
    {
        Actor.On_EventKey(key);
    }



    /// <summary>
    /// Unity calls this when a CharacterController on this object hits something. The hit is
    /// forwarded only when the owning actor is a CPlayer.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (Actor is CPlayer)
        {
            (Actor as CPlayer).OnControllerColliderHit(hit);
        }
    }


    /// <summary>
    /// Remembers the last weapon animation type. Calling again with the same type returns early
    /// without invoking onLoad.
    /// </summary>
    protected string m_animationType = string.Empty;
    public virtual void SetAnimationClips(string animType, System.Action<bool> onLoad = null)
    {
        if (m_animationType == animType)
        {
            return;
        }
        // The type is recorded before the asynchronous load starts, so a repeat call with the same
        // type returns early while the load is still running and after it has failed. The prefab
        // name is the type plus "_Animation"; for example, "X" loads "X_Animation".
        m_animationType = animType;

        animType += "_Animation";


        // 돌격, 공격같은 애니메이션은 무기 별로 달라진다. : 이제 컴포넌트를 변경하지 않는다.


        // 스킬 애니메이션 새로 추가해야하는 애니메이션
        AddAnimationClip(animType, onLoad);
    }

    /// <summary>
    /// Loads the prefab asynchronously and copies each of its clips into this model's Animation
    /// under the same state name, replacing any clip with that name. onLoad receives true on
    /// success and false when the prefab or its Animation is missing.
    /// </summary>
    public void AddAnimationClip(string path, System.Action<bool> onLoad = null)
    {
        ResourceDB.GetPrefabAsync(path, (go) =>
        {
            if (null != go)
            {
                Animation animation = go.GetComponent<Animation>();
                if (animation != null)
                {
                    foreach (AnimationState state in animation)
                    {
                        AnimationClip clip = state.clip;

                        if (null != Animation)
                        {
                            if (null != Animation.GetClip(state.name))
                            {
                                Animation.RemoveClip(state.name);
                            }

                            Animation.AddClip(clip, state.name);
                        }
                        else
                        {
                            A2X.LogError("Animation == null !!!! : " + gameObject.name);
                        }
                    }

                    if (null != onLoad)
                    {
                        onLoad(true);
                    }
                    return;
                }
                else
                {
                    A2X.LogError(path + " anim clips not found!");
                }
            }
            else
            {
                A2X.LogError(path + " anim object not found!");
            }


            if (null != onLoad)
            {
                onLoad(false);
            }
        }, true);
    }












    // 여러 캐릭터를 비동기로 동시에 로드하기 위해 추가했다.(2017.07.03)
    //여러캐릭터가 한꺼번에 생성될 때 CreateInstance()만 최대한 이른 시간에 호출하면서 instance 만을 즉시 반환해 준다면  작업 결과는 예측 하기 어렵다.
    // 리소스로 부터 instance 생성을 요청만 하고 바로 반환한다. instance 는 언제든 실제 생성될 수 있다
    //이문제는 이 CreateActorModelAsync 를 사용하는 쪽에서 CreateInstanceAsync 를 사용하도록 변경하여 해결했다.
    public static void CreateActorModelAsync(string id, System.Action<CActorModel> onLoad, GameObject parent = null)
    {
        // Asynchronous counterpart of CreateActorModel that also hides the "Indicate" child. On
        // failure it calls onLoad(null), so onLoad must not be null.
        ResourceDB.CreateInstanceAsync(id, (obj) =>
        {
            if (null == obj)
            {
                A2X.Log("Can't find resoure : " + id);
                onLoad(null);
                return;
            }

            obj.name = "model";

            // 지시 아이콘은 최초에 보이지 않도록
            Transform ti = obj.transform.FindChild("Indicate");
            if (null != ti)
            {
                ti.gameObject.SetActive(false);
            }

            if (null != parent)
            {
                obj.transform.parent = parent.transform;
            }

            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            CActorModel actor = obj.AddComponent<CActorModel>();
            actor.m_Dummys.FindDummysInObject(actor.transform);

            onLoad(actor);
        });
    }



    public void AttachCostumeAsync(string id, System.Action asyncOnLoad)
    {
        // asyncOnLoad is called after the costume is attached. A null result makes AttachCostume throw.
        ResourceDB.CreateInstanceAsync(id, (obj) =>
        {
            AttachCostume(obj);
            if (null != asyncOnLoad)
            {
                asyncOnLoad();
            }
        });
    }

    /// <summary>
    /// Asynchronous counterpart of DetachCostume; it rebuilds from the ally's base model.
    /// </summary>
    public virtual void DetachCostumeAsync(CFeature feature, System.Action onAsyncLoad)
    {
        string id = Ally.Status.ID;
        ChangeActorModelAsync(id, onAsyncLoad);
    }


    /// <summary>
    /// onAsyncLoad is invoked without a null check, so callers must pass a callback.
    /// </summary>
    public void ChangeActorModelAsync(string id, System.Action onAsyncLoad)
    {
        AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(id);
        ResourceDB.CreateInstanceAsync(info.Model, (obj) =>
         {
             AttachModel(obj, MeshSlot.Helmet, MeshSlot.Face, MeshSlot.Body);
             Object.Destroy(obj);
             onAsyncLoad();
         });
    }



    /// <summary>
    /// Read each LateUpdate; when false, the shadow keeps its own position.
    /// </summary>
    public bool IsFollowShadow = true;
}
