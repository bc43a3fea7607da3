/*
 * Builds the list of asset ids a lobby user needs and preloads the combined set for all registered
 * users. The constructor reads the user's status and feature values from the loading JSON, picks
 * the ally being shown when the viewer differs from the user's character id, and, if isCharUpdate
 * is true, adds the instance to the static LoadingUserInfoList. TotalCachingList then merges every
 * registered user's GetAssetList output with three shared ids into a unique set and passes it to
 * CachingList. That coroutine finishes only after CachingList's completion callback runs, so users
 * must be constructed with isCharUpdate set before it is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

public class LobbyUserLoadingInfo : AsyncActorLoader
{
    public            string               usn;
    public    CStatus             status        = new CStatus();
    public    CFeature            feature       = new CFeature();
    public      JsonData      loadingInfo;
    public       AccountInfo   acInfo;

    public string loadingState = "ready";
    
    public string viewAllyID;
    public string viewAllyWeaponID;
    public string viewAllyCostumeID;

    public LobbyUserLoadingInfo(string _usn, JsonData _loadingInfo, bool isCharUpdate)
    {
        this.usn = _usn;
		this.loadingInfo = _loadingInfo;
		this.acInfo = ActorManager.SettingOtherHero(ref this.status, ref this.feature, this.loadingInfo);

        string viewer = loadingInfo.GetString("viewer");
        // The ally lookup runs only when the viewer id differs from the user's CHARID; otherwise
        // all three view fields stay null and GetAssetList skips the ally block.
        if (this.status.CHARID != viewer)
		{
            JsonData allys  = null;
            JsonData ally   = null; 

            if(loadingInfo.ContainsKey("allys"))
            { 
                allys = loadingInfo.GetObject("allys");
            }

            if(loadingInfo.ContainsKey("ally"))
            {
                ally = loadingInfo.GetObject("ally");
            }

            // A single "ally" object takes precedence, and the "allys" list is searched only when
            // it is absent.
            if(ally == null && allys != null)
            {
                // Find returns null when no entry's item_id equals the viewer, which leaves the
                // view fields unset.
                ally = (JsonData)allys.ListData.Find(info => (info as JsonData).GetString("item_id") == viewer);
            }

            if(ally != null)
            {
                this.viewAllyID = ally.GetString("id");
                JsonData appearance = ally.GetObject("appearance");

                if(appearance != null)
                {
                    JsonData weapon = appearance.GetObject("weapon");
                    this.viewAllyWeaponID = weapon.GetString("id");

                    JsonData costume = appearance.GetObject("costume");
                    this.viewAllyCostumeID = costume.GetString("id");
                }
            }
		}
        if(isCharUpdate)
        {
            LoadingUserInfoList.Add(this);
        }

    }

    /// <summary>
    /// Shared by all instances; in this class entries are only added, by the constructor, and read
    /// by TotalCachingList.
    /// </summary>
    public static List<LobbyUserLoadingInfo> LoadingUserInfoList = new List<LobbyUserLoadingInfo>();

    public override List<string> GetAssetList()
    {
        List<string> idList = new List<string>();

        HeroInfo heroInfo = HeroData.GetDataByJob(this.status.JOB);

        string ID = null;

        // face
        ID = this.feature.FaceType + CAlly.GetGenderPostFix(this.feature.Gender);
        // The face id is FaceType with the gender suffix appended, so FaceType "F1" with suffix S
        // becomes "F1" followed by S; hair uses the same scheme.
        idList.Add(ID);

        // hair
        ID = this.feature.HairStyle + CAlly.GetGenderPostFix(this.feature.Gender);
        idList.Add(ID);

        if(!StringExtension.IsNullOrEmpty(this.viewAllyID))
        {
            idList.Add(this.viewAllyID);

            //무기.
            if(!StringExtension.IsNullOrEmpty(this.viewAllyWeaponID))
            {
                idList.Add(this.viewAllyWeaponID);
            }
            //코스튬
            if(!StringExtension.IsNullOrEmpty(this.viewAllyCostumeID))
            {
                // The ally's costume model is resolved with this user's gender, not a gender read
                // from the ally data.
                string cosModelId = CostumeData.CostumeModelId(this.viewAllyCostumeID, this.feature.Gender);
                if(!StringExtension.IsNullOrEmpty(cosModelId))
                {
                    idList.Add(cosModelId);
                }
                else
                {
                    A2X.LogError("cosModelId == null");
                }
            }
        }
        

        //weapon
        WeaponInfo weapon = null;
        // An explicit weapon id wins; otherwise the hero job's base weapon model is used.
        if (!StringExtension.IsNullOrEmpty(this.feature.WeaponId))
        {
            weapon = WeaponData.GetData(this.feature.WeaponId);
        }
        else //baseModel
        {
            EquipItemBase data = heroInfo.GetBaseModel(EquipSlot.Weapon.ToString());
            weapon = GameData_EX<WeaponData,WeaponInfo>.GetData(data.Model);
        }

        // When no weapon info is found, the animation and hand prefabs are skipped entirely.
        if( weapon != null )
        {
            // Weapon Animation
            ID = weapon.Type + "_Animation";
            // For example, weapon Type "Sword" yields "Sword_Animation".
            idList.Add(ID);

            //left prefab
            if ( StringExtension.IsNullOrEmpty(weapon.LHandPrefab ) == false )
            {
                idList.Add(weapon.LHandPrefab);
            }
            //right prefab
            if ( StringExtension.IsNullOrEmpty(weapon.RHandPrefab) == false  )
            {
                idList.Add(weapon.RHandPrefab);
            }
        }
        
        //armor
        Dictionary<EquipSlot,string> armorIds = this.feature.ArmorIds;

        foreach(var pair in armorIds)
        {
            string armorId = pair.Value;
            EquipSlot slot = pair.Key;

            // An empty armor slot falls back to the job's base model for the matching mesh slot.
            if(StringExtension.IsNullOrEmpty(armorId) == false)
            {
                ArmorInfo info = ArmorData.GetData(armorId);
                if( info != null )
                {
                    string modelId = info.Model + CAlly.GetGenderPostFix(this.feature.Gender);
                    idList.Add(modelId);
                }
            }
            else
            {
                MeshSlot meshSlot = CAlly.ConvertEquipSlotToMeshSlot(slot);
                // These mesh slots get no fallback model, so an empty helmet, hand or foot slot
                // adds no id.
                if(meshSlot == MeshSlot.None
                    || meshSlot == MeshSlot.Helmet
                    || meshSlot == MeshSlot.Hand
                    || meshSlot == MeshSlot.Foot
                )
                {
                    continue;
                }

                EquipItemBase baseData = heroInfo.GetBaseModel(meshSlot.ToString());
                string modelId = baseData.Model + CAlly.GetGenderPostFix(this.feature.Gender);
                idList.Add(modelId);
            }
        }
        // costume
        if(!StringExtension.IsNullOrEmpty(this.feature.CostumeID))
        {
            string cosModelId = CostumeData.CostumeModelId(this.feature.CostumeID,this.feature.Gender);
            if(!StringExtension.IsNullOrEmpty(cosModelId))
            {
                idList.Add(cosModelId);
            }
            else
            {
                A2X.LogError("cosModelId == null");
            }
        }

        // The list can contain duplicates, for example the same costume model for the user and the
        // viewed ally; TotalCachingList removes them.
        return idList;
    }

    public static IEnumerator TotalCachingList(Action<float> onProgress = null)
    {
        TimeChecker t1 = TimeChecker.Get("TotalCachingList make list start");
        HashSet<string> resources = new HashSet<string>();

        // 일단 다른 플레이어에서 전부 사용하는 것들.
        resources.Add("Base_W");  // 공용 스왑용 시스템
        resources.Add("Base_M");  // 공용 스왑용 시스템
        resources.Add("Emo_Animation");  // 이모션 애니매이션
        
        for (int i = 0; i < LoadingUserInfoList.Count; i++)
        {
            for(int j = 0; j < LoadingUserInfoList[i].GetAssetList().Count; j++)
            {
                string id = LoadingUserInfoList[i].GetAssetList()[j];
                // Null or empty ids are skipped; the HashSet keeps only one copy of ids shared
                // across users.
                if(StringExtension.IsNullOrEmpty(id))
                {
                    continue;
                }

                if(resources.Contains(id))
                {
                    continue;
                }

                resources.Add(id);
            }
        }
        A2X.LogWarning("TotalUnique caching List : " + resources.Count);
        t1.Print("TotalCachingList make list end");

        bool isLoad = false;
        TimeChecker t2 = TimeChecker.Get("Caching start");
        // The completion callback sets isLoad, and progress values are forwarded only when a
        // handler was supplied.
        CachingList( resources.ToList(), () => isLoad = true, (float fValue) => { if (onProgress != null) onProgress(fValue); });
        t2.Print("Caching end");

        //caching 다될 때까지 기다림
        while( isLoad == false )
        {
            // The loop yields one frame at a time until the completion callback runs; if it never
            // runs, the coroutine never ends.
            yield return null;
        }
    }
}
