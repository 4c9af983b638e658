using System.Net.NetworkInformation;

namespace TelneLia.Core.Helper
{
    public static class NetworkHelper
    {
        private static IEnumerable<NetworkInterface> UpInterfaces() =>
            NetworkInterface.GetAllNetworkInterfaces().Where(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

        /// <summary>The MAC address of an interface that is up, empty when there is none.</summary>
        public static string GetIdentifyId()
        {
            var mac = UpInterfaces().Select(n => n.GetPhysicalAddress().GetAddressBytes()).FirstOrDefault(b => b.Length > 0);
            return mac == null ? string.Empty : string.Join("-", mac.Select(b => b.ToString("X2")));
        }

        /// <summary>The machine's id (/etc/machine-id), empty when it can't be read.</summary>
        public static string GetCSProductId()
        {
            try
            {
                return File.ReadAllText("/etc/machine-id").Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>Whether a non-loopback interface is up.</summary>
        public static bool IsConnectInternet()
        {
            return UpInterfaces().Any();
        }
    }
}
