using System;

namespace Dalsanex.Net.Constants
{
  /// <summary>
  /// NPC Build 카테고리
  /// </summary>
  public enum NPCBuildTypes
  {
    /// <summary>
    /// Max is one past the last category, so a loop over 1 to Max-1 covers every build type.
    /// </summary>
    Material = 1,

    Crystal = 2,

    Max = 3,
  }

  public enum NPCStatus : int
  {
    None = 0,
    QuestProgress = 1,
    QuestCompleted = 2,
    Max = 3,
  }

  /// <summary>
  /// Backed by a byte, so codes must stay within 0 to 255. MAX sits one past the last real code.
  /// </summary>
  public enum NotifyTypes : byte
  {
    NONE = 0,

    SPECIAL_DUNGEON_CLOSED = 1,

    SERVICE_ERROR = 2,

    STORE_UPDATE = 3,

    BUNDLE_UPDATE = 4,

    MAINTENANCE = 5,

    ADD_FREE_FIELD_EVENT = 6,

    UPDATE_FREE_FIELD_EVENT = 7,

    DELETE_FREE_FIELD_EVENT = 8,

    QUEST_CHAPTER_UPDATE = 9,

    PARTY_FIELD_WEEKLY_UPDATE = 10,

    DUNGEON_COUNTDOWN = 11,

    MAX = 12,

    SERVER_STATE_CHANGE = 13,
  }

  /// <summary>
  /// Each value is a distinct bit, so kinds can be OR-ed together even without [Flags]. All sets
  /// every bit of the low 16.
  /// </summary>
  public enum ObjectTypes : int
  {
    None = 0x0000,
    Object = 0x0001,
    Actor = 0x0002,
    Player = 0x0004,
    Hero = 0x0008,
    Companion = 0x0010,
    Monster = 0x0020,
    BattleMonster = 0x0040,
    BossMonster = 0x0080,
    FieldMonster = 0x0100,
    All = 0xFFFF,
  }

  /// <summary>
  /// Values are signs rather than a sequence: ASC positive, DESC negative, None zero.
  /// </summary>
  public enum OrderBy : int
  {
    None = 0,
    ASC = 1,
    DESC = -1,
  }

  public enum PartyFieldStatus : int
  {
    Active = 1,
    Deactive = 2
  }

  /// <summary>
  /// 파티맴버 탈퇴 카테고리
  /// </summary>
  public enum PartyLeaveTypes : int
  {
    NONE = 0,

    PLAYER = 1,

    DISBAND = 2,

    BAN = 3,

    SYSTEM = 4,

    /// <summary>
    /// With no value given this is 5, one past SYSTEM. A new leave type added above it shifts MAX.
    /// </summary>
    MAX,
  }

  /// <summary>
  /// Values are implicit (NONE 0 to MAX 4), so reordering members changes the numbers.
  /// </summary>
  public enum PartyPlayerStatus : int
  {
    NONE,
    READY,
    IN_DUNGEON,
    DISCONNECTING,
    MAX
  }

  /// <summary>
  /// 파티 상태 카테고리
  /// </summary>
  public enum PartyStatus : int
  {
    NONE = 0,

    READY = 1,

    DUNGEON = 2,

    DUNGEON_PENDING = 3,

    MAX = 4,
  }

  public enum PlayTypes : int
  {
    None = 0,
    Normal = 0x01,
    Party = 0x02,
    /// <summary>
    /// Max equals Normal | Party numerically, so a combined value cannot be told apart from Max.
    /// </summary>
    Max = 0x03,
  }

  public enum PublicTypes : int
  {
    None = 0,
    Public = 1,
    Private = 2,
    Max = 3,
  }

  /// <summary>
  /// 퀘스트 챕터 유형
  /// </summary>
  public enum QuestChapterTypes : int
  {
    /// <summary>
    /// 스토리
    /// </summary>
    Scenario,

