/*
 * Holds per-scene distance, vertical and horizontal values editable in the Inspector.
 */
using UnityEngine;

public class SceneSetting : MonoBehaviour
{
	public float distance = 13.0f;
	public float vertical = 35.0f;
	public float horizontal = 180;
}
