using System;
using System.Diagnostics;
using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.GuiManager
{
    /// <summary>
    /// The link to the local GUI: the program starts accepting the GUI's connections once the
    /// view model tree exists, and stops at shutdown. Commands for the GUI go to every connected
    /// GUI; before connections are accepted they go nowhere.
    /// </summary>
    public static class GuiCommsStarter
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(GuiCommsStarter), SourceLevels.Information);

        private static readonly object s_lock = new object();

        /// <summary>
        /// The connections of the local GUI, set once connections are accepted.
        /// </summary>
        private static ConnectionManager s_localGuiConnections;

        /// <summary>
        /// Raised when the local GUI's connection is lost.
        /// </summary>
        public static event EventHandler LocalGuiConnectionLost;

        /// <summary>
        /// Announces the GUI endpoint and accepts GUI connections. A second call while accepting
        /// does nothing.
        /// </summary>
        public static void StartAcceptingConnections()
        {
            lock (s_lock)
            {
                if (s_localGuiConnections != null)
                {
                    return;
                }

                var guiConnections = new GuiConnectionManager("Gui");
                guiConnections.AnyConnectionLost += OnAnyConnectionLost;
                guiConnections.StartBroadcasting();
                s_localGuiConnections = guiConnections;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Accepting GUI connections.");
        }

        /// <summary>
        /// Stops announcing, closes the GUI connections and stops accepting new ones.
        /// </summary>
        public static void StopConnecting()
        {
            ConnectionManager guiConnections;
            lock (s_lock)
            {
                guiConnections = s_localGuiConnections;
                s_localGuiConnections = null;
            }
            if (guiConnections == null)
            {
                return;
            }

            guiConnections.AnyConnectionLost -= OnAnyConnectionLost;
            guiConnections.StopBroadcastingAndCloseConnections();
            guiConnections.Dispose();
            s_trace.TraceEvent(TraceEventType.Information, 0, "Stopped accepting GUI connections.");
        }

        /// <summary>
        /// Asks every connected GUI to invoke the named method (e.g.
        /// "DataRoot.PluginMixer.ScrollUp.Press").
        /// </summary>
        public static void SendCommand(string commandString)
        {
            s_localGuiConnections?.SendCommand(commandString);
        }

        private static void OnAnyConnectionLost(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "The local GUI's connection was lost.");
            LocalGuiConnectionLost?.Invoke(sender, e);
        }
    }
}
