// Stand-in for Android.Graphics.BitmapFactory (Mono.Android): decodes PNG/JPEG/... with SkiaSharp's SKCodec into an
// ARGB_8888 Bitmap. As on Android it does not apply the EXIF orientation (the caller reads it with ExifInterface).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public static class BitmapFactory
	{
		public class Options
		{
			public bool InScaled { get; set; } = true;
			public bool InJustDecodeBounds { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
			public bool InMutable { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		// Decodes from the stream's position on; null when the data is no image.
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			using (var data = SKData.Create(stream))
			using (var codec = data == null ? null : SKCodec.Create(data))
			{
				if (codec == null)
				{
					if (opts != null)
						opts.OutWidth = opts.OutHeight = -1;
					return null;
				}
				int sampleSize = opts == null ? 1 : SampleSize(opts.InSampleSize);
				int width = codec.Info.Width / sampleSize;
				int height = codec.Info.Height / sampleSize;
				if (opts != null)
				{
					opts.OutWidth = width;
					opts.OutHeight = height;
					if (opts.InJustDecodeBounds)
						return null;
				}
				var bitmap = Decode(codec);
				if (bitmap == null || sampleSize == 1)
					return bitmap;
				var sampled = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
				bitmap.Recycle();
				return sampled;
			}
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			Stream stream;
			try
			{
				stream = File.OpenRead(pathName);
			}
			catch (IOException)
			{
				return null;
			}
			using (stream)
				return DecodeStream(stream, null, opts);
		}

		// Android uses the largest power of 2 not above the requested sample size.
		static int SampleSize(int inSampleSize)
		{
			int sampleSize = 1;
			while (sampleSize * 2 <= inSampleSize)
				sampleSize *= 2;
			return sampleSize;
		}

		// The whole image at its encoded size, converted to sRGB.
		internal static Bitmap Decode(SKCodec codec)
		{
			var native = new SKBitmap(Bitmap.Argb8888Info(codec.Info.Width, codec.Info.Height));
			var result = codec.GetPixels(native.Info, native.GetPixels());
			if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
			{
				native.Dispose();
				return null;
			}
			native.NotifyPixelsChanged();
			return new Bitmap(native);
		}
	}
}
