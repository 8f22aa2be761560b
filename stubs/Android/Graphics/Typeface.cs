// Stand-in for Android.Graphics.Typeface (Mono.Android): a font face held as a SkiaSharp SKTypeface. The system
// default (Android's Roboto) is DejaVu Sans here; families are looked up through the machine's fonts (fontconfig).
using SkiaSharp;

namespace Android.Graphics
{
	public class Typeface
	{
		internal readonly SKTypeface Native;

		Typeface(SKTypeface native)
		{
			Native = native;
		}

		public static Typeface Default { get; } = new Typeface(SKTypeface.FromFamilyName("DejaVu Sans") ?? SKTypeface.Default);

		// As on Android, an unknown family gives the default face.
		public static Typeface Create(string familyName, TypefaceStyle style)
		{
			var native = SKFontManager.Default.MatchFamily(familyName, SKFontStyle.Normal);
			return native == null ? Default : new Typeface(native);
		}
	}

	public enum TypefaceStyle
	{
		Normal = 0,
	}
}
