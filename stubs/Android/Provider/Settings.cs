// Stand-in for Android.Provider.Settings (Mono.Android): the secure system settings; the device's ANDROID_ID is
// this machine's id (the first 16 hex digits of /etc/machine-id).
using System.IO;
using Android.Content;

namespace Android.Provider
{
	public sealed class Settings
	{
		public sealed class Secure
		{
			public const string AndroidId = "android_id";

			// null for a setting the device does not have.
			public static string GetString(ContentResolver resolver, string name)
			{
				if (name != AndroidId || !File.Exists("/etc/machine-id"))
					return null;
				var id = File.ReadAllText("/etc/machine-id").Trim();
				return id.Length < 16 ? id : id.Substring(0, 16);
			}
		}
	}
}
