/*
 * Console diagnostics for a UdpClient: prints its own option values with the caller's preamble,
 * then prints the underlying socket through the Socket Show extension with the preamble indented
 * by two spaces. A null client prints one line and returns.
 */
using System;
using System.Net.Sockets;

namespace PRIRORA.NetworkUtils
{
    public static class UdpClientHelpers
    {
        public static void Show(this UdpClient udpClient, string preamble)
        {
            if (udpClient == null)
            {
                Console.WriteLine($"{preamble}UDP Client is NULL.");
                return;
            }

            Console.WriteLine($"{preamble}DontFragment: {udpClient.DontFragment}");
            Console.WriteLine($"{preamble}EnableBroadcast: {udpClient.EnableBroadcast}");
            Console.WriteLine($"{preamble}ExclusiveAddressUse: {udpClient.ExclusiveAddressUse}");
            Console.WriteLine($"{preamble}MulticastLoopback: {udpClient.MulticastLoopback}");
            Console.WriteLine($"{preamble}TTL: {udpClient.Ttl}");

            Console.WriteLine($"{preamble}Socket Info:");
            udpClient.Client.Show(preamble + "  ");
        }
    }
}
