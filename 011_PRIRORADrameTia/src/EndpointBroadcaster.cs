/*
 * Announces an endpoint's address, port, machine name and app version by sending a discovery
 * packet over UDP at an interval on a background thread. StartBroadcasting creates that thread
 * once, and BroadcastLoop sends until StopBroadcasting raises the stop flag.
 * UseShorterBroadcastIntervalTemporarily lowers the interval until the loop restores the standard
 * one. The loop and the public methods share the interval, stop flag and bound address fields
 * without locks, and Show reads them for display.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using PRIRORA.LgxProperties;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DrameTia
{
    public class EndpointBroadcaster
    {
        private bool m_stopBroadcasting;
        private int m_broadcastIntervalMs;
        private readonly int m_standardBroadcastIntervalMs;
        /// <summary>
        /// Tick count at which a temporary interval was requested; null means the standard interval
        /// is in force.
        /// </summary>
        private ulong? m_askedToUseTempShortBroadcastIntervalTicks;
        private readonly IPAddress m_endpointIpAddress;
        private readonly ushort m_endpointPort;
        private readonly IPAddress m_broadcastIpAddress;
        private readonly ushort m_broadcastPort;
        private Thread m_broadcastThread;
        private readonly string m_debugId;
        private int m_boundPort;
        private IPAddress m_boundIpAddress;

        public EndpointBroadcaster(string debugId, int broadcastInterval,
                                   IPAddress broadcastIpAddress, ushort broadcastPort, 
                                   IPAddress endpointIpAddress, ushort endpointPort)
        {
            m_debugId = debugId;
            m_broadcastIntervalMs = broadcastInterval;
            m_standardBroadcastIntervalMs = broadcastInterval;
            m_broadcastIpAddress = broadcastIpAddress;
            m_broadcastPort = broadcastPort;
            m_endpointIpAddress = endpointIpAddress;
            m_endpointPort = endpointPort;
        }

        public void StartBroadcasting()
        {
            // The null check makes repeat calls do nothing, so a stopped broadcaster cannot be
            // restarted: the thread field stays set and the stop flag stays true.
            if (m_broadcastThread == null)
            {
                m_broadcastThread = new Thread(BroadcastLoop)
                {
                    IsBackground = true,
                    Name = m_debugId + " Discovery Thread",
                    Priority = ThreadPriority.Normal
                };
                ThreadManager.Add(m_broadcastThread);
                m_broadcastThread.Start();
            }
        }

        public void StopBroadcasting()
        {
            // The loop checks this only at the top of each pass, so a pass already under way
            // finishes, including its send and sleep, before the thread exits.
            m_stopBroadcasting = true;
        }
        
        public void UseShorterBroadcastIntervalTemporarily(int tempShortBroadcastIntervalMs)
        {
            m_broadcastIntervalMs = tempShortBroadcastIntervalMs;
            // Each call restarts the timeout window from the current tick count.
            m_askedToUseTempShortBroadcastIntervalTicks = EnvironmentEx.TickCount64;
        }

        private void BroadcastLoop()
        {
            // Port 0 lets the system pick the local port; the chosen port and address are recorded
            // only so Show can print them.
            using (var broadcastClient = new UdpClient(new IPEndPoint(m_broadcastIpAddress, 0)))
            {
                m_boundPort = ((IPEndPoint)broadcastClient.Client.LocalEndPoint).Port;
                m_boundIpAddress = ((IPEndPoint)broadcastClient.Client.LocalEndPoint).Address;
                var groupEP = new IPEndPoint(m_broadcastIpAddress, m_broadcastPort);

                while (!m_stopBroadcasting)
                {
                    try
                    {
                        // Reverts after five standard intervals counted from the request. With a
                        // standard interval of 1000 and a request at tick 20000, the standard
                        // interval returns on the first pass after tick 25000.
                        if (m_askedToUseTempShortBroadcastIntervalTicks.HasValue
                            &&
                            EnvironmentEx.TickCount64 > (m_askedToUseTempShortBroadcastIntervalTicks.Value + (uint)(m_standardBroadcastIntervalMs*5)))
                        {
                            m_broadcastIntervalMs = m_standardBroadcastIntervalMs;
                            m_askedToUseTempShortBroadcastIntervalTicks = null;
                        }

                        var conAnnounce = new LgxPropertyConnectionAnnouncementData
                        {
                            AppVersionMajor = (ushort) ProcessUtil.AssemblyVersion.Major,
                            AppVersionMinor = (ushort) ProcessUtil.AssemblyVersion.Minor,
                            IpAddress = m_endpointIpAddress.ToString(),
                            MachineName = ProcessUtil.MachineName,
                            Port = m_endpointPort,
                        };

                        // Discovery packets use target 0 and a header built for authentication id
                        // 0, and the whole packet is rebuilt on every pass.
                        var dataBytes = CommsUtils.CreateMessagePacket(EMessageEventType.EMET_Discovery, 0,
                            CommsUtils.CreateMessagePacketHeader(0), conAnnounce.SerializeThis());

                        try
                        {
                            broadcastClient.Send(dataBytes, dataBytes.Length, groupEP);

                        }
                        catch (SocketException ex)
                        {
                            // A failed send is only logged; the loop keeps going and still sleeps
                            // before the next attempt.
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"BroadcastLoop: encountered an SocketException sending message: {ex}");
                        }
                        // The sleep is inside the outer try, so an exception thrown earlier in the
                        // pass skips the wait and the next attempt starts at once.
                        Thread.Sleep(m_broadcastIntervalMs);
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"BroadcastLoop: encountered an exception: {ex}");
                        // Rethrowing leaves the using block, which disposes the client and ends
                        // the thread with an unhandled exception; otherwise the loop carries on.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                }
            }
        }
        
        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Bound Address & Port: {m_boundIpAddress}:{m_boundPort}");
            Console.WriteLine($"{preamble}Broadcast Address & Port: {m_broadcastIpAddress}:{m_broadcastPort}");
            Console.WriteLine($"{preamble}Endpoint Address & Port We're Broadcasting: {m_endpointIpAddress}:{m_endpointPort}");
            Console.WriteLine($"{preamble}Broadcasting: {m_broadcastThread != null} Stopping: {m_stopBroadcasting} Interval: {m_broadcastIntervalMs}ms");
        }
        
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EndpointBroadcaster", SourceLevels.Information);
    }
}
