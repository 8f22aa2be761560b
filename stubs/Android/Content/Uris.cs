// Stand-in for the members of Mono.Android's Android.Content.Intent, ClipData and Context that carry URIs and reach
// the content resolver (Android.Net.Uri and ContentResolver are in stubs/Android/Net and Content/ContentResolver.cs).
namespace Android.Content
{
	public partial class Intent
	{
		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Android.Net.Uri Data { get; private set; }

		/// <summary>
		/// Keeps Type here; Android's setData clears it.
		/// </summary>
		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}
	}

	public sealed partial class ClipData
	{
		public sealed partial class Item
		{
			public Item(Android.Net.Uri uri)
			{
				Uri = uri;
			}

			public Android.Net.Uri Uri { get; }
		}
	}

	public abstract partial class Context
	{
		static ContentResolver contentResolver;

		public virtual ContentResolver ContentResolver
		{
			get { return contentResolver ??= new ContentResolver(this); }
		}
	}
}
