// Stand-in for Mono.Android's Android.OS.Environment: the shared storage is the user's home folder, and its Pictures
// folder is the user's pictures folder (XDG's, usually ~/Pictures).
using System.IO;
using SysEnvironment = System.Environment;

namespace Android.OS
{
	public static class Environment
	{
		public static string DirectoryPictures { get; } = "Pictures";

		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(SysEnvironment.GetFolderPath(SysEnvironment.SpecialFolder.UserProfile)); }
		}

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			if (type == DirectoryPictures)
			{
				var pictures = SysEnvironment.GetFolderPath(SysEnvironment.SpecialFolder.MyPictures);
				if (pictures != "")
					return new Java.IO.File(pictures);
			}
			return new Java.IO.File(Path.Combine(ExternalStorageDirectory.AbsolutePath, type));
		}
	}
}
