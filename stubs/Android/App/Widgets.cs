// Stand-in for the rest of Mono.Android's Android.App that the app calls: Result, AlertDialog (answered on this
// machine's console while the game keeps running), ActionBar.LayoutParams and ActivityManager (this machine's memory).
using System;
using Android.Content;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}

	public class AlertDialog : Java.Lang.Object
	{
		AlertDialog()
		{
		}

		// The dialog is printed on the console (title, message, numbered buttons); the user answers by typing a button's
		// number and Enter (Enter alone takes the first). The handler then runs on the game's thread.
		public class Builder : Java.Lang.Object
		{
			string title = "";
			string message = "";
			string positiveText;
			string negativeText;
			EventHandler<DialogClickEventArgs> positive;
			EventHandler<DialogClickEventArgs> negative;

			public Builder(Context context, int themeResId)
			{
			}

			public Builder SetTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				this.message = message;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				positiveText = text;
				positive = handler;
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				negativeText = text;
				negative = handler;
				return this;
			}

			public AlertDialog Show()
			{
				var dialog = new AlertDialog();
				var buttons = "  1 = " + positiveText + (negativeText != null ? "   2 = " + negativeText : "");
				Activity.Ask("[Dialog] " + title + "\n" + message + "\n" + buttons + "   (type a number, then Enter)", answer =>
				{
					answer = answer.Trim();
					if (answer == "2" && negativeText != null)
						negative?.Invoke(dialog, new DialogClickEventArgs(-2));
					else if (answer == "1" || answer == "")
						positive?.Invoke(dialog, new DialogClickEventArgs(-1));
					else
						return false;
					return true;
				});
				return dialog;
			}
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		public class LayoutParams : Android.Views.ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public class ActivityManager : Java.Lang.Object
	{
		public void GetMemoryInfo(MemoryInfo outInfo)
		{
			outInfo.TotalMem = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
		}

		public class MemoryInfo : Java.Lang.Object
		{
			public long TotalMem { get; set; }
		}
	}
}
