// Stand-in for the Texture2D members of the MonoGame Android fork that DesktopGL 3.8.3 lacks:
// upload from an Android Bitmap, copy to and from a native buffer, and the image that stands for an unreadable file.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using SkiaSharp;

namespace Microsoft.Xna.Framework.Graphics
{
	public static class Texture2DExtensions
	{
		extension(Texture2D texture)
		{
			// The bitmap's pixels (R,G,B,A, premultiplied, as SurfaceFormat.Color) into the texture of its size.
			public void FromBitmap(Android.Graphics.Bitmap bitmap)
			{
				texture.SetData(bitmap.Native.Bytes);
			}

			// The texture's pixels in the rectangle into the native buffer at data.
			public void GetDataUnmanaged(Rectangle rect, IntPtr data)
			{
				var bytes = new byte[rect.Width * rect.Height * 4];
				texture.GetData(0, rect, bytes, 0, bytes.Length);
				Marshal.Copy(bytes, 0, data, bytes.Length);
			}

			// elementCount bytes from the native buffer (from byte startIndex on) into the rectangle of the texture.
			public void SetDataUnmanaged(Rectangle rect, IntPtr data, int startIndex, int elementCount)
			{
				var bytes = new byte[elementCount];
				Marshal.Copy(data + startIndex, bytes, 0, elementCount);
				texture.SetData(0, rect, bytes, 0, elementCount);
			}
		}

		extension(Texture2D)
		{
			// A PNG of one transparent pixel, loaded in place of an image file that is empty or cannot be read.
			public static byte[] GetPngCorrupt()
			{
				using (var bitmap = new SKBitmap(new SKImageInfo(1, 1, SKColorType.Rgba8888, SKAlphaType.Premul)))
				{
					bitmap.Erase(SKColors.Transparent);
					using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
						return data.ToArray();
				}
			}
		}
	}
}
