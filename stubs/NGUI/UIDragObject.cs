// Stand-in for NGUI's UIDragObject (moves a target by the drag), written from the scripts' calls.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;

	void OnDrag(Vector2 delta)
	{
		if (!enabled || target == null) return;
		Vector3 offset = new Vector3(delta.x, delta.y, 0f);
		target.localPosition += offset;
		OnMoved(offset);
	}

	protected virtual void OnMoved(Vector3 delta) { }

	// Stops what is left of the drag movement (there is no momentum here).
	public void CancelMovement() { }
}
