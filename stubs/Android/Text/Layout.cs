// Stand-in for Android.Text.Layout (Mono.Android): lines of text placed in a given width, drawn onto a Canvas.
using System;
using System.Collections.Generic;
using Android.Graphics;
using SkiaSharp;

namespace Android.Text
{
	public abstract class Layout
	{
		readonly TextPaint paint;
		readonly int width;
		readonly Alignment alignment;
		// Each line's text (trailing spaces included) and the width of its ink part (trailing spaces left out).
		readonly List<(string Text, float Width)> lines = new List<(string, float)>();
		// Baselines, and the bottom of the last line.
		readonly List<int> baselines = new List<int>();
		readonly int height;

		// Lines break after spaces where they can, inside a word where it alone is wider than the width, and at '\n'.
		// Line heights: descent - ascent (with includePad: top/bottom for the first/last line) times spacingMult plus
		// spacingAdd, the last line without the extra spacing.
		internal Layout(string text, TextPaint paint, int width, Alignment alignment, float spacingAdd, float spacingMult, bool includePad)
		{
			this.paint = paint;
			this.width = width;
			this.alignment = alignment;
			foreach (var paragraph in text.Split('\n'))
				BreakLines(paragraph);

			var fm = paint.GetFontMetricsInt();
			paint.NativeFont.GetFontMetrics(out SKFontMetrics metrics);
			int top = (int)Math.Floor(metrics.Top);
			int bottom = (int)Math.Ceiling(metrics.Bottom);
			int y = 0;
			for (int i = 0; i < lines.Count; i++)
			{
				int above = includePad && i == 0 ? -top : -fm.Ascent;
				int below = includePad && i == lines.Count - 1 ? bottom : fm.Descent;
				int extra = i == lines.Count - 1 ? 0 : (int)Math.Round((fm.Descent - fm.Ascent) * (spacingMult - 1) + spacingAdd);
				baselines.Add(y + above);
				y += above + below + extra;
			}
			height = y;
		}

		void BreakLines(string paragraph)
		{
			var widths = paragraph.Length == 0 ? new float[0] : paint.NativeFont.GetGlyphWidths(paragraph, null);
			// the glyphs are one per code point: the char index where each starts
			var starts = new List<int>();
			for (int i = 0; i < paragraph.Length; i += char.IsSurrogatePair(paragraph, i) ? 2 : 1)
				starts.Add(i);
			starts.Add(paragraph.Length);

			int first = 0;
			do
			{
				float lineWidth = 0, inkWidth = 0;
				int lastBreak = -1;
				float lastBreakInk = 0;
				int g = first;
				for (; g < widths.Length; g++)
				{
					bool isSpace = paragraph[starts[g]] == ' ';
					if (!isSpace && g > first && lineWidth + widths[g] > width)
						break;
					lineWidth += widths[g];
					if (isSpace)
					{
						lastBreak = g + 1;
						lastBreakInk = inkWidth;
					}
					else
						inkWidth = lineWidth;
				}
				int end = g;
				if (g < widths.Length && lastBreak > first)
				{
					end = lastBreak;
					inkWidth = lastBreakInk;
				}
				lines.Add((paragraph.Substring(starts[first], starts[end] - starts[first]), inkWidth));
				first = end;
			}
			while (first < widths.Length);
		}

		public int Height => height;

		// Draws the lines with the top of the first at y = 0 and the alignment applied within the width.
		public void Draw(Canvas canvas)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				float x = 0;
				if (alignment == Alignment.AlignCenter)
					x = (width - lines[i].Width) / 2;
				else if (alignment == Alignment.AlignOpposite)
					x = width - lines[i].Width;
				canvas.DrawText(lines[i].Text, x, baselines[i], paint);
			}
		}

		// Java enum Layout.Alignment.
		public sealed class Alignment
		{
			Alignment() { }
			public static Alignment AlignNormal { get; } = new Alignment();
			public static Alignment AlignCenter { get; } = new Alignment();
			public static Alignment AlignOpposite { get; } = new Alignment();
		}
	}
}
