// Stand-in for Android.Media.MediaScannerConnection (Mono.Android): adds files to the media table (MediaStore.Images),
// as the media scanner does, and reports each to the listener.
using System.IO;
using Android.Content;

namespace Android.Media
{
	public class MediaScannerConnection : Java.Lang.Object
	{
		public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
		{
			foreach (var path in paths)
			{
				Android.Net.Uri uri = null;
				if (File.Exists(path))
					uri = ContentResolver.AddMediaFile(path);
				callback?.OnScanCompleted(path, uri);
			}
		}

		public interface IOnScanCompletedListener
		{
			void OnScanCompleted(string path, Android.Net.Uri uri);
		}
	}
}
