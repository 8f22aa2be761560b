// Stand-in for Mono.Android's Android.Views.InputMethods: the soft keyboard. Here the keyboard is the game window's
// text input, routed to the EditText that has it (AndroidGameActivity passes the typed characters on).
namespace Android.Views.InputMethods
{
	public class InputMethodManager : Java.Lang.Object
	{
		// The EditText the keyboard types into, or null while the keyboard is hidden.
		internal static Android.Widget.EditText Target;

		/// <summary>
		/// The flags are ignored here, unlike Android, where ImplicitOnly keeps an explicitly shown
		/// keyboard.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			if (Target == null || Target.WindowToken != windowToken)
				return false;
			Target = null;
			return true;
		}

		public bool ShowSoftInput(Android.Views.View view, ShowFlags flags)
		{
			if (view is not Android.Widget.EditText editText)
				return false;
			Target = editText;
			return true;
		}

		// A character typed in the game window: text goes to the keyboard's EditText; Backspace deletes, Enter is "Done".
		internal static void Type(char character)
		{
			Target?.Type(character);
		}
	}

	[System.Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	public enum ShowFlags
	{
		Implicit = 1,
	}

	public enum ImeAction
	{
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
	}
}
