// Stands in for the NGUI interface kit's UILabel: a widget that keeps its text and colours;
// nothing is drawn, the printed size is worked out from a fixed glyph size.
using System;
using UnityEngine;

/// <summary>
/// A text widget.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";
	[SerializeField] private int mFontSize = 16;
	[SerializeField] private int mMaxLineCount = 0;
	[SerializeField] private Color mEffectColor = Color.black;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText != v)
			{
				mText = v;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// Colour of the shadow or outline.
	/// </summary>
	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; MarkAsChanged(); }
	}

	/// <summary>
	/// Most lines shown; 0 is no limit.
	/// </summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = Math.Max(0, value); MarkAsChanged(); }
	}

	/// <summary>
	/// The text as shown: broken into lines no wider than the widget and cut after maxLineCount lines.
	/// </summary>
	public string processedText
	{
		get { return string.Join("\n", Lines()); }
	}

	/// <summary>
	/// Size of the shown text: every glyph is half the font size wide and a line is the font size high.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			string[] lines = Lines();
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			return new Vector2(longest * GlyphWidth, (mText.Length == 0 ? 0 : lines.Length) * mFontSize);
		}
	}

	private float GlyphWidth
	{
		get { return mFontSize * 0.5f; }
	}

	private string[] Lines()
	{
		int perLine = Math.Max(1, (int)(width / GlyphWidth));
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
		foreach (string paragraph in mText.Split('\n'))
		{
			string rest = paragraph;
			while (rest.Length > perLine)
			{
				int cut = rest.LastIndexOf(' ', perLine);
				if (cut <= 0)
				{
					cut = perLine;
				}
				lines.Add(rest.Substring(0, cut).TrimEnd());
				rest = rest.Substring(cut).TrimStart();
			}
			lines.Add(rest);
		}
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount)
		{
			lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
		}
		return lines.ToArray();
	}

	/// <summary>
	/// The label takes the size of its text.
	/// </summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Vector2 size = printedSize;
		SetDimensions(Mathf.CeilToInt(size.x), Mathf.CeilToInt(size.y));
	}
}
