// Stand-in for Android.Graphics.Rect (Mono.Android): an integer rectangle (right and bottom exclusive).
namespace Android.Graphics
{
	public class Rect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public int Width()
		{
			return Right - Left;
		}

		public int Height()
		{
			return Bottom - Top;
		}
	}
}
