/*
 * Pairs an LED state with the tick count of its last update; the default value has ticks 0.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public struct LedStateAndUpdateTicks
    //----------------------------------
    {
        public LedStatus LedState { get; set; }
        public ulong LastUpdateTicks { get; set; }
    }
}
