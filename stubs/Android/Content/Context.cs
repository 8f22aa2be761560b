// Stand-in for Mono.Android's Android.Content.Context: what the app reaches through its activity and application
// (resources, assets, package manager, system services, shared preferences).
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string ClipboardService = "clipboard";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";

		// What Android reads from the app's manifest: set by the launcher from the activity and application attributes.
		internal static string ManifestPackageName = "";
		internal static string ManifestLabel = "";

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
		static Resources resources;
		static AssetManager assets;
		static PackageManager packageManager;

		public virtual Context ApplicationContext
		{
			// This is null here until an Application subclass has been constructed, while on
			// Android the application context always exists.
			get { return Android.App.Application.Context; }
		}

		public virtual string PackageName
		{
			get { return ManifestPackageName; }
		}

		public virtual Resources Resources
		{
			get { return resources ??= new Resources(); }
		}

		public virtual AssetManager Assets
		{
			get { return assets ??= new AssetManager(); }
		}

		public virtual PackageManager PackageManager
		{
			get { return packageManager ??= new PackageManager(); }
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			lock (systemServices)
			{
				if (!systemServices.TryGetValue(name, out var service))
				{
					// Only these four names give a service here; any other name gives null, and
					// that null is cached. Android knows many more service names.
					service = name switch
					{
						ActivityService => new Android.App.ActivityManager(),
						ClipboardService => new ClipboardManager(),
						ConnectivityService => new Android.Net.ConnectivityManager(),
						InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
						_ => null,
					};
					systemServices[name] = service;
				}
				return service;
			}
		}

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return SharedPreferences.Get(PackageName, name);
		}
	}

	public enum FileCreationMode
	{
		Private = 0,
	}

	public sealed class ClipboardManager : Java.Lang.Object
	{
		public ClipData PrimaryClip { get; set; }
	}

	public sealed partial class ClipData : Java.Lang.Object
	{
		readonly List<Item> items = new List<Item>();

		/// <summary>
		/// The MIME types are dropped here, while Android keeps them in the clip's description.
		/// </summary>
		public ClipData(string label, string[] mimeTypes, Item item)
		{
			Label = label;
			items.Add(item);
		}

		public string Label { get; }

		public static ClipData NewPlainText(string label, string text)
		{
			return new ClipData(label, new[] { "text/plain" }, new Item(text));
		}

		public Item GetItemAt(int index)
		{
			return items[index];
		}

		public sealed partial class Item : Java.Lang.Object
		{
			public Item(string text)
			{
				Text = text;
			}

			public string Text { get; }
		}
	}

	public sealed class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}
}
