/*
 * Marks an NPC spawn point and draws a radius-1 sphere gizmo that turns cyan when selected.
 */
using UnityEngine;

public class NPCSpawnArea : MonoBehaviour {
    public int m_Index;
	public string m_Id;

	public void AutoSelect()
	{		
		string strName = gameObject.name;
		string[] split = strName.Split(new char[] {'_'});
		if( split.Length >= 2 )
		{
			// For example, "NPC_4" gives index 4 and id "NPC_4". Text after the underscore that is
			// not a number makes int.Parse throw.
			m_Index = int.Parse(split[1]);
		}

		m_Id = strName;
	}

    void OnDrawGizmos()
    {
        Color drawColor = new Color(1, 1, 1);
        drawColor.a = 0.9f;
        DrawGizmo(drawColor);
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmo(new Color(0, 1, 1));
    }

    void DrawGizmo(Color clr)
    {
        Gizmos.color = clr;
        Gizmos.DrawSphere(transform.position, 1.0f);
    }
}
