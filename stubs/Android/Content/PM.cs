// Stand-in for Mono.Android's Android.Content.PM: the manifest enums of the activity attribute, permissions, and the
// package manager (which apps answer an intent on this machine, and this app's own package record).
using System.Collections.Generic;
using System.Reflection;

namespace Android.Content.PM
{
	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
	}

	[System.Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80,
		ScreenSize = 0x400,
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	[System.Flags]
	public enum PackageInfoFlags
	{
		MatchDefaultOnly = 0x10000,
	}

	public sealed class ResolveInfo : Java.Lang.Object
	{
	}

	public sealed class ApplicationInfo : Java.Lang.Object
	{
		public string LoadLabel(PackageManager pm)
		{
			return Context.ManifestLabel;
		}
	}

	public sealed class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
		public long LongVersionCode { get; internal set; }
		public ApplicationInfo ApplicationInfo { get; internal set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		// The activities of this machine that answer an intent. Only the host's own answers exist here (links, shares,
		// the photo chooser, the home screen: see Activity.StartActivity); no app takes a photo (no camera).
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			var found = new List<ResolveInfo>();
			if (Android.App.Activity.IsAnsweredByHost(intent))
				found.Add(new ResolveInfo());
			return found;
		}

		// The installed package is the program: its version is the entry assembly's.
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
			return new PackageInfo
			{
				VersionName = version.ToString(3),
				VersionCode = version.Major,
				LongVersionCode = version.Major,
				ApplicationInfo = new ApplicationInfo(),
			};
		}
	}
}
