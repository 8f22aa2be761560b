// Stand-in for Android.Graphics.Canvas (Mono.Android): draws into a Bitmap through a SkiaSharp SKCanvas.
using System;
using SkiaSharp;

namespace Android.Graphics
{
	public class Canvas : IDisposable
	{
		internal readonly SKCanvas Native;

		public Canvas(Bitmap bitmap)
		{
			Native = new SKCanvas(bitmap.Native);
		}

		public void Translate(float dx, float dy)
		{
			Native.Translate(dx, dy);
		}

		public void DrawColor(Color color, PorterDuff.Mode mode)
		{
			Native.DrawColor(color.Native, mode.Native);
		}

		// x is the left of the text, y its baseline.
		public void DrawText(string text, float x, float y, Paint paint)
		{
			Native.DrawText(text, x, y, SKTextAlign.Left, paint.NativeFont, paint.NativePaint);
		}

		public void Dispose()
		{
			Native.Dispose();
		}
	}
}
