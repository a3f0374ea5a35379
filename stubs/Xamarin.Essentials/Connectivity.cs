// Stand-in for Xamarin.Essentials.Connectivity: the machine's network interfaces as the device's connection.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public enum ConnectionProfile { Cellular, WiFi }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;

        /// <summary>
        /// Ethernet and other interfaces give no profile here, while Xamarin.Essentials reports
        /// Ethernet as its own profile.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up)
            .SelectMany(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? new[] { ConnectionProfile.WiFi }
                : n.NetworkInterfaceType == NetworkInterfaceType.Wwanpp || n.NetworkInterfaceType == NetworkInterfaceType.Wwanpp2 ? new[] { ConnectionProfile.Cellular }
                : new ConnectionProfile[0])
            .Distinct();
    }
}
