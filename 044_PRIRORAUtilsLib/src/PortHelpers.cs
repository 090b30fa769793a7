/*
 * Checks port numbers against the range this code accepts, and checks whether a UDP port already
 * has a local listener.
 */
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
namespace PRIRORA.UtilsLib
{
    public static class PortHelpers
    {
        private const int MinPortNumber = 1024;
        public const int MaxPortNumber = 65535;
        /// <summary>
        /// 65536, one past the largest port, so no accepted port ever equals it.
        /// </summary>
        public const int InvalidPortNumber = MaxPortNumber + 1;
        public static bool PortIsWithinRange(int port)
        {
            // Port 0 is accepted, as is anything from 1024 to 65535; 1 to 1023 and negative
            // numbers are rejected. Example: 80 gives false and 8080 gives true.
            return (port == 0) || ((port >= MinPortNumber) && (port <= MaxPortNumber));
        }
        public static bool UdpPortIsInUse(int port, TraceSource traceSource)
        {
            try
            {
                // Any active UDP listener on the port counts, whatever local address it is bound
                // to. Failures are traced when a TraceSource is given, then rethrown.
                return IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(p => p.Port == port);
            }
            catch (System.Exception e)
            {
                traceSource?.TraceEvent(TraceEventType.Error, 0, $"{nameof(PortHelpers)}.{nameof(UdpPortIsInUse)}: {e}");
                throw;
            }
        }
    }
}
