/*
 * Builds and dresses a hero's visible model. The static creators instantiate a base prefab chosen
 * by gender, parent it at the origin and add this component, whose Awake caches the child named
 * "base". Armor is attached per slot by instantiating a prefab, keeping only the child named for
 * that slot, moving it under this model, recording it in m_EquipmentMeshs and destroying the rest.
 * Attaching a costume hides the base body and hair and removes the pants, hand and foot pieces.
 * Detaching it shows the base body again and re-attaches armor from a feature's ids, adding the
 * actor's gender postfix.
 */
using UnityEngine;
using System;

public class CHeroModel : CActorModel
{
	#region Serialized Field

	#endregion

	#region Private fields

    protected GameObject m_BaseBody;

	#endregion

	#region Properties

	public CHero Hero
	{
		get
		{
			return Actor as CHero;
		}
	}

	#endregion

	#region Public Method

    public static void CreateActorModelAsync( string gender, Action<GameObject> onLoad, GameObject parent = null)
    {
        // Only the first letter of the upper-cased gender picks the prefab, so "female" gives
        // "Base_F"; gender must be non-empty.
        string id = "Base_" + gender.ToUpper()[0];

        // Every step below runs inside the load callback, so parenting and adding the component
        // happen only after loading finishes.
        ResourceDB.CreateInstanceAsync(id, (go) =>
        {
            if (go == null)
            {
                A2X.LogError("Can't find resoure : " + id);
                onLoad(null);
                return;
            }

            go.name = "model";
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
    
            // The instance is created at the origin, so after parenting the local position and
            // rotation are reset to place it on the parent.
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            // Adding CHeroModel to the active instance runs its Awake, which needs a direct child
            // named "base".
            go.AddComponent<CHeroModel>();
            
            if (onLoad != null)
            {
                onLoad(go);
            }

        }, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Synchronous twin of CreateActorModelAsync; returns the new component, or null when the
    /// prefab is missing.
    /// </summary>
    public static CHeroModel CreateActorModel(string gender, GameObject parent = null)
    {
        string id = "Base_" + gender.ToUpper()[0];

        GameObject go = ResourceDB.CreateInstance(id, Vector3.zero, Quaternion.identity);
       
        if (go == null)
        {
            A2X.LogError("Can't find resoure : " + id);
            return null;
        }

        go.name = "model";
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }

        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        return go.AddComponent<CHeroModel>();
    }

    #endregion

    #region Virtual Method

    protected override void Awake()
    {
        base.Awake();

        // transform.Find returns null for a missing child, so without a "base" child this line
        // throws; the cached body is later toggled by the costume methods and recoloured by
        // ChangeBodyColor.
        m_BaseBody = transform.Find("base").gameObject;
    }

    /// <summary>
    /// The whole prefab is instantiated here; the overload below keeps only the piece for the slot.
    /// </summary>
    public void AttachModel(MeshSlot slot, string id)
    {
        GameObject go = ResourceDB.CreateInstance(id);

        if (go == null)
        {
            A2X.LogError("AttachModel : model not found!!!! : " + id);
            return;
        }
        AttachModel(slot, go);
    }

    public void AttachModel(MeshSlot slot, GameObject go)
    {
        if (go == null)
        {
            A2X.LogError("go == null");
            return;
        }

        if (m_EquipmentMeshs == null)
        {
            A2X.LogError("m_EquipmentMeshs == null");
            return;
        }

        // Any piece already in the slot is removed first, so each slot holds at most one mesh.
        if (m_EquipmentMeshs.ContainsKey(slot))
        {
            DestroyedEquipment(slot);
        }

        string slotName = ConvertMeshSlotToSlotName(slot);
        // The wanted piece must be a direct child named after the slot; other children are
        // discarded together with go.
        Transform modelTransform = go.transform.Find(slotName);
        GameObject model = modelTransform != null ? modelTransform.gameObject : null;

        if (model == null)
        {
            A2X.LogError("model == null : " + slotName);
            return;
        }

        // Reparenting must happen before DestroyImmediate on go, otherwise the piece would be
        // destroyed with its prefab root.
        model.transform.parent = transform;
        model.transform.localScale = Vector3.one;
        model.transform.localPosition = Vector3.zero;

        m_EquipmentMeshs[slot] = model;

        AddSkinnedMeshTo(model);
        // Destroys the leftover prefab shell at once, so only the moved slot piece remains in the
        // scene.
        DestroyImmediate(go);
    }

    /// <summary>
    /// Hair is only deactivated and stays in m_EquipmentMeshs, while pants, hand and foot pieces
    /// are destroyed; helmet and body pieces are left as they are.
    /// </summary>
    public override void AttachCostume(GameObject costume)
    {
        base.AttachCostume(costume);

		if(m_BaseBody)
		{
			m_BaseBody.SetActive(false);
		}

        m_EquipmentMeshs[MeshSlot.Hair].SetActive(false);
        DestroyedEquipment(MeshSlot.Pants);
        DestroyedEquipment(MeshSlot.Hand);
        DestroyedEquipment(MeshSlot.Foot);
    }

    public override void DetachCostume(CFeature feature = null)
    {
        var AttachEquip = new Action<MeshSlot, string>((slot, id) =>
        {
            // Empty or null ids are skipped, leaving that slot with whatever it already holds.
            if (!id.IsNullOrEmpty())
            {
                AttachModel(slot, id + Actor.GetGenderPostFix());
            }
        });

		if(m_BaseBody)
		{
			m_BaseBody.SetActive(true);
		}

        AttachEquip(MeshSlot.Helmet, feature.ArmorIds[EquipSlot.Armor_Helmet]);
        // Runs right after the helmet attach, using the feature's helmet flag and hair colour.
        SwitchHelmet(feature.IsHelmet, feature.HairColor, false);

        AttachEquip(MeshSlot.Body, feature.ArmorIds[EquipSlot.Armor_Body]);
        AttachEquip(MeshSlot.Hand, feature.ArmorIds[EquipSlot.Armor_Hand]);
        AttachEquip(MeshSlot.Pants, feature.ArmorIds[EquipSlot.Armor_Pants]);
        AttachEquip(MeshSlot.Foot, feature.ArmorIds[EquipSlot.Armor_Foot]);
    }

    /// <summary>
    /// For each armor slot whose mesh has an ArmorScript, ORs the two m_Check flags from every
    /// active ArmorScript's hide check for that slot, then lets that slot's script hide parts with
    /// the merged result.
    /// </summary>
    public void HideArmorMeshProcess()
    {
        // Collected once for all slots; the default GetComponentsInChildren call returns only
        // components on active objects.
        ArmorScript[] armorScripts = gameObject.GetComponentsInChildren<ArmorScript>();

        MeshSlot[] slotArray = new MeshSlot[]{
            MeshSlot.Helmet, MeshSlot.Body, MeshSlot.Hand, MeshSlot.Pants, MeshSlot.Foot
        };

        foreach (MeshSlot slot in slotArray)
        {
            if (!m_EquipmentMeshs.ContainsKey(slot))
            {
                continue;
            }

            var armorScript = m_EquipmentMeshs[slot].GetComponent<ArmorScript>();

            if (armorScript == null)
            {
                continue;
            }


            var check = new ArmorScript.HideCheck(slot);

            foreach (ArmorScript target in armorScripts)
            {
                var other = target.GetHideCheck(slot);

                if (other == null)
                {
                    continue;
                }

                // Only indices 0 and 1 of m_Check are merged.
                for (int i = 0; i < 2; i++)
                {
                    check.m_Check[i] |= other.m_Check[i];
                }
            }

            armorScript.HideObject(check);
        }
    }

    public override void ChangeBodyColor(Color bodyColor)
    {
        base.ChangeBodyColor(bodyColor);

        // Applies the same colour to the cached base body as well.
        ChangeMeshColor(m_BaseBody, bodyColor);
    }

    public void AttachModelAsync(MeshSlot slot, string id, Action<GameObject> onAsyncOnLoad)
    {
        ResourceDB.CreateInstanceAsync(id, (go) =>
        {
            // When the prefab is missing, onAsyncOnLoad is not called.
            if (go == null)
            {
                A2X.LogError("AttachModel : model not found!!!! : " + id);
                return;
            }

			// The model may have been destroyed while loading; in that case the attach is skipped,
			// but the callback still receives the instance.
			if (!UI_Utill.IsDestroyed (gameObject))
			{
				AttachModel(slot, go); 
			}

			if (onAsyncOnLoad != null)
			{
				onAsyncOnLoad(go);
			}

        });
    }

    /// <summary>
    /// Same sequence as DetachCostume: show the base body, attach the helmet and apply
    /// SwitchHelmet, then attach body, hand, pants and foot through synchronous AttachModel.
    /// </summary>
    public override void DetachCostumeAsync(CFeature feature = null, Action onAsyncLoad = null)
    {
        var AttachEquip = new Action<MeshSlot, string>((slot, id) =>
        {
            if (!id.IsNullOrEmpty())
            {
                AttachModel(slot, id + Actor.GetGenderPostFix());
            }
        });

		if(m_BaseBody)
		{
			m_BaseBody.SetActive(true);
		}
			
        AttachEquip(MeshSlot.Helmet, feature.ArmorIds[EquipSlot.Armor_Helmet]);
        SwitchHelmet(feature.IsHelmet, feature.HairColor, false);

        AttachEquip(MeshSlot.Body, feature.ArmorIds[EquipSlot.Armor_Body]);
        AttachEquip(MeshSlot.Hand, feature.ArmorIds[EquipSlot.Armor_Hand]);
        AttachEquip(MeshSlot.Pants, feature.ArmorIds[EquipSlot.Armor_Pants]);
        AttachEquip(MeshSlot.Foot, feature.ArmorIds[EquipSlot.Armor_Foot]);
    }

	#endregion
}
