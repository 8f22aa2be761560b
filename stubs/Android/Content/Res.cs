// Stand-in for Mono.Android's Android.Content.Res: the app's resources (the display metrics of the game window) and
// its assets, which are the files under the program's folder (the build copies src/Assets/** there).
using System;
using System.IO;
using System.Linq;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		// The screen: a portrait phone shown whole in a desktop window (360 x 640 dp at density 1.5 = 540 x 960 pixels).
		internal static readonly DisplayMetrics Screen = new DisplayMetrics
		{
			WidthPixels = 540,
			HeightPixels = 960,
			Density = 1.5f,
			Xdpi = 240,
			Ydpi = 240,
		};

		public DisplayMetrics DisplayMetrics
		{
			get
			{
				Microsoft.Xna.Framework.AndroidGameActivity.AttachCurrentGame();
				return Screen;
			}
		}

		// The desktop window has no system resources such as status or navigation bar sizes: 0 means "not found".
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			return 0;
		}

		public int GetDimensionPixelSize(int id)
		{
			throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	public sealed class AssetManager : Java.Lang.Object
	{
		static string Root
		{
			get { return AppContext.BaseDirectory; }
		}

		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(Root, fileName));
		}

		// Names of the entries (files and folders) directly in an asset folder; an unknown folder lists nothing.
		public string[] List(string path)
		{
			var folder = Path.Combine(Root, path);
			if (!Directory.Exists(folder))
				return new string[0];
			return Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName).ToArray();
		}

		public AssetFileDescriptor OpenFd(string fileName)
		{
			var file = Path.Combine(Root, fileName);
			if (!File.Exists(file))
				throw new FileNotFoundException(fileName);
			return new AssetFileDescriptor(file);
		}
	}

	public sealed class AssetFileDescriptor : Java.Lang.Object
	{
		readonly FileStream stream;

		internal AssetFileDescriptor(string file)
		{
			stream = File.OpenRead(file);
		}

		public void Close()
		{
			stream.Dispose();
		}
	}
}
