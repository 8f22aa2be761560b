// Stand-in for the AndroidX libraries the app calls (Xamarin.AndroidX.Activity, Core, Core.SplashScreen): the
// activity-result API with the photo picker contract, runtime permissions (a desktop program has the user's rights:
// every permission is granted), and the splash screen (the desktop window has none).
using System.Linq;
using Android.App;
using Android.Content.PM;

namespace AndroidX.Activity
{
	public class ComponentActivity : Android.App.Activity
	{
		public Result.ActivityResultLauncher RegisterForActivityResult(Result.Contract.ActivityResultContract contract, Result.IActivityResultCallback callback)
		{
			// Unlike AndroidX, which throws when a LifecycleOwner registers after it has started,
			// this stub registers at any point in the activity's life.
			return new Result.ActivityResultLauncher(this, contract, callback);
		}
	}
}

namespace AndroidX.Activity.Result
{
	public interface IActivityResultCallback
	{
		void OnActivityResult(Java.Lang.Object result);
	}

	public sealed partial class ActivityResultLauncher : Java.Lang.Object
	{
		readonly Android.App.Activity activity;
		readonly Contract.ActivityResultContract contract;
		readonly IActivityResultCallback callback;

		internal ActivityResultLauncher(Android.App.Activity activity, Contract.ActivityResultContract contract, IActivityResultCallback callback)
		{
			this.activity = activity;
			this.contract = contract;
			this.callback = callback;
		}
	}

	public sealed class PickVisualMediaRequest : Java.Lang.Object
	{
		PickVisualMediaRequest()
		{
		}

		public sealed class Builder : Java.Lang.Object
		{
			public Builder SetMediaType(Contract.ActivityResultContracts.PickVisualMedia.IVisualMediaType mediaType)
			{
				// The media type is ignored here, so every request asks for the same picture
				// choice; AndroidX keeps the type in the built request.
				return this;
			}

			public PickVisualMediaRequest Build()
			{
				return new PickVisualMediaRequest();
			}
		}
	}
}

namespace AndroidX.Activity.Result.Contract
{
	public abstract class ActivityResultContract : Java.Lang.Object
	{
	}

	public static class ActivityResultContracts
	{
		public class PickVisualMedia : ActivityResultContract
		{
			public interface IVisualMediaType
			{
			}

			public sealed class ImageOnly : Java.Lang.Object, IVisualMediaType
			{
				ImageOnly()
				{
				}

				public static ImageOnly Instance { get; } = new ImageOnly();
			}
		}
	}
}

namespace AndroidX.Core.App
{
	public static class ActivityCompat
	{
		// The answer comes later, as on Android: every permission granted.
		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
		{
			var results = permissions.Select(p => Permission.Granted).ToArray();
			Android.App.Activity.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission)
		{
			// Always false here; on Android it is true after the user has denied the permission
			// once, which never happens here because every request is granted.
			return false;
		}
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Android.Content.Context context, string permission)
		{
			return Permission.Granted;
		}
	}
}

namespace AndroidX.Core.SplashScreen
{
	public sealed class SplashScreen : Java.Lang.Object
	{
		SplashScreen()
		{
		}

		public static SplashScreen InstallSplashScreen(Android.App.Activity activity)
		{
			return new SplashScreen();
		}
	}
}
