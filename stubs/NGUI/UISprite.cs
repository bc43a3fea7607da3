// Stand-in for NGUI's UISprite (a sprite of an atlas), written from the scripts' calls.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	bool m_grayScale;

	// The size of the hole cut out of the sprite (a dimmed cover with a window).
	public Vector2 CutSize;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	// Drawn in grey (held only; drawing has no effect).
	public void GrayScale(bool isGray) { m_grayScale = isGray; }

	public bool IsGray() { return m_grayScale; }

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { }
	}
}
