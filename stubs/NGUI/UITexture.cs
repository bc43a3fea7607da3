// Stand-in for NGUI's UITexture (a widget drawing one texture), written from the scripts' calls.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;
	[SerializeField] bool mFixedAspect;

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : base.mainTexture; }
		set { mTexture = value; }
	}

	public override Shader shader
	{
		get { return mShader; }
		set { mShader = value; }
	}

	public bool fixedAspect
	{
		get { return mFixedAspect; }
		set { mFixedAspect = value; }
	}

	public override void MakePixelPerfect()
	{
		if (mTexture != null)
		{
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}
