using System;
using PRIRORA.ControlRoomCore.Comms;

namespace PRIRORA.ControlRoomCore.GuiManager
{
    /// <summary>
    /// The link to the local GUI. Only the members the view models call are written here: the
    /// lost-connection event and sending a command to the GUI. Accepting the GUI's connections
    /// (StartAcceptingConnections, StopConnecting) belongs to the program's start and is not
    /// written yet; until it is, no GUI is connected and commands go nowhere.
    /// </summary>
    public static class GuiCommsStarter
    {
        /// <summary>
        /// The connections of the local GUI, set once connections are accepted.
        /// </summary>
        private static ConnectionManager s_localGuiConnections;

        /// <summary>
        /// Raised when the local GUI's connection is lost.
        /// </summary>
        public static event EventHandler LocalGuiConnectionLost;

        /// <summary>
        /// Asks every connected GUI to invoke the named method (e.g.
        /// "DataRoot.PluginMixer.ScrollUp.Press").
        /// </summary>
        public static void SendCommand(string commandString)
        {
            s_localGuiConnections?.SendCommand(commandString);
        }
    }
}
