/*
 * Pairs an index with a GameObject as a plain record with no behaviour.
 */
using UnityEngine;

public class A2XInfinityScrollItem
{
	public int m_Index;
	public GameObject m_GameObject;
}
