// Stand-in for Android.Provider.DocumentsContract (Mono.Android): reads document URIs
// (content://<authority>/document/<id>, or .../tree/<id>/document/<id>).
using Android.Content;

namespace Android.Provider
{
	/// <summary>
	/// Reads document URIs by path shape only; Android also checks the authority's documents
	/// provider.
	/// </summary>
	public static class DocumentsContract
	{
		public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
		{
			if (uri == null || uri.Scheme != "content" || uri.Path == null)
				return false;
			var segments = uri.Path.Trim('/').Split('/');
			return (segments.Length == 2 && segments[0] == "document")
				|| (segments.Length == 4 && segments[0] == "tree" && segments[2] == "document");
		}

		public static string GetDocumentId(Android.Net.Uri documentUri)
		{
			var segments = documentUri.Path.Trim('/').Split('/');
			int index = System.Array.IndexOf(segments, "document");
			if (index < 0 || index + 1 >= segments.Length)
				throw new System.ArgumentException("Invalid URI: " + documentUri);
			return segments[index + 1];
		}
	}
}
