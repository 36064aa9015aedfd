/*
 * Tells whether the device's network access is full internet access.
 */
namespace QUAVERIX.Helpers;

public static class NetworkHelper
{
    public static bool IsConnected => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
}
