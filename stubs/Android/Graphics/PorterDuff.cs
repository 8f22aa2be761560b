// Stand-in for Android.Graphics.PorterDuff (Mono.Android): the transfer modes, as SkiaSharp blend modes.
using SkiaSharp;

namespace Android.Graphics
{
	public class PorterDuff
	{
		// Java enum PorterDuff.Mode.
		public sealed class Mode
		{
			internal readonly SKBlendMode Native;
			Mode(SKBlendMode native) { Native = native; }
			// [Sa * Da, Sc * Dc]
			public static Mode Multiply { get; } = new Mode(SKBlendMode.Modulate);
		}
	}
}
