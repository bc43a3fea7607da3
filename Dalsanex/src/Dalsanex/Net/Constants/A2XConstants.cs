/*
 * Names the game's domain values as enumerations, covering equipment slots, battle and turn
 * states, effects, elements, items, materials, monsters, mail, events and movement. Most of them
 * count from None at zero up to a Max member. Several, however, list members after Max, so Max is
 * not always the count or the largest value. EffectFlags, EffectPostFlags and MonsterFlags are bit
 * sets; the rest hold single values. Where no member is zero, the enum's default value has no
 * name.
 */
namespace Dalsanex.Net.Constants
{
    using System;

    /// <summary>
    /// Max is 5, one past Bracelet, and equals the number of members before it, None included.
    /// </summary>
    public enum AccessoryTypes : byte
    {
        None,
        Ring,
        Necklace,
        Earring,
        Bracelet,
        Max
    }

    /// <summary>
    /// Max is 3 but Reactive follows at 4, so a loop or array bounded by Max never reaches
    /// Reactive.
    /// </summary>
    public enum ActivationTypes
    {
        None,
        Active,
        Passive,
        Max,
        Reactive
    }

    public enum AppExits : byte
    {
        NONE,
        DUPLICATE_LOGIN,
        MAX
    }

    public enum ArmorTypes : byte
    {
        None,
        Helmet,
        Body,
        Pants,
        Hand,
        Foot,
        Max
    }

    public enum AssistStatTypes : byte
    {
        None,
        Penetration,
        TrueDamage,
        Drain,
        ManaCharge,
        Max
    }

    public enum AttackLogTypes
    {
        NONE,
        HEAL,
        HEAL_CRITICAL,
        HEAL_MAX,
        HEAL_BATTLE_END,
        ATTACK,
        REFLECTOR,
        POISON_EFFECT,
        BLEED_EFFECT,
        COUNTER_EFFECT,
        TEAM_SKILL,
        MONSTER_TURN,
        TRAP_ATTACK,
        TRAP_BUFF_ATTACK,
        EFFECT_DAMAGE,
        ABSORB_HEAL,
        REVIVE_EFFECT,
        KILL_ONESELF,
        RANDOM_MOVED
    }

    /// <summary>
    /// Counting starts at 1, so 0 and default(AttackStatusTypes) have no name; HP is 2, DAMAGE_HP 3
    /// and EFFECT_HP 4.
    /// </summary>
    public enum AttackStatusTypes
    {
        NATURAL_HP = 1,
        HP,
        DAMAGE_HP,
        EFFECT_HP
    }

    public enum AttackTypes
    {
        None,
        Physical,
        Magical,
        Melee,
        Max
    }

    /// <summary>
    /// Disconnect is 5, after Max at 4.
    /// </summary>
    public enum BattleLeaveTypes
    {
        None,
        CriticalDamage,
        Giveup,
        KickOutByRuleError,
        Max,
        Disconnect
    }

    public enum BattleTurnTypes
    {
        NONE,
        PLAYER_TURN,
        MONSTER_TURN,
        MAX
    }

    public enum BattleTypes
    {
        None,
        Normal,
        Challenge,
        Free,
        Dungeon,
        Party,
        Max
    }

    /// <summary>
    /// There is no None member: Costume is 0, so an uninitialised BodyParts value reads as Costume.
    /// The numbering also differs from ArmorTypes: Helmet is 1 there but 6 here.
    /// </summary>
    public enum BodyParts
    {
        Costume,
        Weapon,
        Foot,
        Hand,
        Pants,
        Body,
        Helmet,
        Accessory
    }

    public enum ByeTypes : byte
    {
        NONE,
        LOGOUT,
        NET_CLOSED,
        FORCE_CLOSED,
        SOCKET_EXIST,
        DUPLICATE_LOGIN,
        MAX
    }

    /// <summary>
    /// Values jump from Elchronica at 1 to Collabo at 10, so Max is 11 and 2 to 9 have no names.
    /// </summary>
    public enum CharacterIds : byte
    {
        None,
        Elchronica,
        Collabo = 10,
        Max
    }

    public enum CharacterTypes : byte
    {
        None,
        Hero,
        Ally,
        Max
    }

    /// <summary>
    /// No member is zero. CHAT_WHISPER to CHAT_INFO run from 1 to 9, then CHAT_ERROR restarts the
    /// count at 0x10 (16), which puts CHAT_EMOTE at 17 and CHAT_TALK_LOBBY at 18.
    /// </summary>
    public enum ChatTypes : byte
    {
        CHAT_WHISPER = 1,
        CHAT_TALK,
        CHAT_TALK_PARTY,
        CHAT_TALK_GUILD,
        CHAT_TALK_BATTLE,
        CHAT_BROADCAST,
        CHAT_SYSTEM,
        CHAT_WHISPERSENT,
        CHAT_INFO,
        CHAT_ERROR = 0x10,
        CHAT_EMOTE,
        CHAT_TALK_LOBBY
    }

