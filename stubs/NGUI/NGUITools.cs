// Stand-in for NGUI's NGUITools (helpers over the object model), written from the scripts' calls.
using UnityEngine;

public static class NGUITools
{
	// A new empty child of the parent, on the parent's layer.

	// A copy of the prefab made a child of the parent, its local transform reset.
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.SetParent(null, false);
		Object.Destroy(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	// The camera drawing the layer: the UI cameras first, then any camera.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uc in UICamera.list)
		{
			Camera cam = uc != null ? uc.cachedCamera : null;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.GetComponentInParent<T>();
	}
}
