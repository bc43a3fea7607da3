// Stand-in for NGUI's UIAtlas (a sprite sheet), written from the scripts' calls.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}
}
