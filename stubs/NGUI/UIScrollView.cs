// Stand-in for NGUI's UIScrollView (a clipped panel whose content is dragged), written from the scripts' calls.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	UIPanel m_panel;
	bool m_hasOrigin;
	Vector3 m_originPos;
	Vector2 m_originOffset;
	bool m_dragging;

	public UIPanel panel
	{
		get
		{
			if (m_panel == null) m_panel = GetComponent<UIPanel>();
			return m_panel;
		}
	}

	void Awake() { KeepOrigin(); }

	void KeepOrigin()
	{
		if (m_hasOrigin) return;
		m_hasOrigin = true;
		m_originPos = transform.localPosition;
		m_originOffset = panel != null ? panel.clipOffset : Vector2.zero;
	}

	// Moves the content (the panel and its clip area in opposite directions).
	public void MoveRelative(Vector3 relative)
	{
		KeepOrigin();
		transform.localPosition += relative;
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	// Back to the start: content at its first position, scroll bars at 0.
	public void ResetPosition()
	{
		KeepOrigin();
		transform.localPosition = m_originPos;
		if (panel != null) panel.clipOffset = m_originOffset;
		if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}

	public bool RestrictWithinBounds(bool instant) { return false; }

	// Content bounds are not tracked here.
	public void InvalidateBounds() { }

	// A wheel step: moves along the scroll direction.
	public void Scroll(float delta)
	{
		if (!enabled || delta == 0f) return;
		float step = delta * 25f;
		if (movement == Movement.Vertical) MoveRelative(new Vector3(0f, -step, 0f));
		else MoveRelative(new Vector3(step, 0f, 0f));
		if (onStoppedMoving != null) onStoppedMoving();
	}

	public void Press(bool pressed)
	{
		if (pressed == m_dragging) return;
		m_dragging = pressed;
		if (pressed) { if (onDragStarted != null) onDragStarted(); }
		else
		{
			if (onDragFinished != null) onDragFinished();
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}

	public void Drag(Vector2 delta)
	{
		if (!enabled) return;
		if (movement == Movement.Vertical) delta.x = 0f;
		else if (movement == Movement.Horizontal) delta.y = 0f;
		MoveRelative(new Vector3(delta.x, delta.y, 0f));
	}
}
