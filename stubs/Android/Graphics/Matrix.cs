// Stand-in for Android.Graphics.Matrix (Mono.Android): a 3x3 transform held as a SkiaSharp SKMatrix.
using SkiaSharp;

namespace Android.Graphics
{
	public class Matrix
	{
		internal SKMatrix Native = SKMatrix.Identity;

		// Post*: the new transform is applied after the current one.
		public bool PostScale(float sx, float sy)
		{
			Native = SKMatrix.Concat(SKMatrix.CreateScale(sx, sy), Native);
			return true;
		}

		public bool PostRotate(float degrees)
		{
			Native = SKMatrix.Concat(SKMatrix.CreateRotationDegrees(degrees), Native);
			return true;
		}
	}
}
