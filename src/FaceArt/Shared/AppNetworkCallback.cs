/*
 * Keeps a static flag for network availability. OnAvailable sets it true, and OnUnavailable and
 * OnLost set it false; the flag starts false, and every callback still reaches the base class.
 */
using Android.Net;

namespace FaceArt.Shared
{
    public class AppNetworkCallback : ConnectivityManager.NetworkCallback
    {
        public static bool IsNetworkAvailable = false;
        public override void OnAvailable(Network network)
        {
            IsNetworkAvailable = true;
            base.OnAvailable(network);
        }

        public override void OnUnavailable()
        {
            IsNetworkAvailable = false;
            base.OnUnavailable();
        }

        public override void OnLost(Network network)
        {
            IsNetworkAvailable = false;
            base.OnLost(network);
        }
    }
}
