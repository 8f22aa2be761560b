// Stand-in for AndroidX's ActivityResultLauncher.Launch with the PickVisualMedia contract: the picture is chosen on the
// console (Activity.AskForPicture); the callback gets its URI, or null when the user cancels.
namespace AndroidX.Activity.Result
{
	public sealed partial class ActivityResultLauncher
	{
		public void Launch(Java.Lang.Object input)
		{
			Android.App.Activity.AskForPicture(uri => callback.OnActivityResult(uri));
		}
	}
}
