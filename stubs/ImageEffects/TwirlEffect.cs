// Stand-in for Unity's standard image effect TwirlEffect (twists the camera image), written from the scripts' calls.
using UnityEngine;

public class TwirlEffect : ImageEffectBase
{
	public Vector2 radius = new Vector2(0.3f, 0.3f);
	public float angle = 50f;
}
