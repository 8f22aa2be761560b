// Stand-in for Mono.Android's Android.Resource (the platform's resource ids) and Android.Manifest.Permission (the
// permission names), with the ids and names the app passes on.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Color
		{
			public const int Transparent = 17170445;
		}

		public sealed class Id
		{
			public const int Text1 = 16908308;
		}

		public sealed class Layout
		{
			public const int SimpleListItem1 = 17367043;
		}

		public sealed class Style
		{
			public const int ThemeDeviceDefaultDialogAlert = 16974545;
		}
	}

	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string Camera = "android.permission.CAMERA";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}

namespace _Microsoft.Android.Resource.Designer
{
	// Stand-in for the resource designer base class the Android build generates (the app's Resource derives from it).
	public abstract class ResourceConstant
	{
	}
}
