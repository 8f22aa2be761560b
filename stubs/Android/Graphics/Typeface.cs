// Stand-in for Android.Graphics.Typeface (Mono.Android): a font face held as a SkiaSharp SKTypeface. The system
// default (Android's Roboto) is DejaVu Sans here; families are looked up through the machine's fonts (fontconfig).
using System;
using System.Collections.Generic;
using Android.Content.Res;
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

		static readonly Dictionary<string, Typeface> assetFonts = new Dictionary<string, Typeface>();

		// A font file among the assets (e.g. Content/AndroidFonts/*.ttf), loaded once as Android's cache does.
		public static Typeface CreateFromAsset(AssetManager mgr, string path)
		{
			lock (assetFonts)
			{
				if (!assetFonts.TryGetValue(path, out var typeface))
				{
					SKTypeface native;
					using (var stream = mgr.Open(path))
						native = SKTypeface.FromStream(stream);
					if (native == null)
						throw new Exception("Font asset not found " + path);
					assetFonts[path] = typeface = new Typeface(native);
				}
				return typeface;
			}
		}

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
