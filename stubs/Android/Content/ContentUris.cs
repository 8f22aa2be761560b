// Stand-in for Android.Content.ContentUris (Mono.Android): the URI of one row of a content table.
namespace Android.Content
{
	public static class ContentUris
	{
		public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
		{
			return Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
		}
	}
}
