/*
 * Moves a platform back and forth between the two ends of its position and rotation tweens. Start
 * collects child colliders named "sensor" and schedules the first move. OnMoveDone schedules the
 * next move 3.5 s later unless one is already pending. EnterPlayer parents the player to the
 * platform, pauses player control and moves again 1.5 s later. When the player leaves the trigger,
 * ExitPlayer restores the old parent 0.5 s later. DockingLand turns the landing sensor into a
 * trigger until the next Move and enables every sensor except the one that fired.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveLandTrigger : MonoBehaviour
{
    private bool bReverseMove;

    [HideInInspector]
    public bool CharacterIsIn = false;

    private List<Collider> sensors = new List<Collider>();
    private Transform m_OrgParent;
    private TweenPosition m_TweenPos;
    private TweenRotation m_TweenRot;
    void Awake()
    {
        m_TweenPos = GetComponent<TweenPosition>();
        m_TweenRot = GetComponent<TweenRotation>();
        // The tweens start disabled so they run only when Move plays them.
        m_TweenPos.enabled = false;
        m_TweenRot.enabled = false;
    }

    void Start()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (child.name == "sensor")
            {
                sensors.Add(child.GetComponent<Collider>());
            }
        }

        OnMoveDone();
    }

    public void OnMoveDone()
    {
        if (IsInvoking("Move") == false)
        {
            // 5.0 - 1.5 gives a 3.5 s wait.
            Invoke("Move", 5.0f - 1.5f);
        }
    }

    private void Move()
    {
        // The docked land collider goes back to solid before the platform leaves.
        if (dockingLandSensor != null)
        {
			dockingLandSensor.isTrigger = false;
            dockingLandSensor = null;
        }
        // The flag flips before use, so the first Move, starting from false, plays the tweens in
        // reverse.
        bReverseMove = !bReverseMove;
        if (bReverseMove)
        {
            m_TweenPos.PlayReverse();
            m_TweenRot.PlayReverse();
        }
        else
        {
            m_TweenPos.PlayForward();
            m_TweenRot.PlayForward();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Invoke("ExitPlayer", 0.5f);
        }
    }

    public void EnterPlayer()
    {
        // The old parent is saved so ExitPlayer can restore it.
        m_OrgParent = PlayerHeros.Player.transform.parent;
        PlayerHeros.Player.transform.parent = transform;
        CharacterIsIn = true;
        PlayerControlManager.Pause();
        // Any pending move is replaced by one 1.5 s from now.
        CancelInvoke("Move");
        Invoke("Move", 1.5f);
    }
    public void ExitPlayer()
    {
        PlayerHeros.Player.transform.parent = m_OrgParent;
        CharacterIsIn = false;
    }

    Collider dockingLandSensor;
    public void DockingLand(Collider sensorLand, Collider sensorTrigger)
    {
        dockingLandSensor = sensorLand;
		dockingLandSensor.isTrigger = true;

		foreach( Collider sensor in sensors )
		{
			if( sensor == sensorTrigger )
			{
				sensor.enabled = false;
			}
			else
			{
				sensor.enabled = true;
			}
		}
    }
}
