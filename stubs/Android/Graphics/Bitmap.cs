// Stand-in for Android.Graphics.Bitmap (Mono.Android): an ARGB_8888 bitmap (in memory R,G,B,A, alpha-premultiplied,
// as on Android) held in a SkiaSharp SKBitmap; scaling, matrix transforms and JPEG encoding are Skia's.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
	public sealed class Bitmap : IDisposable
	{
		// The pixels; the other stand-ins (Canvas, Texture2D.FromBitmap) read and draw them here.
		internal SKBitmap Native;

		internal Bitmap(SKBitmap native)
		{
			Native = native;
		}

		internal static SKImageInfo Argb8888Info(int width, int height)
		{
			return new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul, SKColorSpace.CreateSrgb());
		}

		public int Width => Native.Width;
		public int Height => Native.Height;

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			var native = new SKBitmap(Argb8888Info(width, height));
			native.Erase(SKColors.Transparent);
			return new Bitmap(native);
		}

		// Android: the source rectangle drawn through the matrix into a bitmap just big enough for its mapped bounds.
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var dst = SKRect.Create(0, 0, width, height);
			var matrix = m == null ? SKMatrix.Identity : m.Native;
			var device = matrix.MapRect(dst);
			var result = CreateBitmap((int)Math.Round(device.Width), (int)Math.Round(device.Height), Config.Argb8888);
			using (var canvas = new SKCanvas(result.Native))
			{
				canvas.Translate(-device.Left, -device.Top);
				canvas.Concat(in matrix);
				Draw(canvas, source, SKRect.Create(x, y, width, height), dst, filter);
			}
			return result;
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var result = CreateBitmap(dstWidth, dstHeight, Config.Argb8888);
			using (var canvas = new SKCanvas(result.Native))
				Draw(canvas, src, SKRect.Create(0, 0, src.Width, src.Height), SKRect.Create(0, 0, dstWidth, dstHeight), filter);
			return result;
		}

		internal static void Draw(SKCanvas canvas, Bitmap source, SKRect src, SKRect dst, bool filter)
		{
			var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
			using (var image = SKImage.FromBitmap(source.Native))
			using (var paint = new SKPaint { BlendMode = SKBlendMode.Src })
				canvas.DrawImage(image, src, dst, sampling, paint);
		}

		public Config GetConfig()
		{
			return Config.Argb8888;
		}

		public Bitmap Copy(Config config, bool isMutable)
		{
			return new Bitmap(Native.Copy());
		}

		// Copies the pixels into the buffer from its position on, and moves the position past them.
		// Copies the pixels into the buffer from its position on, and moves the position past them.
		public void CopyPixelsToBuffer(Java.Nio.Buffer dst)
		{
			Pixels().CopyTo(dst.Remaining());
			dst.Advance(Native.ByteCount);
		}

		// Copies the pixels from the buffer, from its position on, and moves the position past them.
		public void CopyPixelsFromBuffer(Java.Nio.Buffer src)
		{
			var pixels = Pixels();
			src.Remaining().Slice(0, pixels.Length).CopyTo(pixels);
			src.Advance(pixels.Length);
			Native.NotifyPixelsChanged();
		}

		unsafe Span<byte> Pixels()
		{
			return new Span<byte>((void*)Native.GetPixels(), Native.ByteCount);
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			return Native.Encode(stream, format.Native, quality);
		}

		public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
		{
			return Task.Run(() => Compress(format, quality, stream));
		}

		public void Recycle()
		{
			Native?.Dispose();
			Native = null;
		}

		public void Dispose()
		{
			Recycle();
		}

		// Java enum Bitmap.Config: a class whose instances are compared by reference.
		public sealed class Config
		{
			Config() { }
			public static Config Argb8888 { get; } = new Config();
		}

		// Java enum Bitmap.CompressFormat.
		public sealed class CompressFormat
		{
			internal readonly SKEncodedImageFormat Native;
			CompressFormat(SKEncodedImageFormat native) { Native = native; }
			public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
		}
	}
}
