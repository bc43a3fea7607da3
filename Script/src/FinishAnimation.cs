/*
 * Runs the Finish callback, if assigned, when OnAnimationFinish is called.
 */
using UnityEngine;

public class FinishAnimation : MonoBehaviour
{
    public System.Action Finish;

    public void OnAnimationFinish()
    {
        if (Finish != null)
        {
            Finish();
        }
    }
}
