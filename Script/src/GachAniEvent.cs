/*
 * Exposes two public methods that each invoke their matching callback, onGachaStartEnd or
 * onGachaOneEnd, when one is assigned; unassigned callbacks are skipped silently.
 */
using UnityEngine;

public class GachAniEvent : MonoBehaviour {

    public System.Action onGachaStartEnd;
    public System.Action onGachaOneEnd;

    void Start()
    {
        
    }

    void Update()
    {
    }

    public void OnGachaStartEnd()
    {
        if (onGachaStartEnd != null)
        {
            onGachaStartEnd();
        }
    }

    public void OnGachaOneEnd()
    {
        if (onGachaOneEnd != null)
        {
            onGachaOneEnd();
        }
    }

}
