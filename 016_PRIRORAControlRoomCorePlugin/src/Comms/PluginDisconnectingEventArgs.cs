/*
 * Holds the Regularity, Regular and close reason of a plugin connection that is disconnecting.
 * They are read-only properties set once in the constructor, and ToString formats all three for
 * logging.
 */
using System;
using PRIRORA.DrameTia;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Comms
{
    public class PluginDisconnectingEventArgs : EventArgs
    {
        public PluginDisconnectingEventArgs(AssignerRegularity regularity, int regular, ConnectionCloseReason connectionCloseReason)
        {
            Regularity = regularity;
            Regular = regular;
            ConnectionCloseReason = connectionCloseReason;
        }

        public AssignerRegularity Regularity { get; }
        public int Regular { get; }
        public ConnectionCloseReason ConnectionCloseReason { get; }

        /// <summary>
        /// Builds a new RegularAndRegularity from the two stored values on every read.
        /// </summary>
        public RegularAndRegularity RegularAndRegularity => new RegularAndRegularity(Regularity, Regular);

        public override string ToString()
        {
            return $"{nameof(Regularity)}:{Regularity} {nameof(Regular)}:{Regular} {nameof(ConnectionCloseReason)}:{ConnectionCloseReason}";
        }
    }
}
