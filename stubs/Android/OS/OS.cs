// Stand-in for Mono.Android's Android.OS: what the code asks of the device (Build: here this machine, answering as an
// Android 14 device), Bundle, and the parcel/binder interfaces the code names.
using System.IO;
using System.Runtime.InteropServices;

namespace Android.OS
{
	public static class Build
	{
		public static string Manufacturer { get; } = Dmi("sys_vendor");
		public static string Model { get; } = Dmi("product_name");
		public static string Brand { get; } = Dmi("sys_vendor").ToLowerInvariant();
		public static string Board { get; } = Dmi("board_name");
		public static string Hardware { get; } = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

		// Android fills these from the device; here they are read from the machine's DMI table ("unknown" as Android says).
		static string Dmi(string name)
		{
			var path = "/sys/class/dmi/id/" + name;
			try
			{
				if (File.Exists(path))
					return File.ReadAllText(path).Trim();
			}
			catch (IOException)
			{
			}
			catch (System.UnauthorizedAccessException)
			{
			}
			return "unknown";
		}

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.UpsideDownCake;
			public static string Release { get; } = "14";
		}
	}

	public enum BuildVersionCodes
	{
		P = 28,
		Q = 29,
		R = 30,
		S = 31,
		Tiramisu = 33,
		UpsideDownCake = 34,
	}

	public sealed class Bundle : Java.Lang.Object
	{
	}

	public interface IParcelable
	{
	}

	public interface IBinder
	{
	}
}
