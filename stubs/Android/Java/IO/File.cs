// Stand-in for java.io.File (Mono.Android's Java.IO.File): a path name on this machine's file system.
using System.IO;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string path;

		public File(string pathname)
		{
			path = pathname;
		}

		public File(File parent, string child)
		{
			path = System.IO.Path.Combine(parent.path, child);
		}

		public string AbsolutePath
		{
			get { return System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(Directory.GetCurrentDirectory(), path); }
		}

		public bool Exists()
		{
			return System.IO.File.Exists(path) || Directory.Exists(path);
		}

		// Creates the directory and its missing parents; false when it was there already or could not be made.
		public bool Mkdirs()
		{
			if (Exists())
				return false;
			try
			{
				Directory.CreateDirectory(path);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		public override string ToString()
		{
			return path;
		}
	}
}
