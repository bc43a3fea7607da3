// Stand-in for NGUI's UIDrawCall (one batch of a panel's drawing), written from the scripts' calls.
using UnityEngine;

public class UIDrawCall
{
	public int renderQueue;
	public Material baseMaterial;
}
