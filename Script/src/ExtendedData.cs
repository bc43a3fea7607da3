/*
 * Holds two per-character records filled from CharDefault: CStatus for identity, class and
 * progression, and CFeature for appearance and equipment IDs. CStatus keeps grade, level, rank and
 * experience in ACInt fields behind int properties, and its ATTR can be overridden by the player's
 * team skill element. CFeature turns colour IDs into Color values as they are set and pre-fills an
 * empty armor ID for each slot in its range.
 */
using  UnityEngine;
using System.Collections.Generic;
using Dalsanex.Net.Constants;

[System.Serializable]
public class CStatus
{
  /// <summary>
  /// Tank, DPS, Healer
  /// </summary>
  string _ATTR;
  ACInt acGRADE;
  ACInt acLV;
  ACInt acRANK;// pvp 에서 사용중, 순위를 표시
  ACInt acEXP;

  // 캐릭터의 식별자
  // 실제 사용시에는 USN을 편하게 사용하기 위해 별칭을 만들어 둔것
  // 데이터 패킷을 처리할 때, NC 서버에서 반환된 경우라면 USN 정보로
  // 다른 서버에서 넘어온 패킷이라면 CHARID 정보로 처리 할 수 있다.
  public string USN { get; set; }
  public string CHARID { get; set; }

  //
  // 누구냐 너!
  // 우리편인지 아닌지 Friend, Foe
  //
  public IFFType IFF { get; set; }

  //
  // 캐릭터명
  //
  public string NAME { get; set; }

  //
  // ID
  //
  public string ID { get; set; }

  // 직업
  public string CLASS { get; set; }

  //
  // 전직
  //
  public string JOB { get; set; }

  // 
  // 생성일
  // 
  public long CREATED { get; set; }

  // 캐릭터 속성 Fire Lightning
  public string ATTR 
  {
    get
    {
      // For the player's own character, the current team skill's element replaces the stored
      // attribute. Other characters, or a missing team skill or team skill data, get the stored
      // value.
      if ((PlayerHeros.Player != null) && (CHARID == PlayerHeros.Player.Status.CHARID))
      { 
      TeamSkill teamSkill = PlayerTeamSkillList.GetTeamSkill(PlayerHeros.TeamSkillID);
        if( teamSkill != null && teamSkill.GetData() != null )
        {
          return teamSkill.GetData().ElementId;
        }
      }

      return _ATTR;
    }
    set 
    {
      _ATTR = value; 
    }
  }

  // 캐릭터 종족 Human, Elf
  public string HERO_ID { get; set; }
  // 캐릭터 등급
  public int GRADE
  {
    get
    {
      return acGRADE.value;
    }
    set
    {
      acGRADE.value = value;
    }
  }
  public int LV
  {
    get
    {
      return acLV.value;
    }
    set
    {
      acLV.value = value;
    }
  }
  //누적경험치, 절대로 다른 경험치로 표시하지 않는다.
  public int EXP
  {
    get
    {
      return acEXP.value;
    }
    set
    {
      acEXP.value = value;
    }
  }
  
  public int RANK
  {
    get
    {
      return acRANK.value;
    }
    set
    {
      acRANK.value = value;
    }
  }

  public bool IsDie { get; set; }

  /// <summary>
  /// Set Character Status data
  /// </summary>
  /// <param name="charDef">character default data</param>
  public void SetData( CharDefault charDef )
  {
    // Copies only identity, progression and element; USN, NAME, ID, IFF, RANK and CREATED keep
    // their current values.
    CLASS = charDef.Class;
    JOB = charDef.Job;
    
    CHARID = charDef.CharId;
    HERO_ID = charDef.HeroId;
    
    GRADE = charDef.Grade;
    EXP = charDef.Exp;
    LV = charDef.Level;
    ATTR = charDef.Element; 
  }

