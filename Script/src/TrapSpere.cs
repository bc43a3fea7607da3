/*
 * MonoBehaviour exposing a trigger object and a wait time defaulting to two.
 */
using UnityEngine;

public class TrapSpere : MonoBehaviour {

    public GameObject       m_TriggerObject;
    public float            m_WaitTime      = 2f;

}
