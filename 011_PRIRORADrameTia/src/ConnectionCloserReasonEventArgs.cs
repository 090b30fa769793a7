/*
 * Event data carrying one ConnectionCloseReason, fixed when the object is constructed.
 */
using System;
namespace PRIRORA.DrameTia
{
    public class ConnectionCloserReasonEventArgs
        : EventArgs
    {
        public ConnectionCloseReason CloseReason { get; }

        public ConnectionCloserReasonEventArgs(ConnectionCloseReason closeReason)
        {
            CloseReason = closeReason;
        }
    }
}
