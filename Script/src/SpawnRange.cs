/*
 * Draws a wire sphere of radius Range at the object whenever gizmos draw, not only when it is
 * selected.
 */
using UnityEngine;

public class SpawnRange : MonoBehaviour {
	public float Range = 1.0f;
	
	public void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere( transform.position, Range );
	}
}
