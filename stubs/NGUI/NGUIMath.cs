// Stand-in for NGUI's NGUIMath (widget geometry), written from the scripts' calls.
using UnityEngine;

public static class NGUIMath
{

	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	}

	// The box around the widgets under content, in the space of relativeTo (widgets' own
	// rectangles from their size and pivot).
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			Vector2 po = w.pivotOffset;
			float x0 = -po.x * w.width, y0 = -po.y * w.height;
			Vector3[] corners =
			{
				new Vector3(x0, y0, 0f), new Vector3(x0 + w.width, y0 + w.height, 0f)
			};
			foreach (Vector3 c in corners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
				if (!any) { min = max = p; any = true; }
				else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
			}
		}
		if (!any) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
