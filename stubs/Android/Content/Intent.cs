// Stand-in for Mono.Android's Android.Content.Intent and its flags: a message naming what is to be done (action, data,
// type, extras), which the desktop host answers (stubs/Android/App/Activity.cs, StartActivity).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	public partial class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		internal readonly List<string> Categories = new List<string>();
		internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public string Type { get; private set; }
		public ClipData ClipData { get; set; }

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Extras[ExtraIntent] = target;
			chooser.Extras[ExtraTitle] = title;
			return chooser;
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent AddCategory(string category)
		{
			Categories.Add(category);
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			Extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, string[] value)
		{
			Extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, IParcelable value)
		{
			Extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, IParcelable[] value)
		{
			Extras[name] = value;
			return this;
		}

		// How the host shows an intent it can only report (links, mails, shares).
		public override string ToString()
		{
			// Android's Intent.toString gives a one-line "Intent { act=... dat=... }" form; this
			// stub writes the action, then the data and type, then one indented line per extra,
			// with array values joined by commas.
			var text = Action ?? "";
			if (Data != null)
				text += " " + Data;
			if (Type != null)
				text += " type=" + Type;
			foreach (var extra in Extras)
			{
				var value = extra.Value is Array array ? string.Join(", ", (IEnumerable<object>)array) : extra.Value;
				text += "\n  " + extra.Key + ": " + value;
			}
			return text;
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1,
		ClearTask = 0x8000,
		ExcludeFromRecents = 0x800000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000,
	}

	public sealed class ComponentName : Java.Lang.Object, IParcelable
	{
		public ComponentName(string packageName, string className)
		{
			PackageName = packageName;
			ClassName = className;
		}

		public string PackageName { get; }
		public string ClassName { get; }

		public override string ToString()
		{
			// This stub gives "package/class", the form of Android's flattenToString; Android's
			// own ComponentName.toString wraps that as "ComponentInfo{package/class}".
			return PackageName + "/" + ClassName;
		}
	}

	// Raised when the host has no app that handles an intent.
	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message)
		{
		}
	}
}
