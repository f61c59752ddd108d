// Stands in for the UI kit's text label: a plain stand-in that keeps the label's text, font and line
// settings and works out how many lines the text takes. Nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] bool mEncoding = true;
	[SerializeField] bool mShrinkToFit = false;
	[SerializeField] bool mPassword = false;
	[SerializeField] UIFont.SymbolStyle mSymbols = UIFont.SymbolStyle.Uncolored;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public UIFont font
	{
		get { return mFont; }
		set { mFont = value; }
	}

	/// <summary>
	/// Width in pixels past which a line wraps; 0 never wraps.
	/// </summary>
	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { mMaxLineWidth = value; }
	}

	/// <summary>
	/// How many lines are shown at most; 0 shows them all, 1 keeps the text on one line.
	/// </summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value; }
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set { mMaxLineCount = value ? 0 : 1; }
	}

	/// <summary>
	/// Whether colour codes such as [ff0000] and [-] in the text are read as colours rather than shown.
	/// </summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { mEncoding = value; }
	}

	public bool shrinkToFit
	{
		get { return mShrinkToFit; }
		set { mShrinkToFit = value; }
	}

	/// <summary>
	/// Whether the text is shown as stars.
	/// </summary>
	public bool password
	{
		get { return mPassword; }
		set { mPassword = value; }
	}

	public UIFont.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set { mSymbols = value; }
	}

	/// <summary>
	/// The font size in pixels: the font's own, or the label's scale when it has no font.
	/// </summary>
	float charSize
	{
		get { return mFont != null ? mFont.size : cachedTransform.localScale.y; }
	}

	/// <summary>
	/// The text as it would be shown: wrapped at the line width and cut to the most lines allowed.
	/// </summary>
	public string processedText
	{
		get
		{
			string shown = mPassword ? new string('*', mText.Length) : mText;
			string[] source = (mMaxLineCount == 1 ? shown.Replace("\n", " ") : shown).Split('\n');
			List<string> lines = new List<string>();
			float size = charSize;
			int perLine = (mMaxLineWidth > 0 && size > 0f) ? Mathf.Max(1, Mathf.FloorToInt(mMaxLineWidth / (size * UIFont.GlyphWidth))) : 0;

			foreach (string line in source)
			{
				if (perLine == 0) { lines.Add(line); continue; }
				WrapLine(line, perLine, lines);
			}
			if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
			return string.Join("\n", lines.ToArray());
		}
	}

	/// <summary>
	/// Breaks a line at spaces so that no piece is longer than the given count of printed characters
	/// (a word longer than that is cut).
	/// </summary>
	void WrapLine(string line, int perLine, List<string> lines)
	{
		StringBuilder current = new StringBuilder();
		foreach (string word in line.Split(' '))
		{
			string w = word;
			while (UIFont.PrintedLength(w, mEncoding) > perLine)
			{
				if (current.Length > 0) { lines.Add(current.ToString()); current.Length = 0; }
				lines.Add(w.Substring(0, perLine));
				w = w.Substring(perLine);
			}
			int have = UIFont.PrintedLength(current.ToString(), mEncoding);
			if (current.Length > 0 && have + 1 + UIFont.PrintedLength(w, mEncoding) > perLine)
			{
				lines.Add(current.ToString());
				current.Length = 0;
			}
			if (current.Length > 0) current.Append(' ');
			current.Append(w);
		}
		lines.Add(current.ToString());
	}

	/// <summary>
	/// The printed size in parts of the font size: x the width, y the number of lines.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			Vector2 size = mFont != null ? mFont.CalculatePrintedSize(processedText, mEncoding, mSymbols) : UIFont.Measure(processedText, mEncoding);
			size.x = Mathf.Max(size.x, 0.01f);
			size.y = Mathf.Max(size.y, 0.01f);
			return size;
		}
	}

	public override void MakePixelPerfect()
	{
		if (mFont != null)
		{
			Vector3 scale = cachedTransform.localScale;
			scale.x = mFont.size;
			scale.y = mFont.size;
			cachedTransform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
