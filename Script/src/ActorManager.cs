/*
 * Each factory makes a bare GameObject, puts a model under it, adds the actor component, then
 * fills that component's Status and Feature, from a data table for allies and monsters, from the
 * id alone for NPCs, or from received JSON for other users. Unknown ally or monster ids are logged
 * and give null before any object is made.
 */
using UnityEngine;
using fastJSON;

/// <summary>
/// Builds actors: an object named for the actor, its model as a child, then the actor component,
/// whose Awake takes the model.
/// </summary>
public static class ActorManager
{
    public static T CreateHero<T>(string gender) where T : CHero
    {
        GameObject go = new GameObject("Hero");
        // No table is read for a hero: the gender alone picks the model and is copied into
        // Feature.
        CHeroModel.CreateActorModel(gender, go);

        T hero = go.AddComponent<T>();
        hero.Feature.Gender = gender;
        return hero;
    }

    /// <summary>
    /// Without loadModel the ally holds only its data; MakeAllyModel adds the model later.
    /// </summary>
    public static CAlly CreateAllyCharacter(string id, bool loadModel = true)
    {
        // Reads the ally table; an unknown id stops here, so no empty GameObject is left behind.
        AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(id);
        if (info == null)
        {
            A2X.LogError("CreateAllyCharacter unknown id : " + id);
            return null;
        }

        GameObject go = new GameObject(id);
        // Skipping the model leaves the ally for MakeAllyModel, which attaches one later through
        // SetModel.
        if (loadModel)
            CActorModel.CreateActorModel(info.Model, go);

        CAlly ally = go.AddComponent<CAlly>();
        ally.Status.ID = id;
        ally.Status.NAME = info.Name;
        ally.Status.CLASS = info.ClassId;
        ally.Status.JOB = info.JobId;
        ally.Status.ATTR = info.ElementId;
        ally.Status.GRADE = info.Grade;
        ally.Status.IFF = IFFType.Ally;
        ally.Feature.Gender = info.Gender;
        return ally;
    }

    public static void MakeAllyModel(CAlly ally)
    {
        // The id stored in Status.ID at creation is the key back into the ally table; no row means
        // no model.
        AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(ally.Status.ID);
        if (info == null)
            return;

        CActorModel model = CActorModel.CreateActorModel(info.Model, ally.gameObject);
        // SetModel runs only when a model was actually created.
        if (model != null)
            ally.SetModel(model);
    }

    /// <summary>
    /// Outside a battle the monster is a field monster that walks the map.
    /// </summary>
    public static CMonster CreateEnemyMonster(string id)
    {
        MonsterEnemyInfo info = MonsterEnemyData.GetData(id);
        if (info == null)
        {
            A2X.LogError("CreateEnemyMonster unknown id : " + id);
            return null;
        }

        GameObject go = new GameObject(id);
        // Unlike allies, the monster's model is looked up by the monster id itself, not by a Model
        // field.
        CActorModel.CreateActorModel(id, go);

        // The component type is fixed at creation, so a monster made outside battle stays a
        // CFieldMonster.
        CMonster monster = BattleManager.IsBattle ? go.AddComponent<CMonster>() : go.AddComponent<CFieldMonster>();
        monster.Status.ID = id;
        monster.Status.NAME = info.Name;
        monster.Status.ATTR = info.ElementId;
        monster.Status.IFF = IFFType.Enemy;
        // The base attack is the table's basic skill, with an empty second argument.
        monster.Skill.SetBaseAttack(info.BasicSkillId, string.Empty);
        return monster;
    }

    public static CNPC CreateNPC(string id, Transform spawn)
    {
        GameObject go = new GameObject(id);
        // With a null spawn the NPC stays at the world origin with no rotation.
        if (spawn != null)
        {
            go.transform.position = spawn.position;
            go.transform.rotation = spawn.rotation;
        }

        CActorModel.CreateActorModel(id, go);

        CNPC npc = go.AddComponent<CNPC>();
        npc.Status.ID = id;
        npc.Status.NAME = id;
        npc.Status.IFF = IFFType.Ally;
        return npc;
    }

    /// <summary>
    /// Fills another user's status and look from his lobby data ("account", "character").
    /// </summary>
    public static AccountInfo SettingOtherHero(ref CStatus status, ref CFeature feature, JsonData data)
    {
        // A missing "account" leaves a default AccountInfo, whose usn and nick_name then go into
        // the status.
        AccountInfo account = new AccountInfo();
        JsonData accountData = data.GetObject("account");
        if (accountData != null)
            account.SetData(accountData, false);

        CharDefault charDefault = CharDefault.Create(data.GetObject("character"), false);
        // USN, NAME and IFF are set after SetData, so they override whatever SetData wrote.
        status.SetData(charDefault);
        status.USN = account.usn;
        status.NAME = account.nick_name;
        status.IFF = IFFType.Ally;
        feature.SetData(charDefault);
        return account;
    }

    public static void SettingOtherHero(COtherHero other, JsonData data)
    {
        // The hero's Status and Feature fields are filled in place through ref.
        other.Account = SettingOtherHero(ref other.Status, ref other.Feature, data);
    }
}
