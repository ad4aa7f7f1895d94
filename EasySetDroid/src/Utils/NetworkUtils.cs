/*
 * Reports whether the active network is connected; with no active network it gives false.
 */
using Android.Content;
using Android.Net;

namespace EasySetDroid.Utils
{
    public static class NetworkUtils
    {
        public static bool IsNetworkAvailable(Context context)
        {
            var connectivity = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            return connectivity.ActiveNetworkInfo?.IsConnected ?? false;
        }
    }
}
