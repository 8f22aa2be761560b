// Stand-in for Android.Graphics.Paint (Mono.Android): colour, style and text settings, kept as a SkiaSharp SKPaint
// (colour, fill/stroke) and SKFont (typeface, size); text is measured with Skia.
using System;
using SkiaSharp;

namespace Android.Graphics
{
	public class Paint : IDisposable
	{
		internal readonly SKPaint NativePaint = new SKPaint();
		internal readonly SKFont NativeFont = new SKFont(Typeface.Default.Native, 12);
		Typeface typeface = Typeface.Default;
		Color color = Color.Argb(255, 0, 0, 0);

		public Paint(PaintFlags flags)
		{
			NativePaint.IsAntialias = (flags & PaintFlags.AntiAlias) != 0;
			NativeFont.Edging = NativePaint.IsAntialias ? SKFontEdging.Antialias : SKFontEdging.Alias;
			NativeFont.LinearMetrics = (flags & PaintFlags.LinearText) != 0;
			NativeFont.Subpixel = NativeFont.LinearMetrics;
			NativePaint.Color = color.Native;
		}

		public Color Color
		{
			get => color;
			set { color = value; NativePaint.Color = value.Native; }
		}

		public float TextSize
		{
			get => NativeFont.Size;
			set => NativeFont.Size = value;
		}

		public float StrokeWidth
		{
			get => NativePaint.StrokeWidth;
			set => NativePaint.StrokeWidth = value;
		}

		public void SetStyle(Style style)
		{
			NativePaint.Style = style.Native;
		}

		public Typeface SetTypeface(Typeface typeface)
		{
			this.typeface = typeface ?? Typeface.Default;
			NativeFont.Typeface = this.typeface.Native;
			return typeface;
		}

		// The advance width of the text, rounded up as Android's measureText does.
		public float MeasureText(string text)
		{
			return (float)Math.Ceiling(NativeFont.MeasureText(text));
		}

		// The ink bounds of text[start..end), drawn at (0,0) on the baseline, rounded outwards.
		public void GetTextBounds(string text, int start, int end, Rect bounds)
		{
			NativeFont.MeasureText(text.Substring(start, end - start), out SKRect ink);
			bounds.Left = (int)Math.Floor(ink.Left);
			bounds.Top = (int)Math.Floor(ink.Top);
			bounds.Right = (int)Math.Ceiling(ink.Right);
			bounds.Bottom = (int)Math.Ceiling(ink.Bottom);
		}

		public FontMetricsInt GetFontMetricsInt()
		{
			NativeFont.GetFontMetrics(out SKFontMetrics metrics);
			return new FontMetricsInt
			{
				Ascent = (int)Math.Floor(metrics.Ascent),
				Descent = (int)Math.Ceiling(metrics.Descent),
			};
		}

		public void Dispose()
		{
			NativePaint.Dispose();
			NativeFont.Dispose();
		}

		public class FontMetricsInt
		{
			// Distance above the baseline (negative) and below it.
			public int Ascent;
			public int Descent;
		}

		// Java enum Paint.Style.
		public sealed class Style
		{
			internal readonly SKPaintStyle Native;
			Style(SKPaintStyle native) { Native = native; }
			public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
			public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);
		}
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		LinearText = 64,
	}
}
