// Stand-in for the Android host's part of the start (what Android does when the user taps the icon or shares a
// photo to the app): read the manifest attributes, create the application, then the launcher activity with its intent.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	static class Launcher
	{
		// args: optional path of a photo, which the app then receives as a share (ACTION_SEND) does.
		static void Main(string[] args)
		{
			var types = typeof(Launcher).Assembly.GetTypes();
			var activityType = types.First(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			var manifest = activityType.GetCustomAttribute<ActivityAttribute>();
			Context.ManifestLabel = manifest.Label;
			Context.ManifestPackageName = manifest.Name.Substring(0, manifest.Name.LastIndexOf('.'));
			// The app's own files folder, which Android makes at install (the session backups live there).
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

			var applicationType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
			if (applicationType != null)
			{
				var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
				application.OnCreate();
			}

			Intent intent;
			if (args.Length > 0)
			{
				var photo = Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(args[0])));
				intent = new Intent(Intent.ActionSend).SetType("image/*").PutExtra(Intent.ExtraStream, photo);
				intent.ClipData = new ClipData("image", new[] { "image/*" }, new ClipData.Item(photo));
			}
			else
			{
				intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
			}
			// The app's files are read from its own folder (the assets root), wherever it was started from.
			Directory.SetCurrentDirectory(AppContext.BaseDirectory);

			var activity = (Activity)Activator.CreateInstance(activityType);
			activity.Intent = intent;
			activity.PerformCreate(null);
		}
	}
}
