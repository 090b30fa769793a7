/*
 * Extension that maps a network DAW automation mode to the display's graphics mode, with Off,
 * Read, Write and Trim each going to their namesake.
 */
using NetworkTypes = PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay
{
    public static class NcGraphicsAutoModeHelpers
    {
        public static NcGraphicsAutoMode ToNcGraphicsAutoMode(this NetworkTypes.DawAutoMode dawAutoMode)
        {
            switch (dawAutoMode)
            {
                case NetworkTypes.DawAutoMode.Off:
                    return NcGraphicsAutoMode.Off;

                case NetworkTypes.DawAutoMode.Read:
                    return NcGraphicsAutoMode.Read;

                case NetworkTypes.DawAutoMode.Write:
                    return NcGraphicsAutoMode.Write;

                case NetworkTypes.DawAutoMode.Trim:
                    return NcGraphicsAutoMode.Trim;

                // Any other value, including one outside the enum, is shown as Off.
                default:
                    return NcGraphicsAutoMode.Off;
            }
        }
    }
}
