/*
 * Immutable event data carrying an LED state and the channel regular it belongs to, raised by
 * PerChanDawFunctionLedStates.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class LedStatusAndRegularEventArgs : EventArgs
    //=======================================
    {
        public LedStatusAndRegularEventArgs(LedStatus status, int regular)
        {
            Status = status;
            Regular = regular;
        }

        public LedStatus Status { get; }
        public int Regular { get; }
    }
}
