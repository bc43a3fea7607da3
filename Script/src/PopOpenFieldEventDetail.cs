/*
 * Fills a popup with the field's event slot, one description line per active event, and drop
 * panels for the elite monster and portal events. Pop loads the prefab, calls SetData and raises
 * the panel depth. SetData writes the descriptions, then calls SetDropItem for each drop of an
 * elite or portal event, adding icons to the matching grid. A panel shows only when its grid
 * received icons, and it takes one of two position dummies in event order. The grids are
 * repositioned after a short delay. SetDropItem is static and builds icons from any drop entry, so
 * it does not depend on this popup's state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lists the active field events and, for elite and portal events, their possible drops.
/// </summary>
public class PopOpenFieldEventDetail : A2X_PopupBase
{
    public FreeFieldEventSlot m_EventSlot;
    public UILabel m_lblDesc1;
    public UILabel m_lblDesc2;
    public UIGrid m_eliteGrid;
    public UIGrid m_portalGrid;
    public GameObject m_eliteInfoRoot;
    public GameObject m_portalInfoRoot;
    /// <summary>
    /// Position markers for the two drop panels. SetData clears m_posDummy1 once it is used and
    /// never restores it, so each popup instance expects a single SetData call; a second call would
    /// add more icons and send every panel to the second position.
    /// </summary>
    public GameObject m_posDummy1;
    public GameObject m_posDummy2;

    /// <summary>
    /// Nothing is returned, so callers close this popup by type through UI_Utill.Destroy. The panel
    /// depth goes one above the caller, or one above the GUI root when under is null.
    /// </summary>
    public static void Pop(MonoBehaviour under, RecvFreeFieldinfo info)
    {
        PopOpenFieldEventDetail ui = A2X_UI_Base.AddUI<PopOpenFieldEventDetail>("Prefabs/In_Asset/NGUI/OpenField/PopOpenFieldEventDetail");
        ui.SetData(info);

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, ui.gameObject, 1);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, ui.gameObject, 1);
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetData(RecvFreeFieldinfo info)
    {
        // The event slot receives the whole server info, not a single event.
        m_EventSlot.SetData(info);

        // Text is cleared and both panels are hidden first, so a field with no elite or portal
        // drops shows neither panel.
        m_lblDesc1.text = string.Empty;
        m_lblDesc2.text = string.Empty;
        m_eliteInfoRoot.SetActive(false);
        m_portalInfoRoot.SetActive(false);

        for (int i = 0; i < info.events.Count; i++)
        {
            FieldEventInfo eInfo = FieldEventData.GetData(info.events[i].type);
            // Each event's Desc is a format string that takes the event percent. Every event adds
            // one line that ends in a newline, so two events give two lines and a trailing line
            // break.
            m_lblDesc1.text += string.Format(eInfo.Desc, info.events[i].percent) + "\n";
            // Elite and portal drop panels fill the first position slot in the order they appear,
            // and the next one goes to the second slot.
            if (eInfo.Type == "EliteMonster")
            {
                // The drops come from the event that GetEvent finds for this type, not from
                // info.events[i]. When none is found, the event keeps its description line but
                // gets no panel.
                RecvFreeFieldEvent rEvent = info.GetEvent(eInfo.Type);

                if (rEvent == null)
                {
                    continue;
                }

                for (int j = 0; j < rEvent.drop_items.Count; j++)
                {
                    SetDropItem(rEvent.drop_items[j], m_eliteGrid);       
                }

                // With no drops the grid gets no icons, so the panel stays hidden and frees the
                // first position for the other panel.
                if (m_eliteGrid.transform.childCount > 0)
                {
                    m_eliteInfoRoot.SetActive(true);
                }
                else
                {
                    m_eliteInfoRoot.SetActive(false);
                    continue;
                }

                if (m_posDummy1 != null)
                {
                    m_eliteInfoRoot.transform.localPosition = m_posDummy1.transform.localPosition;
                    // Setting the first position to null marks it as used, so the next panel goes
                    // to the second position.
                    m_posDummy1 = null;
                }
                else
                {
                    // Reached only when the first position was already used by the earlier panel
                    // in this loop.
                    m_eliteInfoRoot.transform.localPosition = m_posDummy2.transform.localPosition;
                }
      
            }
            else if (eInfo.Type == "Portal")
            {
                RecvFreeFieldEvent rEvent = info.GetEvent(eInfo.Type);

                if (rEvent == null)
                {
                    continue;
                }

                for (int j = 0; j < rEvent.drop_items.Count; j++)
                {
                    SetDropItem(rEvent.drop_items[j], m_portalGrid);
                }

                if (m_portalGrid.transform.childCount > 0)
                {
                    m_portalInfoRoot.SetActive(true);
                }
                else
                {
                    m_portalInfoRoot.SetActive(false);
                    continue;
                }

                if (m_posDummy1 != null)
                {
                    m_portalInfoRoot.transform.localPosition = m_posDummy1.transform.localPosition;
                    m_posDummy1 = null;
                }
                else
                {
                    m_portalInfoRoot.transform.localPosition = m_posDummy2.transform.localPosition;
                }
            }

        }

        // The grids are repositioned after a short delay so NGUI has time to register the newly
        // added children.
        DelayedCall.delayCall(0.1f, m_eliteGrid.Reposition);
        // The 0.1 second delay applies to both grids, even when a grid received no icons.
        DelayedCall.delayCall(0.1f, m_portalGrid.Reposition);
    }

    /// <summary>
    /// Adds the icons for one drop entry to the grid. Returns the item id, the type for a generic
    /// equipment entry, or the ids of the soul stones shown.
    /// </summary>
    public static string SetDropItem(RrecvFreeFieldDropItemInfo info, UIGrid grid)
    {
        // An entry with an id gets an icon for that exact item, and its default click handler is
        // turned on. An unknown type with an id only logs an error, adds no icon and still returns
        // the id.
        if (!info.id.IsNullOrEmpty())
        {
            if (info.type == "Accessory")
            {
                AccessoryInfo accessoryInfo = AccessoryData.GetData(info.id);

                GameObject accessoryIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                EquipInvenIcon equipInvenIcon = accessoryIcon.GetComponent<EquipInvenIcon>();
                equipInvenIcon.m_useDefaultClickHandler = true;
                equipInvenIcon.SetData(accessoryInfo, "Normal");
                // Equipment icons take their frame from quality and their stars from grade. The
                // red_event ribbon marks every item in this branch.
                equipInvenIcon.SetFrameSprite(info.quality);
                equipInvenIcon.SetGradeStar(info.grade);
                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                if (info.probability == 100)
                {
                    // Icon names are set so the grid sorts by name: guaranteed drops use "00x" and
                    // come before chance drops, which use "6xx" to "9xx".
                    accessoryIcon.name = "003";
                    // A guaranteed drop, one with probability exactly 100, also gets the Fix
                    // prefab as a child of its icon. Any lower probability gets no marker.
                    GameObject checkIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/Fix");
                    NGUITools.AddChild(accessoryIcon, checkIconPrefab);
                }
                else
                {
                    accessoryIcon.name = "888";
                }
            }
            else if (info.type == "Weapon")
            {
                WeaponInfo weaponInfo = WeaponData.GetData(info.id);

                GameObject accessoryIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                EquipInvenIcon equipInvenIcon = accessoryIcon.GetComponent<EquipInvenIcon>();
                equipInvenIcon.m_useDefaultClickHandler = true;
                equipInvenIcon.SetData(weaponInfo, "Normal");
                equipInvenIcon.SetFrameSprite(info.quality);
                equipInvenIcon.SetGradeStar(info.grade);
                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                if (info.probability == 100)
                {
                    // The names give this order among guaranteed drops: material "000", weapon
                    // "001", armor "002", accessory "003". Among chance drops the order is weapon
                    // "666", armor "777", accessory "888", material "889".
                    accessoryIcon.name = "001";
                    GameObject checkIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/Fix");
                    NGUITools.AddChild(accessoryIcon, checkIconPrefab);
                }
                else
                {
                    accessoryIcon.name = "666";
                }
            }
            else if (info.type == "Armor")
            {
                ArmorInfo armorInfo = ArmorData.GetData(info.id);

                GameObject accessoryIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                EquipInvenIcon equipInvenIcon = accessoryIcon.GetComponent<EquipInvenIcon>();
                equipInvenIcon.m_useDefaultClickHandler = true;
                equipInvenIcon.SetData(armorInfo, "Normal");
                equipInvenIcon.SetFrameSprite(info.quality);
                equipInvenIcon.SetGradeStar(info.grade);
                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                if (info.probability == 100)
                {
                    accessoryIcon.name = "002";
                    GameObject checkIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/Fix");
                    NGUITools.AddChild(accessoryIcon, checkIconPrefab);
                }
                else
                {
                    accessoryIcon.name = "777";
                }
            }
            else if (info.type == "Material")
            {
                // Materials are built from a prefab chosen by MaterialIcon.CreatePrefab for this
                // material. They show a count of 1 and get no grade stars.
                MaterialInfo materialInfo = MaterialData.GetData(info.id);
                GameObject accessoryIconPrefab = MaterialIcon.CreatePrefab(materialInfo);
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                MaterialIcon matIcon = accessoryIcon.GetComponent<MaterialIcon>();
                matIcon.m_useDefaultClickHandler = true;
                matIcon.SetData(materialInfo, 1);
                matIcon.SetFrameSprite(info.quality);
                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                if (info.probability == 100)
                {
                    accessoryIcon.name = "000";
                    GameObject checkIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/Fix");
                    NGUITools.AddChild(accessoryIcon, checkIconPrefab);
                }
                else
                {
                    accessoryIcon.name = "889";
                }

            }
            else
            {
                A2X.LogError("info.Type " + info.type);
            }

            return info.id;
        }
        else
        {
            // With no id, equipment shows one generic icon for its type, and it cannot be clicked.
            if (info.type == "Accessory")
            {
                // These generic icons show a shared base sprite from Common_Atlas and the grade
                // stars. They return the type string instead of an id.
                GameObject accessoryIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                EquipInvenIcon equipInvenIcon = accessoryIcon.GetComponent<EquipInvenIcon>();
                equipInvenIcon.m_useDefaultClickHandler = false;
                equipInvenIcon.SetBaseSprite("icon_accessory_all", "Common_Atlas");
                equipInvenIcon.SetGradeStar(info.grade);
                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                return info.type;
            }
            else if (info.type == "Weapon")
            {
                GameObject accessoryIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                EquipInvenIcon equipInvenIcon = accessoryIcon.GetComponent<EquipInvenIcon>();
                equipInvenIcon.m_useDefaultClickHandler = false;
                equipInvenIcon.SetBaseSprite("icon_weapon_all", "Common_Atlas");
                equipInvenIcon.SetGradeStar(info.grade);

                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                return info.type;
            }
            else if (info.type == "Armor")
            {
                GameObject accessoryIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/EquipInvenIcon");
                GameObject accessoryIcon = NGUITools.AddChild(grid.gameObject, accessoryIconPrefab);
                accessoryIcon.GetComponent<UIDragScrollView>().enabled = true;
                accessoryIcon.SetActive(true);
                EquipInvenIcon equipInvenIcon = accessoryIcon.GetComponent<EquipInvenIcon>();
                equipInvenIcon.m_useDefaultClickHandler = false;
                equipInvenIcon.SetBaseSprite("icon_armor_all", "Common_Atlas");
                equipInvenIcon.SetGradeStar(info.grade);
                BaseIcon.AddRibbone(accessoryIcon, "red_event");

                return info.type;
            }


            //확률 확인
            int probability = info.probability;


            // Any other type with no id stands for ally soul stones that match the given filters.
            List<AllyCharacterInfo> allys = new List<AllyCharacterInfo>();
            // With has_allys set, candidates come from the allies the player owns. Otherwise they
            // come from the full ally table.
            if (info.has_allys)
            {
                CAlly ally;
                for (int i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++)
                {
                    ally = PlayerAllyCharacterList.AllyCharacterList[i];
                    AllyCharacterInfo allyInfo = AllyCharacterData.GetData(ally.Status.ID);
                    // The owned-ally path keeps only usable "Elchronica" characters and never
                    // checks collabo_id.
                    if (!allyInfo.IsUsable) continue;
                    if (allyInfo.CharacterId != "Elchronica") continue;
                    // A grade of 0 and an element or class of "None" mean that filter is not
                    // applied.
                    if (info.grade != 0 && allyInfo.Grade != info.grade) continue;
                    if (info.element_id != "None" && allyInfo.ElementId != info.element_id) continue;
                    if (info.class_id != "None" && allyInfo.ClassId != info.class_id) continue;
                    // Several owned allies can map to the same table entry through Status.ID. The
                    // Contains check keeps one soul stone icon per entry, so two copies of one
                    // character give one icon.
                    if (!allys.Contains(allyInfo)) allys.Add(allyInfo);
                }
            }
            else
            {
                AllyCharacterInfo allyInfo;
                for (int i = 0; i < AllyCharacterData.InfoList.Count; i++)
                {
                    allyInfo = AllyCharacterData.InfoList[i];
                    if (!allyInfo.IsUsable) continue;

                    // A collabo id limits the list to that collaboration; without one, only
                    // "Elchronica" characters are listed.
                    if (!info.collabo_id.IsNullOrEmpty())
                    {
                        // When a collabo id is given, only characters of that collaboration pass,
                        // whatever their CharacterId.
                        if (info.collabo_id != allyInfo.CollaboId) continue;
                    }
                    else
                    {
                        if (allyInfo.CharacterId != "Elchronica") continue;
                    }

                    if (info.grade != 0 && allyInfo.Grade != info.grade) continue;
                    if (info.element_id != "None" && allyInfo.ElementId != info.element_id) continue;
                    if (info.class_id != "None" && allyInfo.ClassId != info.class_id) continue;
                    if (!allys.Contains(allyInfo)) allys.Add(allyInfo);
                }
            }
            //틀을 씌우기 위한 임시방편
            if (allys.Count == 1 && probability == 100)
            {
                MaterialInfo mInfo = SoulStoneData.GetMaterialInfo(allys[0]);

                GameObject materialIconPrefab = MaterialIcon.CreatePrefab(mInfo);
                GameObject materialIcon = NGUITools.AddChild(grid.gameObject, materialIconPrefab);
                materialIcon.name = "000";
                materialIcon.GetComponent<UIDragScrollView>().enabled = true;
                materialIcon.SetActive(true);
                MaterialIcon matIcon = materialIcon.GetComponent<MaterialIcon>();
                matIcon.m_useDefaultClickHandler = true;
                matIcon.SetData(mInfo, 1);

                GameObject checkIconPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/Fix");
                NGUITools.AddChild(materialIcon, checkIconPrefab);

                return mInfo.Id;
            }

            // Otherwise each match gets an icon named "999", with no Fix marker, ribbon or quality
            // frame. A single match below 100 percent also lands here.
            string strResult = string.Empty;

            for (int i = 0; i < allys.Count; i++)
            {
                AllyCharacterInfo allyInfo = allys[i];
                MaterialInfo mInfo = SoulStoneData.GetMaterialInfo(allys[i]);

                GameObject materialIconPrefab = MaterialIcon.CreatePrefab(mInfo);
                GameObject materialIcon = NGUITools.AddChild(grid.gameObject, materialIconPrefab);
                materialIcon.name = "999";
                materialIcon.GetComponent<UIDragScrollView>().enabled = true;
                materialIcon.SetActive(true);
                MaterialIcon matIcon = materialIcon.GetComponent<MaterialIcon>();
                matIcon.m_useDefaultClickHandler = true;
                matIcon.SetData(mInfo, 1);

                // The ids are joined with a space after each, so two matches return "id1 id2 ". No
                // matches add no icons and return an empty string.
                strResult += mInfo.Id + " ";
            }

            return strResult;

        }
    }

}
