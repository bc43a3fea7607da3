// Stand-in for Unity's standard image effect FastBloom (glow around bright parts), written from the scripts' calls.
using UnityEngine;

public class FastBloom : MonoBehaviour
{
	public float threshhold = 0.25f;
	public float intensity = 0.75f;
	public int blurIterations = 1;
}
