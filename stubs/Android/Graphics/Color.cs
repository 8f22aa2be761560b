// Stand-in for Android.Graphics.Color (Mono.Android): a 32-bit ARGB colour value.
using SkiaSharp;

namespace Android.Graphics
{
	public struct Color
	{
		readonly uint argb;

		Color(uint argb)
		{
			this.argb = argb;
		}

		public static Color Argb(int alpha, int red, int green, int blue)
		{
			return new Color((uint)(((alpha & 0xff) << 24) | ((red & 0xff) << 16) | ((green & 0xff) << 8) | (blue & 0xff)));
		}

		public static Color Transparent => new Color(0);
		public static Color White => new Color(0xffffffff);

		internal SKColor Native => new SKColor(argb);
	}
}
