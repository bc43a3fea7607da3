/*
 * Draws the editor gizmo for a monster spawn. An area draws a wire box spanning width by height on
 * X and Z, centred on the object. A point draws a 0.5-radius sphere. Both turn red when selected.
 */
using UnityEngine;


public class MonsterSpawnArea : MonoBehaviour {
	public enum SpawnTypes
	{	SpawnArea,
		SpawnPoint,
	}

	public SpawnTypes m_Type;
	public Rect		  m_SpawnArea = new Rect( 0.0f, 0.0f, 4.0f, 4.0f);

	void OnDrawGizmos() 
	{
		Color	drawColor = new Color(1, 1, 1);
		drawColor.a = 0.9f;
		DrawGizmo(drawColor);
	}
	
	void OnDrawGizmosSelected()
	{
		DrawGizmo(new Color(1, 0, 0));
	}
	
	void DrawGizmo(Color clr)
	{
		Gizmos.color = clr;
		Vector3 v = new Vector3(0, 0.5f, 0);
		// Only the rect's width and height are used; its x and y are ignored here.
		v.x = m_SpawnArea.width;
		v.z = m_SpawnArea.height;
		if( m_Type == SpawnTypes.SpawnArea )
			Gizmos.DrawWireCube(transform.position, v);
		else
			Gizmos.DrawSphere(transform.position, 0.5f);
	}
}