    /// <summary>
    /// 이벤트
    /// </summary>
    Event,
  }

  /// <summary>
  /// 퀘스트의 기본 안내 유형
  /// </summary>
  [Flags]
  public enum QuestFlags : uint
  {
    None = 0x0000,

    Hunt = 0x0001,
    CollectItem = 0x0002,
    Deliver = 0x0004,
    Explore = 0x0008,
    KillOff = 0x0010,
    TimeAttack = 0x0020,
    AutoUnlock = 0x0040,
    AutoCompleted = 0x0080,
  }

  /// <summary>
  /// 퀘스트 목표 분류
  /// </summary>
  public enum QuestObjectiveTypes : uint
  {
    None = 0,
    MonsterKill = 0x01,
    NewItem = 0x02,
    AreaTrigger = 0x03,
    KillOff = 0x04,
    Timeout = 0x05,
  }

  /// <summary>
  /// 퀘스트의 기본 완료 보상 유형
  /// </summary>
  public enum QuestRewardTypes : uint
  {
    None = 0x0000,
    Item = 0x0001,
    AccountExp = 0x0002,
    Gold = 0x0003,
    Crystal = 0x0004,
  }

  /// <summary>
  /// 퀘스트의 현재 진행 상태
  /// </summary>
  public enum QuestStatus : uint
  {
    /// <summary>
    /// 의미가 없음.
    /// </summary>
    None = 0x0000,

    /// <summary>
    /// 비활성화(이 상태는 서버에서만 사용함)
    /// </summary>
    Deactive = 0x0001,

    /// <summary>
    /// 퀘스트 시작 준비
    /// </summary>
    Active = 0x0002,

    /// <summary>
    /// 퀘스트 진행 중
    /// </summary>
    Progress = 0x0003,

    /// <summary>
    /// 퀘스트 실패
    /// </summary>
    Fail = 0x0004,

    /// <summary>
    /// 보상 받기 가능
    /// </summary>
    Reward = 0x0005,

    /// <summary>
    /// 퀘스트 완료(이 상태는 서버에서만 사용함)
    /// </summary>
    Completed = 0x0006,
  }

  /// <summary>
  /// 퀘스트 종류
  /// </summary>
  public enum QuestTypes : uint
  {
    Normal = 0x0000,
    Scenario = 0x0001,
    Event = 0x0002,
    Daily = 0x0003,
  }

  public enum RankUpRewardFn : int
  {
    None = 0,
    RandomWeaponForHero = 1,
  }

  /// <summary>
  /// Entries 1 to 14 match StatTypes numerically. HP, Mana and Fury (15 to 17) have no StatTypes
  /// counterpart, and HP equals StatTypes.Max.
  /// </summary>
  public enum RefStats : int
  {
    None = 0,

    Attack = 1,

    Defence = 2,

    ElementalPower = 3,

    Health = 4,

    Evade = 5,

    Critical = 6,

    CriDamage = 7,

    Resistance = 8,

    Penetration = 9,

    TrueDamage = 10,

    Drain = 11,

    ManaCharge = 12,

    AttackRate = 13,

    HealthRate = 14,

    HP = 15,

    Mana = 16,

    Fury = 17,
  }

  public enum SaleTypes : byte
  {
    None,
    Always,
    Limited,
    Max,
  }

  public enum ServiceEnvTypes : int
  {
    DEV = 0,

    STAGE = 1,

    LIVE = 2,
  }

  /// <summary>
  /// Values are implicit from 0, so MAX_SERVICE_TYPE is 5 and counts the entries before it.
  /// </summary>
  public enum ServiceTypes : int
  {
    SERVICE_TYPE_NONE,
    SERVICE_TYPE_CONNECTOR,
    SERVICE_TYPE_CHANNEL,
    SERVICE_TYPE_BATTLE,
    SERVICE_TYPE_PARTY,
    MAX_SERVICE_TYPE
  }

