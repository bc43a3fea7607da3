// Stand-in for NGUI's UIPanel (a group of widgets with depth, alpha and clipping), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	public delegate void OnClippingMoved(UIPanel panel);

	public OnClippingMoved onClipMove;
	public List<UIDrawCall> drawCalls = new List<UIDrawCall>();
	public int startingRenderQueue = 3000;
	// Extra draw calls reserved after this panel's own (for effects drawn between panels).
	public int plusDrawCall;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] int mSortingOrder;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	// Clip region with the offset applied: centre x, y and size z, w.
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public float width { get { return GetViewSize().x; } }

	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}
}
