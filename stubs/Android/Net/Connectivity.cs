// Stand-in for Mono.Android's Android.Net connectivity (ConnectivityManager, its NetworkCallback, NetworkRequest,
// Network, NetworkInfo): it reports this machine's state. A network counts as there when an interface that is up has a
// gateway (a way out), as Android's default request asks for a network that reaches the internet.
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
		static bool HasNetwork()
		{
			try
			{
				return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
					&& n.NetworkInterfaceType != NetworkInterfaceType.Loopback
					&& n.GetIPProperties().GatewayAddresses.Count > 0);
			}
			catch (NetworkInformationException)
			{
				return false;
			}
		}

		public NetworkInfo ActiveNetworkInfo
		{
			get { return HasNetwork() ? new NetworkInfo() : null; }
		}

		// The callback hears OnAvailable when a network is there now, and again whenever one comes; OnLost when it goes.
		public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback networkCallback)
		{
			if (HasNetwork())
				networkCallback.OnAvailable(new Network());
			NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
			{
				if (e.IsAvailable && HasNetwork())
					networkCallback.OnAvailable(new Network());
				else if (!e.IsAvailable)
					networkCallback.OnLost(new Network());
			};
		}

		public class NetworkCallback : Java.Lang.Object
		{
			public virtual void OnAvailable(Network network)
			{
			}

			public virtual void OnUnavailable()
			{
			}

			public virtual void OnLost(Network network)
			{
			}
		}
	}

	public sealed class Network : Java.Lang.Object
	{
		internal Network()
		{
		}
	}

	public sealed class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo()
		{
		}

		/// <summary>
		/// Always true in this stub; on Android it is false while the active network is still
		/// connecting.
		/// </summary>
		public bool IsConnected
		{
			get { return true; }
		}
	}

	public class NetworkRequest : Java.Lang.Object
	{
		NetworkRequest()
		{
		}

		public class Builder : Java.Lang.Object
		{
			public NetworkRequest Build()
			{
				return new NetworkRequest();
			}
		}
	}
}
