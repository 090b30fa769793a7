/*
 * Queries the machine's network interfaces to give a MAC string with a fixed fallback, the list of
 * non-loopback interfaces that are up, and whether a given MAC belongs to this machine.
 */
namespace PRIRORA.UtilsLib
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;

    public static class LocalHost
    {
        public const string DefaultMacAddrString = "00bad0add000";

        public static string GetFirstHardwareMacAddress()
        {
            // Find the first non-loopback interface
            var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

            // If we get one, assume that it's the best.
            if (networkInterface != null)
            {
                var macAddrStr = networkInterface.GetPhysicalAddress().ToString();
                // PhysicalAddress.ToString gives uppercase hex with no separators, so a 6-byte MAC
                // is 12 characters; any other length, such as an empty address, falls back to the
                // default.
                if (macAddrStr.Length == 12)
                {
                    return macAddrStr;
                }
            }

            return DefaultMacAddrString;
        }

        public static IEnumerable<NetworkInterface> GetAllNonLoopbackInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                                     .Where(n => n.OperationalStatus == OperationalStatus.Up && 
                                                 n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        public static bool MacAddressIsLocal(string macAddrStr)
        {
            // The comparison is exact and case-sensitive, so the argument must use the same
            // uppercase, separator-free form.
            return NetworkInterface.GetAllNetworkInterfaces()
                                .Where(n => n.GetPhysicalAddress().ToString() == macAddrStr)
                                .Any();
        }
    }
}
