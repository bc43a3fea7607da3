// Stand-in for NGUI's UIWidget (size, depth, colour and pivot of a UI element), written from the scripts' calls.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Material mMat;

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(2, value); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(2, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	// Offset of the pivot from the bottom-left corner, in parts of the size (0..1).
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public virtual Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : null; }
		set { }
	}

	public virtual Shader shader
	{
		get { return mMat != null ? mMat.shader : null; }
		set { }
	}

	public virtual void MakePixelPerfect() { }
}
