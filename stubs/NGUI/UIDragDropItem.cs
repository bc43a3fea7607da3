// Stand-in for NGUI's UIDragDropItem (an item dragged as a clone and dropped on a surface), written from the scripts' calls.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public bool interactable = true;

	protected bool mDragging;
	protected bool mIsClone;

	protected virtual void Awake() { }

	protected virtual void OnPress(bool isPressed)
	{
		if (!interactable) return;
		if (!isPressed && mDragging) StopDragging(null);
	}

	// Starts a drag: a clone of this item, beside it, is what moves and is dropped.
	public virtual GameObject StartDragging()
	{
		if (!interactable || mDragging) return null;
		GameObject clone = NGUITools.AddChild(transform.parent != null ? transform.parent.gameObject : null, gameObject);
		clone.transform.localPosition = transform.localPosition;
		UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
		item.mIsClone = true;
		item.mDragging = true;
		item.OnClone(gameObject);
		item.OnDragStart();
		return clone;
	}

	// Ends the drag over the surface (null for none).
	public void StopDragging(GameObject surface)
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragEnd();
		OnDragDropRelease(surface);
	}

	protected virtual void OnClone(GameObject original) { }
	protected virtual void OnDragStart() { }
	protected virtual void OnDragEnd() { }

	// The clone goes away once dropped.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mIsClone) NGUITools.Destroy(gameObject);
	}
}
