// Stand-in for Android.Graphics.Format (Mono.Android): pixel formats a window surface can take.
namespace Android.Graphics
{
	public enum Format
	{
		Rgba8888 = 1,
	}
}
