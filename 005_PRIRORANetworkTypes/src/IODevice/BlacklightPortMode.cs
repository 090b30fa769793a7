/*
 * Carries a port mode together with the number of the port it belongs to. The extensions sort
 * modes into bridge or concentrator, and into the physical port kind that GetPhysicalPortMode
 * returns.
 */
using System;

namespace PRIRORA.NetworkTypes.IODevice
{
    public class BlacklightPortModeEventArgs : EnumValueEventArgs<BlacklightPortMode>
    {
        /// <summary>
        /// Only the enum value of the given args is kept, and the port number is stored alongside
        /// it.
        /// </summary>
        public BlacklightPortModeEventArgs(EnumValueEventArgs<BlacklightPortMode> mode, int portNumber)
            : base(mode.EnumValue)
        {
            PortNumber = portNumber;
        }

        public int PortNumber { get; }
    }

    public static class BlacklightPortModeExtensiosns
    {
        /// <summary>
        /// True for both bridge modes, matching IsBridgeDeviceType on device types.
        /// </summary>
        public static bool IsBridgeMode(this BlacklightPortMode mode)
        {
            return mode == BlacklightPortMode.BlacklightBridge || mode == BlacklightPortMode.XLightBridge;
        }

        public static bool IsConcentratorMode(this BlacklightPortMode mode)
        {
            return mode == BlacklightPortMode.Concentrator;
        }

        public static bool IsPhysicalBlacklightMode(this BlacklightPortMode mode)
        {
            // Concentrator and BlacklightBridge count as one physical kind; XLightBridge alone is
            // the other.
            return mode == BlacklightPortMode.Concentrator || mode == BlacklightPortMode.BlacklightBridge;
        }

        public static bool IsPhysicalXLightMode(this BlacklightPortMode mode)
        {
            return mode == BlacklightPortMode.XLightBridge;
        }

        public static PhysicalPortMode GetPhysicalPortMode(this BlacklightPortMode blacklightPortMode)
        {
            UtilsLib.PriroraAssert.Assert(blacklightPortMode != BlacklightPortMode.None);
            if (IsPhysicalBlacklightMode(blacklightPortMode))
            {
                return PhysicalPortMode.Blacklight;
            }

            if (IsPhysicalXLightMode(blacklightPortMode))
            {
                return PhysicalPortMode.XLight;
            }

            // Reached by any value that neither check matches, None among them.
            throw new ArgumentException(string.Format("We don't currently handle enum value BlacklightPortMode.{0}",
                blacklightPortMode));
        }
    }
}
