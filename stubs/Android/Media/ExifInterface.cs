// Stand-in for Android.Media.ExifInterface (Mono.Android): reads a JPEG's EXIF tags; the orientation comes from
// SkiaSharp's SKCodec (its EncodedOrigin values are the EXIF orientation values 1-8).
using System.IO;
using SkiaSharp;

namespace Android.Media
{
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		readonly SKEncodedOrigin origin;

		public ExifInterface(string filename)
		{
			using (var stream = File.OpenRead(filename))
			using (var codec = SKCodec.Create(stream))
				origin = codec?.EncodedOrigin ?? SKEncodedOrigin.TopLeft;
		}

		// The tag's value, or defaultValue when the file does not have it.
		public int GetAttributeInt(string tag, int defaultValue)
		{
			if (tag == TagOrientation && origin != SKEncodedOrigin.TopLeft)
				return (int)origin;
			return defaultValue;
		}
	}
}
