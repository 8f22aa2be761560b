// Stand-in for Mono.Android's Android.Util: the display metrics of the screen the game is shown on (here the portrait
// phone-sized game window), the text size unit, and Size.
namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
	}

	public sealed class Size : Java.Lang.Object
	{
		public Size(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; }
		public int Height { get; }
	}
}
