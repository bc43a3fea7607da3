/*
 * Builds a character record from a server JSON object. Identity, class, grade, level and
 * experience come from the top level. Looks and equipped items come from a nested "appearance"
 * object when there is one, and from the same object otherwise. An equipment slot can arrive as an
 * object, a plain string or an integer: GetItemID turns each of these shapes into an item id
 * string, while GetItemUID reads only the "item_id" of the object shape. Slots that are absent, or
 * whose value has an unhandled type, end up as empty strings.
 */
using UnityEngine;
using fastJSON;

public class CharDefault
{
    public string CharId { get; set; }
    public string HeroId { get; set; }
    
    public string Class { get; set; }
    public string Element { get; set; }
    public string Job { get; set; }
    public int Grade { get; set; }
    public int Exp { get; set; }
    public int Level { get; set; }
    
    //Default Client용.
    public string Gender { get; set; }
    public string BodyColor { get; set; }
    public string HairStyle { get; set; }
    public string HairColor { get; set; }
    
    public string FaceType { get; set; }
    public string Weapon { get; set; }
    /// <summary>
    /// Set only when "weapon" is an object holding "id"; for every other shape it keeps its default
    /// 0.
    /// </summary>
    public int WeaponLv { get; set; }
    /// <summary>
    /// Each *_UID field holds the "item_id" of an equipped item and is empty unless that slot
    /// arrived as an object.
    /// </summary>
    public string Weapon_UID { get; set; }
    public string ArmorHelmet { get; set; }
    public string ArmorHelmet_UID { get; set; }
    
    public string ArmorBody { get; set; }
    public string ArmorBody_UID { get; set; }
    public string ArmorPants { get; set; }
    public string ArmorPants_UID { get; set; }
    
    public string ArmorHand { get; set; }
    public string ArmorHand_UID { get; set; }
    
    public string ArmorFoot { get; set; }
    public string ArmorFoot_UID { get; set; }
    
    public string Accessory { get; set; }
    public string Accessory_UID { get; set; }

    public string CostumeID { get; set; }
    public string CostumeUID { get; set; }
    
    public static CharDefault Create(JsonData char_info, bool isPlayer = false)
    {
        CharDefault charDefault = new CharDefault();
        
        charDefault.CharId = char_info.GetString("char_id");
        charDefault.HeroId = char_info.GetString("hero_id");

        charDefault.Class = char_info.GetString("class_id");
        charDefault.Job = char_info.GetString("job_id");
        charDefault.Element = char_info.GetString("element_id");
        charDefault.Grade = char_info.GetInt("grade");
        charDefault.Exp = char_info.GetInt("exp");
        charDefault.Level = char_info.GetInt("level");
        
        JsonData appearanceObj = null;
        if (char_info.ContainsKey("appearance"))    //이게 있으면 캐릭터 정보 모음이임
        {
            appearanceObj = char_info.GetObject("appearance");
        }
        else
        {
            // Without an "appearance" key the appearance fields sit beside the stats, so both
            // payload layouts fill the same fields below.
            appearanceObj = char_info;
        }

        charDefault.Gender = appearanceObj.GetString("gender");
        charDefault.BodyColor = appearanceObj.GetString("body_color");
        charDefault.HairStyle = appearanceObj.GetString("hair_style");
        charDefault.HairColor = appearanceObj.GetString("hair_color");
        charDefault.FaceType = appearanceObj.GetString("face_type");
        
        if(appearanceObj.ContainsKey("weapon"))
        {
            // Only the object form carries a level. An object without "id", a string or an integer
            // goes to GetItemID, which returns an empty string for the object case.
            if (appearanceObj.GetValue("weapon") is JsonData && appearanceObj.GetObject("weapon").ContainsKey("id"))
            {
                charDefault.Weapon = appearanceObj.GetObject("weapon").GetString("id");
                charDefault.WeaponLv = appearanceObj.GetObject("weapon").GetInt("level");
            }
            else
            {
                charDefault.Weapon = GetItemID(appearanceObj, "weapon");
            }
        }

        charDefault.ArmorHelmet = GetItemID(appearanceObj, "armor_helmet");
        charDefault.ArmorBody = GetItemID(appearanceObj, "armor_body");
        charDefault.ArmorPants = GetItemID(appearanceObj, "armor_pants");
        charDefault.ArmorHand = GetItemID(appearanceObj, "armor_hand");
        charDefault.ArmorFoot = GetItemID(appearanceObj, "armor_foot");
        charDefault.Accessory = GetItemID(appearanceObj, "accessory");
        // UIDs are read for every slot even when its key is missing; GetItemUID then gives an
        // empty string.
        charDefault.Weapon_UID = GetItemUID(appearanceObj, "weapon");
        charDefault.ArmorHelmet_UID = GetItemUID(appearanceObj, "armor_helmet");
        charDefault.ArmorBody_UID = GetItemUID(appearanceObj, "armor_body");
        charDefault.ArmorPants_UID = GetItemUID(appearanceObj, "armor_pants");
        charDefault.ArmorHand_UID = GetItemUID(appearanceObj, "armor_hand");
        charDefault.ArmorFoot_UID = GetItemUID(appearanceObj, "armor_foot");
        charDefault.Accessory_UID = GetItemUID(appearanceObj, "accessory");

        JsonData costume = appearanceObj.GetObject("costume");
        // The costume fields are set only when GetObject returns an object; otherwise they stay
        // null, unlike the equipment fields, which fall back to empty strings.
        if(costume != null)
        {
            charDefault.CostumeID = costume.GetString("id");
            charDefault.CostumeUID = costume.GetString("item_id");
        }

        return charDefault;
    }

    /// <summary>
    /// Handles three value shapes: an object yields its "id", a string is returned as is, and an
    /// integer is treated as an item number. A missing key, an object without "id" or any other
    /// type gives an empty string.
    /// </summary>
    public static string GetItemID(JsonData data, string key)
    {
        if (data.ContainsKey(key))
        {
            object value = data.GetValue(key);

            if (value is JsonData)
            {
                JsonData o = value as JsonData;
                if (o.ContainsKey("id"))
                {
                    return o.GetString("id");
                }
            }
            else if (value is string)
            {
                return data.GetString(key);
            }
            else if (value is int)
            {
                int i = (int)value;
                // Zero marks an empty slot. A nonzero number picks the table by key: "weapon" uses
                // the weapon table, any key containing "armor" (e.g. "armor_foot") uses the armor
                // table, and everything else, such as "accessory", uses the accessory table.
                if (i == 0)
                {
                    return string.Empty;
                }
                else
                {
                    if (key == "weapon")
                    {
                        return GameData_EX<WeaponData, WeaponInfo>.GetData(i).Id;
                    }
                    else if (key.Contains("armor"))
                    {
                        return GameData_EX<ArmorData, ArmorInfo>.GetData(i).Id;
                    }
                    else
                    {
                        return GameData_EX<AccessoryData, AccessoryInfo>.GetData(i).Id;
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Only the object shape carries a unique id; strings, integers and missing keys all yield an
    /// empty string.
    /// </summary>
    public static string GetItemUID(JsonData data, string key)
    {
        if (data.ContainsKey(key))
        {
            object value = data.GetValue(key);
            
            if (value is JsonData)
            {
                JsonData o = value as JsonData;
                if (o.ContainsKey("item_id"))
                {
                    return o.GetString("item_id");
                }
            }
        }
        return string.Empty;
    }
    
}
