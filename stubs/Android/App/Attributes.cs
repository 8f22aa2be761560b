// Stand-in for Mono.Android's manifest attributes (Android.App.ActivityAttribute, IntentFilterAttribute,
// ApplicationAttribute): on Android the build writes the manifest from them; here the launcher reads them.
using System;
using Android.Content.PM;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public bool ResizeableActivity { get; set; }
		public string Name { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataMimeType { get; set; }
	}

	/// <summary>
	/// This stub's attribute has no properties, unlike Mono.Android's, which has Label, Icon, Theme
	/// and others.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}
}
