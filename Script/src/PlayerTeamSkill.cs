/*
 * Tracks the team skills the player owns as id and level pairs, kept in a static dictionary keyed
 * by id. Each TeamSkill fetches its static definition on first use and caches it. IsUpgradible
 * compares the gold and materials needed for the next level with what the player holds.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;

public class TeamSkill
{
    //서버에서 내려오는 정보
    public string Id;
    public int Level;

    private TeamSkillInfo info;

    public TeamSkillInfo GetData()
    {
        // Caches the first lookup; if that lookup returned null, the next call tries again.
        if (info == null)
        {
            info = GameData_EX<TeamSkillData, TeamSkillInfo>.GetData(Id);
        }
        return info;
    }

    public bool isMaxLv()
    {
        return GetData().isMaxLv(Level);
    }

    public SkillLevelEffect GetLvInfo()
    {
        return GetData().GetLevelEffect(Level);
    }

    public bool IsUpgradible()
    {
        // Level 0 counts as not learned. The cost is looked up for Level+1, so a level 2 skill
        // checks the charge info of level 3.
        if (Level == 0)
        {
            return false;
        }

        if(isMaxLv())
        {
            return false;
        }

        SkillUpgradeChargeInfo chargeInfo = TeamSkillUpgradeChargeData.GetData(Level + 1);
        if (chargeInfo == null)
        {
            return false;
        }
        if (PlayerHeros.Gold < chargeInfo.Gold)
        {
            return false;
        }

        for (int i = 0; i < chargeInfo.Materials.Count; i++)
        {
            MaterialValue mat_value = chargeInfo.Materials[i];
            // The material id is lowercased for the table lookup, and the inventory is then
            // searched by the table entry's own Id. Any missing or short material fails the check.
            MaterialInfo matInfo = GameData_EX<MaterialData, MaterialInfo>.GetData(mat_value.Id.ToLower());
            InvenItem invenItem = PlayerInventory.GetItemByID(matInfo.Id);

            if (invenItem == null || invenItem.Count < mat_value.Count)
            {
                return false;
            }
        }

        return true;
    }
}

public class PlayerTeamSkillList : MonoBehaviour
{
    public static Dictionary<string, TeamSkill> TeamSKillList_Dic = new Dictionary<string, TeamSkill>();
	
    /// <summary>
    /// Expects an array of objects with "id" and "lv". The dictionary is not cleared first, so
    /// earlier entries remain and repeated ids only update the level.
    /// </summary>
    public static void Initialize(JsonData data)
    {
        int count = data.Count;

        for (int i = 0; i < count; i++)
        {
            JsonData teamInfo = data[i] as JsonData;
            string id = teamInfo.GetString("id");
            int level = teamInfo.GetInt("lv");
            AddTeamSkill(id, level);
        }
    }

    public static TeamSkill GetTeamSkill(string id)
    {
        if (!TeamSKillList_Dic.ContainsKey(id))
        {
            return null;
        }
        else
        {
            return TeamSKillList_Dic[id];
        }
    }


    public static TeamSkill GetCurrentTeamSkill()
    {
        return GetTeamSkill(PlayerHeros.TeamSkillID);
    }

    public static TeamSkill AddTeamSkill(string id, int level=1)
    {
        // For an id already present, the level is overwritten and the existing object returned. A
        // new skill primes its definition cache through GetData.
        if (TeamSKillList_Dic.ContainsKey(id))
        {
            TeamSKillList_Dic[id].Level = level;
            return TeamSKillList_Dic[id];
        }
        TeamSkill newSkill = new TeamSkill();
        newSkill.Id = id;
        newSkill.Level = level;
        newSkill.GetData();

        TeamSKillList_Dic.Add(newSkill.Id, newSkill);
        return newSkill;
    }

    public static void UpgradeSkill(JsonData data)
    {
        string id = data.GetString("id");
        int level = data.GetInt("lv");
        UpgradeSkill(id, level);
    }

    /// <summary>
    /// The id must already be registered through AddTeamSkill or Initialize.
    /// </summary>
    public static void UpgradeSkill(string id, int level)
    {
        TeamSkill skill = GetTeamSkill(id);
        skill.Level = level;
    }
}