    public enum ClassIds : byte
    {
        None,
        Human,
        Spirit,
        Devil,
        Max
    }

    public enum ComparisonTypes : byte
    {
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterOrEqual,
        LessOrEqual
    }

    public enum CrystalModTypes
    {
        NONE,
        REVIVE,
        REVIVE_ALL
    }

    public enum DropItemTypes
    {
        None,
        Material,
        Weapon,
        Armor,
        Accessory,
        Common,
        Max
    }

    public enum EffectEndTypes : byte
    {
        None,
        Normal,
        Used,
        Skill,
        Overlap,
        Max
    }

    /// <summary>
    /// Each member is one bit, so states combine: PARALYZE | SILENCE is 0x41. MAX is int.MinValue,
    /// the sign bit 0x80000000, so any value containing it is negative.
    /// </summary>
    [Flags]
    public enum EffectFlags
    {
        NONE = 0,
        PARALYZE = 1,
        NO_ATTACK = 2,
        NO_SKILL = 4,
        NO_TARGET = 8,
        VANISH = 0x10,
        INVISIBLE = 0x20,
        SILENCE = 0x40,
        INVINCIBLE = 0x80,
        BLIND = 0x100,
        BLEED = 0x200,
        PROVOCATION = 0x400,
        GUARD = 0x800,
        MAX = -2147483648
    }

    /// <summary>
    /// Backed by uint; Immune | Resistance is 3.
    /// </summary>
    [Flags]
    public enum EffectPostFlags : uint
    {
        None = 0,
        Immune = 1,
        Resistance = 2
    }

    public enum ElementAttrs
    {
        None,
        Strong,
        Weak,
        Same,
        Max
    }

    public enum ElementIds
    {
        None,
        Water,
        Fire,
        Tree,
        Max
    }

    public enum EndConditions
    {
        None,
        Turn,
        UseUp,
        Immediately,
        Battle,
        Forever,
        Max
    }

    /// <summary>
    /// The explicit values (6, 17, 18, 19, 20, 21) repeat what counting would give anyway, so
    /// members run without gaps from 0 to Max at 21.
    /// </summary>
    public enum EventTypes
    {
        None,
        DailyAttend,
        EventAttend,
        ShopDiscount,
        GachaDiscount,
        GachaUp,
        GachaStepUp = 6,
        Boost,
        NewBuyBonus,
        BuyBonus,
        ConnectReward,
        FriendInvite,
        CollaboGacha,
        Retention,
        CollaboDungeon,
        OnlyCostumeBuy,
        PackageBuy,
        LevelUp = 0x11,
        QuestClear = 0x12,
        CrystalGift = 0x13,
        Always = 20,
        Max = 0x15
    }

    /// <summary>
    /// Same names and values as GoldModTypes, but the two are separate types, so moving a value
    /// between them needs an explicit cast.
    /// </summary>
    public enum ExpModTypes
    {
        NONE,
        CHEAT,
        DIG,
        MONSTER_KILL,
        BATTLE
    }

    public enum FieldLeaveTypes
    {
        None,
        Player,
        System,
        Max
    }

    /// <summary>
    /// Max is 4, yet Rift to Shop continue from 5 to 16, so Max here is neither the member count
    /// nor the upper bound.
    /// </summary>
    public enum FieldObjectTypes
    {
        None,
        Box,
        Herb,
        Stone,
        Max,
        Rift,
        Monster,
        Potion,
        PrismaCrate,
        TreasureBox,
        TreasureBoss,
        Stair,
        Select,
        True,
        False,
        Tomb,
        Shop
    }

    /// <summary>
    /// BATTLE_END is 5, after MAX at 4.
    /// </summary>
    public enum FieldState : byte
    {
        NONE,
        ENTERING,
        PLAY,
        EXITING,
        MAX,
        BATTLE_END
    }

    /// <summary>
    /// HEAL is 7, after MAX at 6.
    /// </summary>
    public enum FuryModTypes
    {
        NONE,
        TEAM_SKILL,
        TAKE_DAMAGE,
        TURN,
        SPAWN,
        EFFECT,
        MAX,
        HEAL
    }

    public enum GenderTypes
    {
        None,
        Man,
        Woman,
        Max
    }

    public enum GoldModTypes
    {
        NONE,
        CHEAT,
        DIG,
        MONSTER_KILL,
        BATTLE
    }

    public enum InvokeConditions
    {
        None,
        HP,
        Turn
    }

    public enum ItemModTypes
    {
        None,
        Unused,
        Attack,
        Defence,
        Evade,
        Critical,
        CriticalDamage,
        MaxHP,
        HP,
        Mana,
        Fury,
        Max
    }

    public enum ItemProduceTypes
    {
        None,
        Quest,
        Event,
        Max
    }

