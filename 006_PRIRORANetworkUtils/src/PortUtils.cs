/*
 * Asks the operating system for a free TCP port by binding an IPv4 socket to port 0 and returning
 * the port it assigned; a named system mutex serializes concurrent probes, even across processes.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PRIRORA.NetworkUtils
{
    public static class PortUtils
    {
        public static int FindAvailablePort()
        {
            Mutex mutex = null;
            try
            {
                mutex = new Mutex(false, "ServiceModelEx.DiscoveryHelper.FindAvailablePort");
                mutex.WaitOne();

                IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.Bind(endpoint);
                    // The socket closes on return, so the port is free again and not reserved for
                    // the caller.
                    return ((IPEndPoint)socket.LocalEndPoint).Port;
                }
            }
            finally
            {
                mutex?.ReleaseMutex();
                mutex?.Dispose();
            }
        }
    }
}
