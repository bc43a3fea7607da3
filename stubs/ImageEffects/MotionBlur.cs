// Stand-in for Unity's standard image effect MotionBlur (blends past frames), written from the scripts' calls.
using UnityEngine;

public class MotionBlur : ImageEffectBase
{
	public float blurAmount = 0.8f;
}