  /// <summary>
  /// 기술 효과 버프 분류
  /// </summary>
  public enum SkillEffectBuffTypes : int
  {
    /// <summary>
    /// 없음
    /// </summary>
    None = 0,

    /// <summary>
    /// 버프
    /// </summary>
    Buff = 0x01,

    /// <summary>
    /// 디버프
    /// </summary>
    Debuff = 0x02,
    Boom = 0x04
  }

  public enum SkillEffectSubTypes : byte
  {
    None = 0,
    Freezing = 1,
    Max = 2,
  }

  /// <summary>
  /// 기술 효과 분류
  /// </summary>
  public enum SkillEffectTypes : byte
  {
    None = 0,

    /// <summary>
    /// 받은 타격을 감지하고 일정 비율에 도달할때 까지 타격 데미지를 흡수하는 보호막을 생성함
    /// </summary>
    Shield1 = 0x01,

    /// <summary>
    /// 타격을 일정시간 받지 않으면 천천히 회복되는 보호막을 생성함
    /// </summary>
    Shield2 = 0x02,

    /// <summary>
    /// 타격을 일정시간 받지 않으면 빠르게 회복되는 보호막을 생성함
    /// </summary>
    Shield3 = 0x03,

    /// <summary>
    /// 물리 데미지 일부를 반사함
    /// </summary>
    Reflect = 0x04,

    Absorb = 0x05,

    Vampire = 0x06,

    Sacrifice = 0x07,

    Fainting = 0x08,

    Sleep = 0x09,

    Bind = 0x0A,

    Exile = 0x0B,

    Hide = 0x0C,

    Bleed = 0x0D,

    Confuse = 0x0E,

    Silence = 0x0F,

    StatDown = 0x10,

    StatUp = 0x11,

    Counter = 0x12,

    Conversion = 0x13,

    GuageUp = 0x14,

    FieldStatUp = 0x15,

    BattleStatUp = 0x16,

    TurnStatUp = 0x17,

    Immune = 0x18,

    RemoveBuff = 0x19,

    Revive = 0x1A,

    LimitUp = 0x1B,

    AttackDamage = 0x1C,

    Heal = 0x1D,

    HealMax = 0x1E,

    HealTurn = 0x1F,
    Provocation = 0x20,
    Teleport = 0x21,
    Max = 0x22,
    Attr = 0x23,
    OnOff = 0x24,
    SetPosture = 0x25,
    StateEffect = 0x26,
    DrawCard = 0x27,
    DelayHeal = 0x28
  }

  /// <summary>
  /// 액션 분류
  /// </summary>
  public enum SkillTypes : int
  {
    None = 0,

    Normal = 1,

    Revive = 2,
    Teleport = 3,
    Team = 4,
    /// <summary>
    /// 기본 공격
    /// </summary>
    BasicAttack = 5,
    /// <summary>
    /// Implicit value 6, one past BasicAttack.
    /// </summary>
    Max,
    Deploy,
    Passive
  }

  public enum StaminaModTypes : int
  {
    NONE = 0,

    LEVEL_UP = 1,

    DIG = 2,

    MONSTER_KILL = 3,

    PARTY_LEADER = 4,
  }

  /// <summary>
  /// 능력치 종류
  /// </summary>
  public enum StatTypes : byte
  {
    None = 0,

    Attack = 1,

    Defence = 2,

    ElementalPower = 3,

    Health = 4,

    Evade = 5,

    Critical = 6,

    CriDamage = 7,

    Resistance = 8,

    Penetration = 9,

    TrueDamage = 10,

    Drain = 11,

    ManaCharge = 12,

    AttackRate = 13,

    HealthRate = 14,

    Max = 15,

    EscapeSkill = 16,

    MoveSpeed = 17,

    AttackRange = 18,

    ResistCriticalPercent = 19,

    DecreaseDamageRatePercent = 20,

    ReflectPercent = 21,
  }