  public CStatus Clone()
  {
    // RANK is not among the copied fields. ATTR is read through its getter, so a clone of the
    // player's character stores the team skill element as its own attribute.
    CStatus Status = new CStatus()
    {
      USN = this.USN,
      CHARID = this.CHARID,
      IFF = this.IFF,
      NAME = this.NAME,
      ID = this.ID,
      CLASS = this.CLASS,
      JOB = this.JOB,
      CREATED = this.CREATED,
      ATTR = this.ATTR,
      HERO_ID = this.HERO_ID,
      GRADE = this.GRADE,
      LV = this.LV,
      EXP = this.EXP,
      IsDie = this.IsDie
    };

    return Status;
  }
}

public class CFeature
{
  public CFeature()
  {
    Gender = string.Empty;
    FaceType = string.Empty;
    HairStyle = string.Empty;

    // Walks the enum from Armor_Body up to, but not including, MAX, giving each slot in that range
    // an empty armor ID that SetData can later overwrite by key.
    for (EquipSlot type = EquipSlot.Armor_Body; type < EquipSlot.MAX; ++type)
    {
      ArmorIds.Add(type, string.Empty);
    }

    WeaponId = string.Empty;
    IsHelmet = false;
  }

  //
  // M or F
  //
  public string Gender { get; set; }

  public string FaceType { get; set; }
  string _BodyColorId;
  public string BodyColorId
  {
    get
    {
      return _BodyColorId;
    }
    set
    {
      _BodyColorId = value;
      // Setting the ID also recomputes BodyColor, so the two stay in step. Assigning BodyColor
      // directly leaves the ID unchanged.
      BodyColor = GetBodyColor.NameToColor(value);
    }
  }

  public Color BodyColor { get; set; }

  public string HairStyle { get; set; }
  string _HairColorId;
  public string HairColorId
  {
    get
    {
      return _HairColorId;
    }
    set
    {
      _HairColorId = value;
      // Same pairing as the body colour: the hair colour ID setter refreshes HairColor.
      HairColor = GetHairColor.NameToColor(value);
    }
  }
  public Color HairColor { get; set; }

  public string WeaponId { get; set; }
  public int WeaponLv { get; set; }


  //type와 아이템 ID

  public Dictionary<EquipSlot, string> ArmorIds = new Dictionary<EquipSlot, string>();

  // Equipment
  public bool IsHelmet { get; set; }

  //코스튬
  public string CostumeID { get; set; }
  public string CostumeUID { get; set; }  

  public void SetData(CharDefault charDef)
  {
    Gender = charDef.Gender;
    FaceType = charDef.FaceType;
    BodyColorId = charDef.BodyColor;
    HairStyle = charDef.HairStyle;
    HairColorId = charDef.HairColor;

    // An empty weapon or armor field in the default data leaves the current ID in place, while
    // WeaponLv is always overwritten.
    if (StringExtension.IsNullOrEmpty(charDef.Weapon) == false)
      WeaponId = charDef.Weapon;

    WeaponLv = charDef.WeaponLv;

    if (StringExtension.IsNullOrEmpty(charDef.ArmorHelmet) == false)
      ArmorIds[EquipSlot.Armor_Helmet] = charDef.ArmorHelmet;

    if (StringExtension.IsNullOrEmpty(charDef.ArmorBody) == false)
      ArmorIds[EquipSlot.Armor_Body] = charDef.ArmorBody;

    if (StringExtension.IsNullOrEmpty(charDef.ArmorHand) == false)
      ArmorIds[EquipSlot.Armor_Hand] = charDef.ArmorHand;

    if (StringExtension.IsNullOrEmpty(charDef.ArmorPants) == false)
      ArmorIds[EquipSlot.Armor_Pants] = charDef.ArmorPants;

    if (StringExtension.IsNullOrEmpty(charDef.ArmorFoot) == false)
      ArmorIds[EquipSlot.Armor_Foot] = charDef.ArmorFoot;

    // The costume UID is only taken together with a non-empty costume ID.
    if (StringExtension.IsNullOrEmpty(charDef.CostumeID) == false) 
    { 
      CostumeID = charDef.CostumeID;
      CostumeUID = charDef.CostumeUID;
    }
  }
}
