// Stand-in for Android.Graphics.Insets (Mono.Android): the four inset sizes in pixels.
namespace Android.Graphics
{
	public sealed class Insets
	{
		public readonly int Left;
		public readonly int Top;
		public readonly int Right;
		public readonly int Bottom;

		Insets(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public static Insets None { get; } = new Insets(0, 0, 0, 0);
	}
}
