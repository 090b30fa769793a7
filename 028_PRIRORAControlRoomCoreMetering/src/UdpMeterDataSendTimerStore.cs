/*
 * A registry that maps each GuiMeterGroup to its send timer and routes subscribe and unsubscribe
 * requests from connections to the right timer. The singleton's constructor registers a
 * "UdpMeterSender" terminal level with a ShowSubscribers command. Each method locks m_sendTimers
 * before calling into a timer, which then takes its own listener lock, so the locks are always
 * taken in that order here.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DrameTia;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    public class UdpMeterDataSendTimerStore : Singleton<UdpMeterDataSendTimerStore>
    {
        private Dictionary<GuiMeterGroup, UdpMeterDataSendTimer> m_sendTimers = new Dictionary<GuiMeterGroup, UdpMeterDataSendTimer>();

        public UdpMeterDataSendTimerStore()
        {
            AddTerminalCommands();
        }

        public void AddSendTimer(UdpMeterDataSendTimer timer)
        {
            lock (m_sendTimers)
            {
                // The first timer registered for a group is kept, and later ones for that group
                // are ignored without any error.
                if (!m_sendTimers.ContainsKey(timer.Group))
                {
                    m_sendTimers.Add(timer.Group, timer);
                }
            }
        }

        /// <summary>
        /// A group with no registered timer is ignored without any error.
        /// </summary>
        public void RequestMeterUpdatesAtInterval(UdpSender connection, GuiMeterGroup group)
        {
            lock (m_sendTimers)
            {
                if (m_sendTimers.ContainsKey(group))
                {
                    m_sendTimers[group].AddRemoteSubscriber(connection);
                }
            }
        }

        public void StopMetersFor(UdpSender connection, GuiMeterGroup group)
        {
            lock (m_sendTimers)
            {
                if (m_sendTimers.ContainsKey(group))
                {
                    m_sendTimers[group].RemoveRemoteSubscriber(connection);
                }
            }
        }

        /// <summary>
        /// Removes the connection from every timer. Timers that never had it still run
        /// UpdateTimerDueTime, which restarts their countdown if they have subscribers.
        /// </summary>
        public void StopAllMetersFor(UdpSender connection)
        {
            lock (m_sendTimers)
            {
                foreach (var timer in m_sendTimers)
                {
                    timer.Value.RemoveRemoteSubscriber(connection);
                }
            }
        }

        private void AddTerminalCommands()
        {
            var sendTimerCmd = new CmdLevel("UdpMeterSender", "Meter Sender Manager Commands.");

            // Binds the ShowSubscribers command to ShowSubscriptions, which prints each group
            // followed by its indented subscribers.
            sendTimerCmd.AddCmd(new Cmd("ShowSubscribers", "Show all timer data listener subscriptions", ShowSubscriptions));

            // Registered with the Interp singleton, so the command becomes available once this
            // store is first constructed.
            Singleton<Interp>.Instance.AddCmd(sendTimerCmd);
        }

        private void ShowSubscriptions()
        {
            lock (m_sendTimers)
            {
                foreach (var timer in m_sendTimers)
                {
                    Console.WriteLine($"Subscribers for {timer.Key}:");
                    timer.Value.ShowSubscribers("    ");
                    Console.WriteLine();
                }
            }
        }
    }
}
