namespace PRIRORA.UtilsLib
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;

    public static class IpAddressUtils
    {
        /// <summary>
        /// In the registry this is stored as a REG_MULTI_SZ so we need to verify 
        /// that the list contains legal addresses. We've all seen those addresses that 
        /// legal except when used as a bit mask. This method check that the Adapter IP 
        /// Address is legal.
        /// </summary>
        public static bool IsLegalAdapterIpv4Address(string ipAddrStr)
        {
            if (String.IsNullOrWhiteSpace(ipAddrStr))
            {
                return false;
            }

            // Count the number of dots, there should be three.
            if ((ipAddrStr.Split('.').Length) != 4)
            {
                return false;
            }

            IPAddress ipAddr;
            return IPAddress.TryParse(ipAddrStr, out ipAddr) &&
                   !ipAddr.Equals(IPAddress.Any) && !ipAddr.Equals(IPAddress.None);
        }

        public static bool ValidIpv4String(string ipAddrStr)
        {
            IPAddress ipAddr;
            // Accepts anything IPAddress.TryParse accepts, including IPv6 text and short IPv4
            // forms.
            return ipAddrStr != null && IPAddress.TryParse(ipAddrStr, out ipAddr);
        }

        public static bool ValidHostName(string hostName)
        {
            // Dot-separated labels of letters, digits and hyphens, with no leading or trailing
            // hyphen in a label. Label and total lengths are not limited, and a trailing dot
            // fails.
            return hostName != null && Regex.IsMatch(hostName, @"^(([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]*[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][A-Za-z0-9\-]*[A-Za-z0-9])$");
        }

        public static bool ValidIpv4OrHostNameString(string ipAddrStr)
        {
            return ValidIpv4String(ipAddrStr) || ValidHostName(ipAddrStr);
        }

        public static string GetValidatedIpString(string ipAddrStr, out bool parseResult)
        {
            IPAddress ipAddr = IPAddress.None;
            parseResult = ipAddrStr != null && IPAddress.TryParse(ipAddrStr, out ipAddr);
            return (ipAddr ?? IPAddress.None).ToString();
        }

        public static uint IpAddressStrToHexWord(string ipStr)
        {
            try
            {
                uint retVal = 0;
                var sectionStr = ipStr.Split('.');
                for (int i = sectionStr.Length - 1; i >= 0; i--)
                {
                    retVal += (uint.Parse(sectionStr[i], CultureInfo.CurrentCulture) % 256) *
                        (uint)Math.Pow(256, 3 - i);
                }
                return retVal;
            }
            catch
            {
                // Null or non-numeric input gives 0.
                return 0;
            }
        }
    }
}
