// Stand-in for FX Maker's NsEffectManager (run-time control of effect objects), written from the scripts' calls.
using UnityEngine;

public static class NsEffectManager
{
	// Sets the play speed of the animations under the object.
	public static void AdjustSpeedRuntime(GameObject target, float speedRate)
	{
		if (target == null) return;
		foreach (Animation anim in target.GetComponentsInChildren<Animation>(true))
			foreach (AnimationState state in anim) state.speed = speedRate;
	}
}
