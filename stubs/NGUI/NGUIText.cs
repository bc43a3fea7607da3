// Stand-in for NGUI's NGUIText (text settings and markup helpers), written from the scripts' calls.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	static readonly Regex s_symbols = new Regex(
		@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	// Removes the colour and style markup ([ff0000], [-], [b], [url=..] ...) from the text.
	public static string StripSymbols(string text)
	{
		return text == null ? null : s_symbols.Replace(text, string.Empty);
	}

	// Width of one character: full width for wide (CJK) characters, half for others.
	public static float CharWidth(char c, int fontSize)
	{
		return c >= 0x1100 ? fontSize : fontSize * 0.5f;
	}

	public static float LineWidth(string line, int fontSize)
	{
		float w = 0f;
		foreach (char c in line) w += CharWidth(c, fontSize);
		return w;
	}

	// Size of the text printed without wrapping.
	public static Vector2 CalculatePrintedSize(string text, int fontSize)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = StripSymbols(text).Split('\n');
		float w = 0f;
		foreach (string line in lines) w = Mathf.Max(w, LineWidth(line, fontSize));
		return new Vector2(w, lines.Length * fontSize);
	}
}
