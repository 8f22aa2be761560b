// Stand-in for Android.Text.TextPaint (Mono.Android): the Paint that text layouts draw with.
using Android.Graphics;

namespace Android.Text
{
	public class TextPaint : Paint
	{
		public TextPaint(PaintFlags flags) : base(flags)
		{
		}
	}
}
