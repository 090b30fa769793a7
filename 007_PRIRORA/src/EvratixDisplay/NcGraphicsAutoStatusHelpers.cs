/*
 * Extension that maps each network DAW automation status to the display status of the same name,
 * covering Blank, Off, Read, Write, Latch, Touch and the four Trim variants, so each input gives
 * exactly one display status.
 */
using NetworkTypes = PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay
{
    public static class NcGraphicsAutoStatusHelpers
    {
        public static NcGraphicsAutoStatus ToNcGraphicsAutoStatus(this NetworkTypes.DawAutoStatus dawAutoStatus)
        {
            switch (dawAutoStatus)
            {
                // Blank has its own display value, so it stays distinct from Off.
                case NetworkTypes.DawAutoStatus.Blank:
                    return NcGraphicsAutoStatus.Blank;

                case NetworkTypes.DawAutoStatus.Off:
                    return NcGraphicsAutoStatus.Off;

                case NetworkTypes.DawAutoStatus.Read:
                    return NcGraphicsAutoStatus.Read;

                case NetworkTypes.DawAutoStatus.Write:
                    return NcGraphicsAutoStatus.Write;

                case NetworkTypes.DawAutoStatus.Latch:
                    return NcGraphicsAutoStatus.Latch;

                case NetworkTypes.DawAutoStatus.Touch:
                    return NcGraphicsAutoStatus.Touch;

                case NetworkTypes.DawAutoStatus.TrimRead:
                    return NcGraphicsAutoStatus.TrimRead;

                case NetworkTypes.DawAutoStatus.TrimWrite:
                    return NcGraphicsAutoStatus.TrimWrite;

                case NetworkTypes.DawAutoStatus.TrimLatch:
                    return NcGraphicsAutoStatus.TrimLatch;

                case NetworkTypes.DawAutoStatus.TrimTouch:
                    return NcGraphicsAutoStatus.TrimTouch;

                // Any status not listed, including a value outside the enum, falls back to Off
                // rather than Blank.
                default:
                    return NcGraphicsAutoStatus.Off;
            }
        }
    }
}
