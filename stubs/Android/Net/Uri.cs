// Stand-in for Android.Net.Uri (Mono.Android): a URI reference split as android.net.Uri splits it
// (scheme:[//authority]path[?query][#fragment]); getters give the decoded parts.
using System;
using System.Linq;
using Android.OS;

namespace Android.Net
{
	public sealed class Uri : Java.Lang.Object, IParcelable
	{
		readonly string uriString;

		Uri(string uriString)
		{
			this.uriString = uriString;
			int end = uriString.IndexOfAny(new[] { '?', '#' });
			var rest = end < 0 ? uriString : uriString.Substring(0, end);
			int colon = rest.IndexOf(':');
			int slash = rest.IndexOf('/');
			// A colon ends the scheme here only after the first character and before any slash,
			// '?' or '#'; Android cuts the scheme at the first colon anywhere.
			if (colon > 0 && (slash < 0 || colon < slash))
			{
				Scheme = rest.Substring(0, colon);
				rest = rest.Substring(colon + 1);
			}
			if (rest.StartsWith("//"))
			{
				int pathStart = rest.IndexOf('/', 2);
				Authority = System.Uri.UnescapeDataString(pathStart < 0 ? rest.Substring(2) : rest.Substring(2, pathStart - 2));
				rest = pathStart < 0 ? "" : rest.Substring(pathStart);
			}
			// an opaque URI (mailto:x, package:x) has no path
			if (Scheme == null || rest.StartsWith("/") || Authority != null)
				Path = System.Uri.UnescapeDataString(rest);
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public static Uri FromFile(Java.IO.File file)
		{
			return new Uri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));
		}

		public string Scheme { get; }
		public string Authority { get; }
		public string Path { get; }

		public string LastPathSegment
		{
			get { return Path?.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault(); }
		}

		public override string ToString()
		{
			return uriString;
		}
	}
}
