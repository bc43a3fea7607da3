using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Non-generic side of HasParent: keeps every shared parent so all overlays can be shown or hidden
/// together.
/// </summary>
public class Has_Parent_Base : MonoBehaviour
{
	protected static List<GameObject> ms_AllParents = new List<GameObject>();

	/// <summary>
	/// Shows or hides the parents of every HasParent overlay kind.
	/// </summary>
	public static void Show(bool isShow)
	{
		ms_AllParents.RemoveAll(p => p == null);
		foreach (GameObject parent in ms_AllParents)
			parent.SetActive(isShow);
	}
}
