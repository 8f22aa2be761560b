// Stand-in for Android.Provider.MediaStore (Mono.Android): the media tables' URIs and column names; their rows are
// files under the external storage (see ContentResolver.Insert).
namespace Android.Provider
{
	/// <summary>
	/// Holds only the MediaStore constants and external content URIs, each with the value Android
	/// uses.
	/// </summary>
	public sealed class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public sealed class Images
		{
			public sealed class Media
			{
				public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

				public static class InterfaceConsts
				{
					public const string DisplayName = "_display_name";
					public const string MimeType = "mime_type";
					public const string RelativePath = "relative_path";
				}
			}
		}

		public sealed class Video
		{
			public sealed class Media
			{
				public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/video/media");
			}
		}

		public sealed class Audio
		{
			public sealed class Media
			{
				public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/audio/media");
			}
		}
	}
}
