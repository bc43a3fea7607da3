/*
 * On Awake, sets the first shared material's queue to 3000, then sets each material to the
 * matching entry of m_RenderQueueNums, up to the shorter of the two lengths.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ObjSetRenderQueue : MonoBehaviour {
	public	int[]	m_RenderQueueNums;
	int	m_RenderQueueNum=3000;
	
	void Awake()
	{
		// Nothing changes when m_RenderQueueNums is null.
		if (!GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial || m_RenderQueueNums == null)
			return;

		GetComponent<Renderer>().sharedMaterial.renderQueue = m_RenderQueueNum;
		for( int i=0 ; i < m_RenderQueueNums.Length && i < GetComponent<Renderer>().sharedMaterials.Length; i++ )
			GetComponent<Renderer>().sharedMaterials[i].renderQueue = m_RenderQueueNums[i];
	}
}
