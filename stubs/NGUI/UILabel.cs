// Stand-in for NGUI's UILabel (a text widget), written from the scripts' calls.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] bool mOverflowEllipsis;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Max(1, value); ProcessText(); }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; ProcessText(); }
	}

	public bool overflowEllipsis
	{
		get { return mOverflowEllipsis; }
		set { mOverflowEllipsis = value; }
	}

	// Size of the text as printed (wide characters count one font size, others half).
	public Vector2 printedSize
	{
		get { return NGUIText.CalculatePrintedSize(processedText, mFontSize); }
	}

	// The text as shown: under ClampContent, cut to the width (ending in "..." when asked).
	public string processedText
	{
		get
		{
			if (mOverflow != Overflow.ClampContent) return mText;
			if (NGUIText.LineWidth(NGUIText.StripSymbols(mText), mFontSize) <= width) return mText;
			string plain = NGUIText.StripSymbols(mText);
			string tail = mOverflowEllipsis ? "..." : "";
			float max = width - NGUIText.LineWidth(tail, mFontSize);
			float w = 0f;
			int n = 0;
			while (n < plain.Length && w + NGUIText.CharWidth(plain[n], mFontSize) <= max)
			{
				w += NGUIText.CharWidth(plain[n], mFontSize);
				n++;
			}
			return plain.Substring(0, n) + tail;
		}
	}

	// Resizing labels take the size of their text.
	void ProcessText()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
		Vector2 size = NGUIText.CalculatePrintedSize(mText, mFontSize);
		if (mOverflow == Overflow.ResizeFreely) width = Mathf.CeilToInt(size.x);
		height = Mathf.CeilToInt(size.y);
	}

	public void AssumeNaturalSize() { ProcessText(); }

	public void UpdateNGUIText() { ProcessText(); }

	public override void MakePixelPerfect() { ProcessText(); }
}
