// Stand-in for the Android host's part of the start (what Android does when the user taps the icon or shares a
// photo to the app). Filled in with the Android stand-in; until then the program has nothing to start.
namespace Android.App
{
	static class Launcher
	{
		static void Main(string[] args)
		{
		}
	}
}
