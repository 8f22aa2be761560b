// Stand-in for AndroidX.Core.Content.FileProvider (Xamarin.AndroidX.Core): hands out content:// URIs for files
// (content://<authority>/root/<path>, as a FileProvider with a root-path entry does) that ContentResolver opens.
using System.Linq;
using Android.Content;

namespace AndroidX.Core.Content
{
	public class FileProvider : Java.Lang.Object
	{
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			var path = file.AbsolutePath;
			return ContentResolver.AddFile("content://" + authority + "/root" + string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString)), path);
		}
	}
}