    /// <summary>
    /// Lock is 6, after Max at 5.
    /// </summary>
    public enum ItemQualitys : byte
    {
        None,
        Normal,
        Magic,
        Rare,
        Legend,
        Max,
        Lock
    }

    public enum ItemTypes
    {
        None,
        Weapon,
        Armor,
        Accessory,
        Material,
        Costume,
        Ally,
        Max
    }

    /// <summary>
    /// Player jobs occupy 1 to 8 and the Mon entries 9 to 16, with Max at 17.
    /// </summary>
    public enum JobIds : byte
    {
        None,
        Paladin,
        Warrior,
        BlackKnight,
        Gunner,
        Archer,
        Magician,
        Priest,
        Assassin,
        MonAttack,
        MonDefence,
        MonHealth,
        MonElement,
        MonBossAttack,
        MonBossDefence,
        MonBossHealth,
        MonBossElement,
        Max
    }

    /// <summary>
    /// RankUpReward's explicit 0x10 equals the count it would get anyway, so values run from 0 to
    /// Max at 17 with no gap.
    /// </summary>
    public enum MailTypes
    {
        None,
        Event,
        Help,
        HelpRequest,
        Quest,
        Achievement,
        Buy,
        MonthlyCard,
        CS,
        FriendInvite,
        Invenfull,
        AD,
        FirstReward,
        FollwerFriend,
        DailyReward,
        EliteEnemyKill,
        RankUpReward = 0x10,
        Max = 0x11
    }

    /// <summary>
    /// MAX is 7, and HEAL at 8 and SKILL_HEAL at 9 come after it.
    /// </summary>
    public enum ManaModTypes
    {
        NONE,
        TAKE_DAMAGE,
        TURN,
        SKILL,
        SPAWN,
        EFFECT,
        REVIVE,
        MAX,
        HEAL,
        SKILL_HEAL
    }

    /// <summary>
    /// Active is 0, so a default MapEventStatus is Active, not Deactive.
    /// </summary>
    public enum MapEventStatus
    {
        Active,
        Deactive
    }

    public enum MapEventTypes
    {
        None,
        BoostExp,
        BoostGold,
        RunDiscount,
        EliteMonster,
        Portal,
        Max
    }

    public enum MapTypes
    {
        None,
        Scenario,
        DayOfWeek,
        Event,
        Free,
        Dungeon,
        Party,
        Max
    }

    public enum MaterialSubTypes : byte
    {
        None,
        FreeTicketAlly,
        FreeRareTicketAlly,
        ThreeGradeTicketAlly,
        FreeTicketWeapon,
        FreeRareTicketWeapon,
        ThreeGradeTicketWeapon,
        FreeTicketArmor,
        FreeRareTicketArmor,
        ThreeGradeTicketArmor,
        FourGradeTicketAlly,
        FourGradeTicketWeapon,
        FourGradeTicketArmor,
        LeaderSoulstone,
        AllySoulstone,
        Max
    }

    /// <summary>
    /// Piece is 16, after Max at 15.
    /// </summary>
    public enum MaterialTypes : byte
    {
        None,
        Skill,
        Team,
        Soulstone,
        Reinforce,
        Exp,
        Gold,
        Quest,
        Gather,
        Dig,
        Rivival,
        BoxKey,
        DungeonCoin,
        GachaTicket,
        Etc,
        Max,
        Piece
    }

    /// <summary>
    /// The member names are lower case. Enum.ToString returns them exactly as written, so field
    /// gives "field", and the default Enum.Parse only accepts that exact case.
    /// </summary>
    public enum MetadataGroupTypes
    {
        quest,
        field,
        party
    }

    /// <summary>
    /// Backed by uint; None is 0 and Bonus is the only bit.
    /// </summary>
    [Flags]
    public enum MonsterFlags : uint
    {
        None,
        Bonus = 1
    }

    public enum MonsterSkillCastTypes : byte
    {
        None,
        MyHP,
        Alone,
        BattleTurn,
        Max
    }

    /// <summary>
    /// SuperBoss, Partycontrol and Rampage take 5 to 7, after Max at 4.
    /// </summary>
    public enum MonsterTypes : byte
    {
        None,
        Normal,
        Elite,
        Boss,
        Max,
        SuperBoss,
        Partycontrol,
        Rampage
    }

    /// <summary>
    /// Walk is 0 and therefore the default; WAIT is 3, after Max at 2.
    /// </summary>
    public enum MoveTowardTypes
    {
        Walk,
        Run,
        Max,
        WAIT
    }

    /// <summary>
    /// Backed by byte and has no Max member; values run from MOVING_NONE at 0 to MOVING_STOPPED at
    /// 3.
    /// </summary>
    public enum MovingTypes : byte
    {
        MOVING_NONE,
        MOVING_JOYSTICK,
        MOVING_TARGET,
        MOVING_STOPPED
    }
}
