// Stand-in for Android.Content.ContentResolver (Mono.Android): opens the data behind file:// URIs and behind the
// content:// URIs that the stand-in providers hand out (MediaStore rows, FileProvider files, all files on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Database;
using Android.Provider;

namespace Android.Content
{
	public class ContentResolver : Java.Lang.Object
	{
		// content:// URI -> the file it stands for (the providers' tables).
		static readonly Dictionary<string, string> files = new Dictionary<string, string>();
		static long lastMediaId;

		public ContentResolver(Context context)
		{
		}

		internal static Android.Net.Uri AddFile(string uri, string path)
		{
			lock (files)
				files[uri] = path;
			return Android.Net.Uri.Parse(uri);
		}

		// The MediaStore.Images row of the file: the one it has, else a new one.
		internal static Android.Net.Uri AddMediaFile(string path)
		{
			var table = MediaStore.Images.Media.ExternalContentUri + "/";
			lock (files)
			{
				foreach (var row in files)
					if (row.Value == path && row.Key.StartsWith(table))
						return Android.Net.Uri.Parse(row.Key);
			}
			return AddFile(table + System.Threading.Interlocked.Increment(ref lastMediaId), path);
		}

		internal static string FileOf(Android.Net.Uri uri)
		{
			if (uri.Scheme == "file")
				return uri.Path;
			lock (files)
			{
				if (files.TryGetValue(uri.ToString(), out var path))
					return path;
			}
			throw new FileNotFoundException("No content provider: " + uri);
		}

		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			return File.OpenRead(FileOf(uri));
		}

		public Stream OpenOutputStream(Android.Net.Uri uri)
		{
			return File.Create(FileOf(uri));
		}

		// A new MediaStore.Images row: the file it names under the shared storage, e.g. Pictures/Fotogenic/<name>.jpg (the
		// first folder of the relative path is that public directory, as on Android).
		public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
		{
			var relativePath = values.GetAsString(MediaStore.Images.Media.InterfaceConsts.RelativePath).Trim('/');
			int slash = relativePath.IndexOf('/');
			var dir = Android.OS.Environment.GetExternalStoragePublicDirectory(slash < 0 ? relativePath : relativePath.Substring(0, slash)).AbsolutePath;
			if (slash >= 0)
				dir = Path.Combine(dir, relativePath.Substring(slash + 1));
			Directory.CreateDirectory(dir);
			var name = values.GetAsString(MediaStore.Images.Media.InterfaceConsts.DisplayName);
			if (values.GetAsString(MediaStore.Images.Media.InterfaceConsts.MimeType) == "image/jpeg" && !name.EndsWith(".jpg"))
				name += ".jpg";
			return AddMediaFile(Path.Combine(dir, name));
		}

		// Only the "_data" column (the file path), of the row the URI names or of "_id=?" in the table it names.
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var row = selection == "_id=?" ? uri + "/" + selectionArgs[0] : uri.ToString();
			string path;
			lock (files)
				files.TryGetValue(row, out path);
			return new DataCursor(projection, path);
		}

		sealed class DataCursor : Java.Lang.Object, ICursor
		{
			readonly string[] columns;
			readonly string path;

			public DataCursor(string[] columns, string path)
			{
				this.columns = columns;
				this.path = path;
			}

			public bool MoveToFirst()
			{
				return path != null;
			}

			public int GetColumnIndexOrThrow(string columnName)
			{
				int index = Array.IndexOf(columns, columnName);
				if (index < 0)
					throw new ArgumentException("column '" + columnName + "' does not exist");
				return index;
			}

			public string GetString(int columnIndex)
			{
				return columns[columnIndex] == "_data" ? path : null;
			}

			public void Close()
			{
			}
		}
	}
}
