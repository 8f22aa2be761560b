// Stand-in for Android.Graphics.ImageDecoder (Mono.Android, API 28): decodes an image with SkiaSharp's SKCodec, tells
// the listener its header (size as shown, i.e. after the EXIF orientation, and colour space), then decodes it into the
// chosen colour space, turns it upright by its EXIF orientation and scales it to the target size, as Android does.
using System;
using System.IO;
using Android.Content;
using SkiaSharp;

namespace Android.Graphics
{
	public sealed class ImageDecoder : IDisposable
	{
		int targetWidth;
		int targetHeight;
		ColorSpace targetColorSpace;

		ImageDecoder()
		{
		}

		public IOnPartialImageListener OnPartialImageListener { get; set; }

		// The decoded bitmaps here are always mutable.
		public bool MutableRequired { get; set; }

		public void SetTargetColorSpace(ColorSpace colorSpace)
		{
			targetColorSpace = colorSpace;
		}

		/// <summary>
		/// Android rejects a width or height of zero or less with IllegalArgumentException; this
		/// stub stores any value unchecked.
		/// </summary>
		public void SetTargetSize(int width, int height)
		{
			targetWidth = width;
			targetHeight = height;
		}

		public static Source CreateSource(ContentResolver cr, Android.Net.Uri uri)
		{
			return new Source(cr, uri);
		}

		public static Bitmap DecodeBitmap(Source src, IOnHeaderDecodedListener listener)
		{
			SKData data;
			using (var stream = src.Resolver.OpenInputStream(src.Uri))
				data = SKData.Create(stream);
			using (data)
			using (var codec = data == null ? null : SKCodec.Create(data))
			{
				if (codec == null)
					throw new DecodeException("Failed to create image decoder with message 'unimplemented'Input contained an error.");
				var origin = codec.EncodedOrigin;
				bool swap = origin >= SKEncodedOrigin.LeftTop;
				int width = swap ? codec.Info.Height : codec.Info.Width;
				int height = swap ? codec.Info.Width : codec.Info.Height;
				var colorSpace = ColorSpace.Of(codec.Info.ColorSpace);

				var decoder = new ImageDecoder { targetWidth = width, targetHeight = height, targetColorSpace = colorSpace };
				listener?.OnHeaderDecoded(decoder, new ImageInfo(new Android.Util.Size(width, height), colorSpace), src);

				var decoded = new SKBitmap(new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Premul, decoder.targetColorSpace.Native));
				var result = codec.GetPixels(decoded.Info, decoded.GetPixels());
				// Android passes malformed data to the partial-image listener as well as
				// incomplete input. This stub asks the listener only on IncompleteInput and throws
				// for every other failing result. The exception it passes carries no error code,
				// unlike Android's DecodeException.
				if (result != SKCodecResult.Success
					&& !(result == SKCodecResult.IncompleteInput && decoder.OnPartialImageListener != null
						&& decoder.OnPartialImageListener.OnPartialImage(new DecodeException("Input was incomplete."))))
				{
					decoded.Dispose();
					throw new DecodeException("Failed to decode image: " + result);
				}
				decoded.NotifyPixelsChanged();
				if (origin == SKEncodedOrigin.TopLeft && decoder.targetWidth == codec.Info.Width && decoder.targetHeight == codec.Info.Height)
					return new Bitmap(decoded);

				// upright (the EXIF orientation), then scaled to the target size
				float w = codec.Info.Width, h = codec.Info.Height;
				SKMatrix upright;
				switch (origin)
				{
					case SKEncodedOrigin.TopRight: upright = new SKMatrix(-1, 0, w, 0, 1, 0, 0, 0, 1); break;
					case SKEncodedOrigin.BottomRight: upright = new SKMatrix(-1, 0, w, 0, -1, h, 0, 0, 1); break;
					case SKEncodedOrigin.BottomLeft: upright = new SKMatrix(1, 0, 0, 0, -1, h, 0, 0, 1); break;
					case SKEncodedOrigin.LeftTop: upright = new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1); break;
					case SKEncodedOrigin.RightTop: upright = new SKMatrix(0, -1, h, 1, 0, 0, 0, 0, 1); break;
					case SKEncodedOrigin.RightBottom: upright = new SKMatrix(0, -1, h, -1, 0, w, 0, 0, 1); break;
					case SKEncodedOrigin.LeftBottom: upright = new SKMatrix(0, 1, 0, -1, 0, w, 0, 0, 1); break;
					default: upright = SKMatrix.Identity; break;
				}
				var matrix = SKMatrix.Concat(SKMatrix.CreateScale((float)decoder.targetWidth / width, (float)decoder.targetHeight / height), upright);
				var bitmap = new Bitmap(new SKBitmap(new SKImageInfo(decoder.targetWidth, decoder.targetHeight, SKColorType.Rgba8888, SKAlphaType.Premul, decoder.targetColorSpace.Native)));
				bitmap.Native.Erase(SKColors.Transparent);
				using (var canvas = new SKCanvas(bitmap.Native))
				using (var source = new Bitmap(decoded))
				{
					canvas.Concat(in matrix);
					Bitmap.Draw(canvas, source, SKRect.Create(0, 0, w, h), SKRect.Create(0, 0, w, h), true);
				}
				return bitmap;
			}
		}

		/// <summary>
		/// Android's close releases the native decoder; this stub holds nothing, so the body is
		/// empty.
		/// </summary>
		public void Dispose()
		{
		}

		public sealed class Source : IDisposable
		{
			internal readonly ContentResolver Resolver;
			internal readonly Android.Net.Uri Uri;

			internal Source(ContentResolver resolver, Android.Net.Uri uri)
			{
				Resolver = resolver;
				Uri = uri;
			}

			public void Dispose()
			{
			}
		}

		public sealed class ImageInfo
		{
			internal ImageInfo(Android.Util.Size size, ColorSpace colorSpace)
			{
				Size = size;
				ColorSpace = colorSpace;
			}

			public Android.Util.Size Size { get; }
			public ColorSpace ColorSpace { get; }
		}

		public sealed class DecodeException : IOException
		{
			internal DecodeException(string message) : base(message)
			{
			}
		}

		public interface IOnHeaderDecodedListener
		{
			void OnHeaderDecoded(ImageDecoder decoder, ImageInfo info, Source source);
		}

		public interface IOnPartialImageListener
		{
			bool OnPartialImage(DecodeException exception);
		}
	}
}