  public enum StoreTypes : int
  {
    DALSANEX = 0,
    IOS = 1,
    ANDROID = 2,
  }

  /// <summary>
  /// Shield2 is 0x100, past the range of a byte, so any storage for these flags needs at least 16
  /// bits.
  /// </summary>
  [Flags]
  public enum TargetOptions : uint
  {
    None = 0x00,

    /// <summary>
    /// 크리티컬 유무
    /// </summary>
    Critical = 0x01,
    /// <summary>
    /// 회피 무시
    /// </summary>
    CleanHit = 0x02,
    FirstHit = 0x04,
    Finished = 0x08,
    /// <summary>
    /// 기술에 대한 결과
    /// </summary>
    Result = 0x10,
    /// <summary>
    /// 회피 성공
    /// </summary>
    Avoid = 0x20,
    /// <summary>
    /// 흡수 성공
    /// </summary>
    Absorb = 0x40,
    /// <summary>
    /// 보호막1 파괴 유무
    /// </summary>
    Shield1 = 0x80,
    /// <summary>
    /// 보호막2 파괴 유무
    /// </summary>
    Shield2 = 0x100,
  }

  public enum TargetTypes : int
  {
    /// <summary>
    ///   None
    /// </summary>
    None = 0,
    /// <summary>
    ///   아군 단일
    /// </summary>
    Ally = 1,
    /// <summary>
    ///   아군 전체
    /// </summary>
    AllyAll = 2,
    /// <summary>
    ///   적군 단일
    /// </summary>
    Enemy = 3,
    /// <summary>
    ///   적군 전체
    /// </summary>
    EnemyAll = 4,
    /// <summary>
    ///   나 혼자
    /// </summary>
    Self = 5,
    /// <summary>
    ///   최대치
    /// </summary>
    Max = 6,
  }

  public enum TeamSkillPointModTypes : int
  {
    NONE = 0,

    MONSTER_KILL = 1,
  }

  public enum TeamTypes : byte
  {
    NONE = 0,

    /// <summary>
    ///   플레이어
    /// </summary>
    PLAYER = 0x01,
    /// <summary>
    ///   몬스터
    /// </summary>
    MONSTER = 0x02,
    MAX = 0x03,
  }

  /// <summary>
  /// Bit values, so several fields can be marked in one int even without [Flags].
  /// </summary>
  public enum UpdateFields : int
  {
    Abnormal = 0x0001,
    Exp = 0x0002,
    Gold = 0x0004,
    Level = 0x0008,
  }

  public enum UserFlags : int
  {
    IN_BATTLE = 0x0001,
  }

  /// <summary>
  /// Value 형태
  /// </summary>
  public enum ValueTypes : int
  {
    Int32 = 0x01,
    Single = 0x02,
    String = 0x03,
    Boolean = 0x04,
  }

  /// <summary>
  /// 무기 유형
  /// </summary>
  public enum WeaponTypes : byte
  {
    /// <summary>
    /// 없음
    /// </summary>
    None = 0x00,

    /// <summary>
    /// 대도
    /// </summary>
    Sword = 0x01,

    /// <summary>
    /// 단검
    /// </summary>
    Blade = 0x02,

    /// <summary>
    /// 석궁
    /// </summary>
    Pistol = 0x03,

    /// <summary>
    /// 지팡이
    /// </summary>
    Wand = 0x04,

    /// <summary>
    /// 막대기(?)
    /// </summary>
    Stick = 0x05,

    /// <summary>
    /// 활
    /// </summary>
    Bow = 0x06,

    /// <summary>
    /// 단검(?)
    /// </summary>
    Dagger = 0x07,

    /// <summary>
    /// 대금(?)
    /// </summary>
    Polearm = 0x08,

    /// <summary>
    /// One past Polearm. Weapon codes run from 1 to 8.
    /// </summary>
    Max = 0x09,
  }
}
