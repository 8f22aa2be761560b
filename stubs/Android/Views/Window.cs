// Stand-in for Mono.Android's Android.Views.Window and its insets: the activity's window, here the game's desktop
// window, which has no system bars and no display cutout.
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
	public class Window : Java.Lang.Object, IBinder
	{
		readonly View decorView;

		internal Window(Android.Content.Context context)
		{
			decorView = new View(context) { Window = this };
		}

		public View DecorView
		{
			get { return decorView; }
		}

		public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

		// The game window's pixel format is set by MonoGame (8 bits a channel); there are no system bars to fit or colour.
		public void SetFormat(Format format)
		{
		}

		public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows)
		{
		}

		public void SetNavigationBarColor(Color color)
		{
		}
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		internal WindowManagerLayoutParams() : base(MatchParent, MatchParent)
		{
		}

		public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
	}

	public enum LayoutInDisplayCutoutMode
	{
		Default = 0,
		ShortEdges = 1,
	}

	public sealed class WindowInsets : Java.Lang.Object
	{
		internal WindowInsets()
		{
		}

		// A desktop window has no navigation bar and no cutout.
		public Insets GetInsets(int typeMask)
		{
			return Insets.None;
		}

		public DisplayCutout DisplayCutout
		{
			get { return null; }
		}

		public static class Type
		{
			public static int NavigationBars()
			{
				return 2;
			}
		}
	}

	public sealed class DisplayCutout : Java.Lang.Object
	{
		DisplayCutout()
		{
		}

		public int SafeInsetLeft { get; }
		public int SafeInsetRight { get; }
		public int SafeInsetTop { get; }
		public int SafeInsetBottom { get; }
	}
}
