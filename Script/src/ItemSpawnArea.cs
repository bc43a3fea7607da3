/*
 * Marks an item spawn point in the scene and draws it as a unit cube gizmo: white when not
 * selected, yellow when selected.
 */
using UnityEngine;

public class ItemSpawnArea : MonoBehaviour {
	public int m_GroupIndex;
	public int m_Index;

	public void AutoSelect()
	{
		// The group index comes from the parent's name and the point index from this object's
		// name, from the text after the first underscore. For example, a parent named "Group_3"
		// and an object named "Item_7" give 3 and 7. A name without an underscore leaves the old
		// value, and text after the underscore that is not a number makes int.Parse throw.
		string strGroupName = transform.parent.name;
		string[] splitGroup = strGroupName.Split(new char[] {'_'});
		if( splitGroup.Length >= 2 )
		{
			m_GroupIndex = int.Parse(splitGroup[1]);
		}
		
		string strName = gameObject.name;
		string[] split = strName.Split(new char[] {'_'});
		if( split.Length >= 2 )
		{
			m_Index = int.Parse(split[1]);
		}
	}
	
	void OnDrawGizmos() 
	{
		Color	drawColor = new Color(1, 1, 1);
		drawColor.a = 0.9f;
		DrawGizmo(drawColor);
	}
	
	void OnDrawGizmosSelected()
	{
		DrawGizmo(Color.yellow);
	}
	
	void DrawGizmo(Color clr)
	{
		Gizmos.color = clr;
		Gizmos.DrawCube(transform.position, Vector3.one);
	}
}
