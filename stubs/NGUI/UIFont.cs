// Stands in for the UI kit's bitmap font: a plain stand-in that keeps the font's size and spacing and
// measures text as if every character took half the font's height in width. Nothing is drawn.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	/// <summary>
	/// How wide a character is taken to be, in parts of the font's height.
	/// </summary>
	internal const float GlyphWidth = 0.5f;

	[SerializeField] BMFont mFont = new BMFont();
	[SerializeField] int mSpacingY = 0;

	public BMFont bmFont
	{
		get { return mFont; }
	}

	public int size
	{
		get { return mFont.charSize; }
	}

	public int verticalSpacing
	{
		get { return mSpacingY; }
		set { mSpacingY = value; }
	}

	/// <summary>
	/// The size the text takes, in parts of the font size: x the width of its longest line, y its lines
	/// with their spacing.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		Vector2 v = Measure(text, encoding);
		if (v.y > 1f && size > 0) v.y += (v.y - 1f) * mSpacingY / (float)size;
		return v;
	}

	internal static Vector2 Measure(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, PrintedLength(line, encoding));
		return new Vector2(longest * GlyphWidth, lines.Length);
	}

	/// <summary>
	/// How many characters of the line are printed: colour codes ([rrggbb] and [-]) are not, when the
	/// label reads them.
	/// </summary>
	internal static int PrintedLength(string line, bool encoding)
	{
		if (!encoding) return line.Length;
		int count = 0;
		for (int i = 0; i < line.Length; ++i)
		{
			int skip = NGUITools.ParseSymbol(line, i);
			if (skip > 0) { i += skip - 1; continue; }
			++count;
		}
		return count;
	}
}

/// <summary>
/// The glyph data of a bitmap font; only its character size is kept.
/// </summary>
[System.Serializable]
public class BMFont
{
	[SerializeField] int mSize = 16;

	public int charSize
	{
		get { return mSize; }
		set { mSize = value; }
	}
}
