// Stand-in for Android.Graphics.ColorSpace (Mono.Android): a colour space held as a SkiaSharp SKColorSpace; the named
// ones are single instances, compared by reference as on Android.
using SkiaSharp;

namespace Android.Graphics
{
	public class ColorSpace
	{
		internal readonly SKColorSpace Native;

		internal ColorSpace(SKColorSpace native)
		{
			Native = native;
		}

		static readonly ColorSpace srgb = new ColorSpace(SKColorSpace.CreateSrgb());

		public static ColorSpace Get(Named name)
		{
			return srgb;
		}

		// The space of an image: the sRGB instance when it is sRGB (or untagged).
		internal static ColorSpace Of(SKColorSpace native)
		{
			return native == null || native.IsSrgb ? srgb : new ColorSpace(native);
		}

		// Java enum ColorSpace.Named.
		public sealed class Named
		{
			Named() { }
			public static Named Srgb { get; } = new Named();
		}
	}
}
