// Stand-in for the photo chooser Android shows for a gallery intent (and for the AndroidX photo picker): here the user
// names the picture on the console; the result comes back to the activity as a file URI, as a chooser returns one.
using System;
using System.IO;
using Android.Content;

namespace Android.App
{
	public partial class Activity
	{
		partial void ChoosePicture(Intent intent, int requestCode)
		{
			AskForPicture(uri =>
			{
				if (uri != null)
					OnActivityResult(requestCode, Result.Ok, new Intent().SetData(uri));
				else
					OnActivityResult(requestCode, Result.Canceled, null);
			});
		}

		// Asks for a picture's path on the console; an empty line cancels. The answer (a file URI, or null) runs on
		// the UI thread.
		internal static void AskForPicture(Action<Android.Net.Uri> chosen)
		{
			Ask("[Choose a picture] type the path of a picture file, then Enter (an empty line cancels):", line =>
			{
				var path = line.Trim().Trim('"', '\'');
				if (path == "")
				{
					chosen(null);
					return true;
				}
				if (path.StartsWith("~/"))
					path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + path.Substring(1);
				if (!File.Exists(path))
				{
					Console.WriteLine("No such file: " + path);
					return false;
				}
				chosen(Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(path))));
				return true;
			});
		}
	}
}
