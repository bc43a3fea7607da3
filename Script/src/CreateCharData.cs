/*
 * Loads hero-creation presets from the CreateHeroData JSON resource into a static list, the first
 * time they are requested. Each preset's weapon and armor are registered in the global weapon and
 * armor tables, so later ID lookups find them. UnLoad takes them out again and empties the list.
 * GetList and GetClassData both load while the list is empty. GetHairColor and GetBodyColor map a
 * name containing a two-digit code to a fixed RGB colour.
 */
using System;
using System.Collections.Generic;
using fastJSON;
using UnityEngine;

/// <summary>
/// 우선 로컬 처리를 위한 임시 데이터 클래스
/// </summary>
public class CreateCharData
{

    /// <summary>
    /// 캐릭터 생성시 나오는 실제 캐릭터 정보
    /// </summary>
    public static List<HeroInfo> createHeroData = new List<HeroInfo>();

    /// <summary>
    /// 캐릭터 정보를 로드
    /// </summary>
    static void Load()
    {
        TextAsset targetFile = Resources.Load<TextAsset>("CreateHeroData");

        JsonData dataJson = JSON.Parse( targetFile.text );
        // The Prepare loop below runs over whatever this step put into createHeroData.
        dataJson.FillObject<CreateCharData>();

        for ( int i = 0; i < createHeroData.Count; i++ ) {
            // InfoContents.Add throws on a key it already holds, so every weapon and armor Id must
            // be unique and not yet registered.
            createHeroData[i].Prepare();
        }
    }

    public static void UnLoad()
    {
        for ( int i = 0; i < createHeroData.Count; i++ ) {
            // This undoes each Prepare, so the global tables return to their state before loading.
            createHeroData[i].Remove();
        }
        createHeroData.Clear();
    }


    /// <summary>
    /// 캐릭터 리스트 얻어오기
    /// </summary>
    public static List<HeroInfo> GetList()
    {
        // An empty list triggers loading. If the resource yields no heroes, every call will try to
        // load again.
        if ( createHeroData.Count == 0 )
            Load();
        return createHeroData;
    }


    public static HeroInfo GetClassData( string class_, string gender )
    {
        if ( createHeroData.Count == 0 )
            Load();

        // Class and Gender must both match exactly; List.Find returns null when no preset matches.
        return createHeroData.Find( delegate ( HeroInfo data ) {
            return (data.Class == class_) && (data.Gender == gender);
        } );
    }

    public class HeroCreateEquip
    {
        public string Type;
        public string ItemId;
        public string Model;
    }

    public class HeroInfo
    {
        public string Id;
        public string Gender;

        public string Name;
        public string Class;
        public string Desc;
        public string Weapon;
        public string AttackType;

        public List<int> Point;
        public WeaponInfo CreateWeaponInfo;
        public List<ArmorInfo> CreateArmorInfo = new List<ArmorInfo>();

        public string Face;
        public string Hair;
        public string FaceColor;
        public string HairColor;
        public string AttackAnim;
        public string IdleAnim;

        public void Prepare()
        {
            // Registering here is what lets CreateScene find the preset armor through
            // GameData_EX.GetData.
            GameData<WeaponData, WeaponInfo>.InfoList.Add( CreateWeaponInfo );
            GameData_EX<WeaponData, WeaponInfo>.InfoContents.Add( CreateWeaponInfo.Id, CreateWeaponInfo );

            for ( int i = 0; i < CreateArmorInfo.Count; i++ ) {
                GameData<ArmorData, ArmorInfo>.InfoList.Add( CreateArmorInfo[i] );
                GameData_EX<ArmorData, ArmorInfo>.InfoContents.Add( CreateArmorInfo[i].Id, CreateArmorInfo[i] );
            }
        }

        public void Remove()
        {
            GameData<WeaponData, WeaponInfo>.InfoList.Remove( CreateWeaponInfo );
            GameData_EX<WeaponData, WeaponInfo>.InfoContents.Remove( CreateWeaponInfo.Id );

            for ( int i = 0; i < CreateArmorInfo.Count; i++ ) {
                GameData<ArmorData, ArmorInfo>.InfoList.Remove( CreateArmorInfo[i] );
                GameData_EX<ArmorData, ArmorInfo>.InfoContents.Remove( CreateArmorInfo[i].Id );
            }
        }
    }    
}

public class GetHairColor
{
    public static Color NameToColor( string colorName )
    {
        colorName = colorName.ToLower();

        // The codes are checked from "01" upward and the first one found in the name wins; a name
        // with no code gets the "01" colour.
        if ( colorName.Contains( "01" ) )
            return Utils.ColorInt( 66, 60, 50 );
        else if ( colorName.Contains( "02" ) )
            return Utils.ColorInt( 170, 120, 45 );
        else if ( colorName.Contains( "03" ) )
            return Utils.ColorInt( 193, 63, 36 );
        else if ( colorName.Contains( "04" ) )
            return Utils.ColorInt( 95, 160, 25 );
        else if ( colorName.Contains( "05" ) )
            return Utils.ColorInt( 222, 214, 201 );
        else if ( colorName.Contains( "06" ) )
            return Utils.ColorInt( 235, 80, 160 );
        else if ( colorName.Contains( "07" ) )
            return Utils.ColorInt( 155, 65, 200 );
        else if ( colorName.Contains( "08" ) )
            return Utils.ColorInt( 38, 113, 201 );
        else if ( colorName.Contains( "09" ) )
            return Utils.ColorInt( 234, 179, 64 );
        else if ( colorName.Contains( "10" ) )
            return Utils.ColorInt( 157, 98, 98 );
        else if ( colorName.Contains( "11" ) )
            return Utils.ColorInt( 236, 179, 111 );
        else
            return Utils.ColorInt( 66, 60, 50 );
    }
}

public class GetBodyColor
{
    public static Color NameToColor( string colorName )
    {
        colorName = colorName.ToLower();

        // Same matching as the hair colours, with seven codes; a name with no code falls back to
        // the "01" colour.
        if ( colorName.Contains( "01" ) )
            return Utils.ColorInt( 240, 200, 163 );
        else if ( colorName.Contains( "02" ) )
            return Utils.ColorInt( 220, 170, 120 );
        else if ( colorName.Contains( "03" ) )
            return Utils.ColorInt( 170, 120, 100 );
        else if ( colorName.Contains( "04" ) )
            return Utils.ColorInt( 160, 105, 75 );
        else if ( colorName.Contains( "05" ) )
            return Utils.ColorInt( 130, 100, 80 );
        else if ( colorName.Contains( "06" ) )
            return Utils.ColorInt( 100, 70, 50 );
        else if ( colorName.Contains( "07" ) )
            return Utils.ColorInt( 80, 50, 35 );
        else
            return Utils.ColorInt( 240, 200, 163 );
    }
}
