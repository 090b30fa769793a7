/*
 * Console diagnostics for sockets: Show writes one line per property, each prefixed with the
 * caller's preamble, and adds the TCP, UDP and IPv6 sections only for sockets of that kind. The
 * remote endpoint goes through RemoteEndPointAsString, the one guarded read, so a socket without
 * one prints a placeholder; exceptions from the other getters reach the caller.
 */
using System;
using System.Net.Sockets;

namespace PRIRORA.NetworkUtils
{
    public static class SocketHelpers
    {
        /// <summary>
        /// A null socket prints a single line and returns.
        /// </summary>
        public static void Show(this Socket socket, string preamble)
        {
            if (socket == null)
            {
                Console.WriteLine($"{preamble}Socket is NULL.");
                return;
            }

            Console.WriteLine($"{preamble}AddressFamily: {socket.AddressFamily}");
            Console.WriteLine($"{preamble}ProtocolType: {socket.ProtocolType}");
            Console.WriteLine($"{preamble}LocalEndPoint: [{socket.LocalEndPoint}]");
            Console.WriteLine($"{preamble}RemoteEndPoint: [{socket.RemoteEndPointAsString() ?? "Not Valid To Ask"}]");
            Console.WriteLine($"{preamble}Blocking: {socket.Blocking}");
            Console.WriteLine($"{preamble}IsBound: {socket.IsBound}");
            Console.WriteLine($"{preamble}ExclusiveAddressUse: {socket.ExclusiveAddressUse}");
            Console.WriteLine($"{preamble}ReceiveBufferSize: {socket.ReceiveBufferSize}");
            Console.WriteLine($"{preamble}ReceiveTimeout: {socket.ReceiveTimeout}");
            Console.WriteLine($"{preamble}SendBufferSize: {socket.SendBufferSize}");
            Console.WriteLine($"{preamble}SendTimeout: {socket.SendTimeout}");
            Console.WriteLine($"{preamble}SocketType: {socket.SocketType}");
            Console.WriteLine($"{preamble}UseOnlyOverlappedIO: {socket.UseOnlyOverlappedIO}");
            Console.WriteLine($"{preamble}Data Bytes Available: {socket.Available}");

            // NoDelay and the linger settings apply only to TCP sockets.
            if (socket.ProtocolType == ProtocolType.Tcp)
            {
                Console.WriteLine($"{preamble}Connected: {socket.Connected}");
                Console.WriteLine($"{preamble}NoDelay: {socket.NoDelay}");
                Console.WriteLine($"{preamble}LingerState.Enabled: {socket.LingerState.Enabled}");
                Console.WriteLine($"{preamble}LingerState.LingerTime: {socket.LingerState.LingerTime}");
            }

            // Fragmentation, broadcast and multicast loopback options apply only to UDP sockets.
            if (socket.ProtocolType == ProtocolType.Udp)
            {
                Console.WriteLine($"{preamble}DontFragment: {socket.DontFragment}");
                Console.WriteLine($"{preamble}EnableBroadcast: {socket.EnableBroadcast}");
                Console.WriteLine($"{preamble}MulticastLoopback: {socket.MulticastLoopback}");
            }

            // DualMode applies only to IPv6 sockets and is printed with two extra spaces of
            // indent.
            if (socket.AddressFamily == AddressFamily.InterNetworkV6)
            {
                Console.WriteLine($"{preamble}  DualMode: {socket.DualMode}");
            }
        }

        /// <summary>
        /// Any exception, such as from a null or unavailable endpoint, yields null instead, which
        /// Show prints as a placeholder.
        /// </summary>
        public static string RemoteEndPointAsString(this Socket socket)
        {
            try
            {
                return socket.RemoteEndPoint.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
