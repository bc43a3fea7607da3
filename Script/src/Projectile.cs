/*
 * Launches a visual projectile from an attacker's body toward a battle cell and reports through a
 * callback whether it was aimed at a living target. Create registers the new component in a static
 * per-shooter list. Init then sets the start point, target point and speed, building the model in
 * CreateInstance. Go starts the flight coroutine and a two-second destroy timer; whichever ends
 * first destroys the object, and OnDestroy unregisters it and passes isTarget to On_Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Projectile : MonoBehaviour {

    const float DEFALUT_SPEED = 30.0f;

    BattleCell targetCell;
    int shooter_objectID;
    Vector3 from;
    Vector3 to;
    float speed;
    public System.Action<bool> On_Finish;
    bool isTarget = true;

    /// <summary>
    /// Holds in-flight projectiles grouped by shooter BattleObjectId. OnDestroy drops a list once
    /// it is empty, so a key exists only while that shooter has shots alive.
    /// </summary>
    static public Dictionary<int, List<Projectile>> ProjectileList = new Dictionary<int, List<Projectile>>();

    public static Projectile Create( string key, CActor attacker, BattleCell targetCell, System.Action<bool> onHitTarget = null)
    {
        GameObject go = new GameObject("Projectile");
        Projectile controller = go.AddComponent<Projectile>();

        if (ProjectileList.ContainsKey(attacker.BattleObjectId))
        {
            ProjectileList[attacker.BattleObjectId].Add(controller);
        }
        else
        {
            List<Projectile> datas = new List<Projectile>();
            datas.Add(controller);
            ProjectileList.Add(attacker.BattleObjectId, datas);
        }

        // Init runs before On_Finish is assigned and before Go, so the coroutine starts with from,
        // to and speed already set.
        controller.Init(key, attacker, targetCell);
        controller.On_Finish = onHitTarget;
        controller.Go();
        return controller;
    }

    public void Init(string key, CActor attacker, BattleCell targetCell)
    {
        this.targetCell = targetCell;

        this.shooter_objectID = attacker.BattleObjectId;

        var info = attacker.m_CurrentAttack.VisualInfo;

        KeyInfo keyInfo = info.GetKey(key);
        
        if (keyInfo == null) 
            A2X.Log("keyInfo is null = "+attacker.Status.NAME +" - "+ attacker.m_CurrentAttack.ID+ " - "+key);

        // from must be set before CreateInstance, because the ground-aim branch there copies
        // from.y into to.
        from = attacker.GetDummy("body").position;

        // When keyInfo is null the shot aims at the target's body dummy instead.
        string dummy = keyInfo != null ? keyInfo.Dummy : "body";

        CreateInstance(attacker, targetCell, dummy);

        this.speed = info.ProjectileSpeed;
        // Speeds below 1, including an unset 0, fall back to 30 units per second.
        if (this.speed < 1) this.speed = DEFALUT_SPEED;

    }
 
    public void Go()
    {
        // The timer caps flight at two seconds: at speed 30 a shot covers at most 60 units before
        // it is destroyed and On_Finish runs anyway.
        Destroy(this.gameObject, 2.0f);

        StartCoroutine(UpdateShot());
    }

    GameObject CreateInstance(CActor attacker, BattleCell target, string dummy)
    {
        var info = attacker.m_CurrentAttack.VisualInfo;

        GameObject shootPrefab = ResourceDB.CreateInstance(info.Projectile);

        if( null == shootPrefab )
        {
            A2X.Log("shootPrefab is null!!! = " + info.Projectile);
            shootPrefab = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            shootPrefab.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }
        // The model takes the attacker's layer. On Character2 it also gets
        // SkillVisualLayerController, which later moves it to Character.
        UI_Utill.ChangeAllLayerMask(shootPrefab, attacker.ModelObject.layer);

        if (attacker.ModelObject.layer == LayerMask.NameToLayer("Character2"))
        {
            shootPrefab.AddComponent<SkillVisualLayerController>();
        }

        shootPrefab.transform.parent = transform;
        shootPrefab.transform.localPosition = Vector3.zero;

        // 데미지 조건의 대상이 다르다면 몸체 발사
        if (target.Member != null && !target.Member.IsDied )
        {
            if (target.Member.Actor.IsDeadSign)
            {
                // 데드 사인이 어태커와 일치하지 않는다면 몸체 발사
                // 일치한다면 지정 더미 발사
                isTarget = target.Member.Actor.IsContainHitMeAttaker(attacker.BattleObjectId);
            }
            else
            {
                isTarget = true;
            }
        }
        else
        {
            isTarget = false;
        }

        // isTarget is true only for a living member that is not dead-signed, or whose hit list
        // includes this attacker. Otherwise the shot flies to the cell at launch height.
        if (isTarget)
        {
            to = target.Member.Actor.GetDummy(dummy).position;
        }
        else
        {
            to = target.transform.position;
            to.y = from.y;

            var dir = (to - from).normalized;
        }

        return shootPrefab;
    }

    void OnDestroy()
    {
        if (ProjectileList.ContainsKey(shooter_objectID))
        {
            List<Projectile> datas = ProjectileList[shooter_objectID];
            datas.Remove(this);

            if (datas.Count <= 0)
            {
                ProjectileList.Remove(shooter_objectID);
            }
        }

        if (On_Finish != null) {
            On_Finish(isTarget);
            On_Finish = null;
        }
    }

    IEnumerator UpdateShot()
    {
        transform.position = from;
        // MoveTowards lands exactly on to, so the loop ends. For example, speed 30 at 0.02 seconds
        // per frame moves the shot 0.6 units per frame.
        while ( transform.position != to )
        {
            float t = speed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, to, t);

            transform.LookAt(to);

            yield return null;
        }

        Destroy(gameObject);
    }
}
