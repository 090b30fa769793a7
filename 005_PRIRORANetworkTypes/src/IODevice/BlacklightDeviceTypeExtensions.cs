/*
 * Translates a device type into a port mode, into a display label chosen by product family, and
 * into a few yes/no classifications. The mode mapping and IsBridgeDeviceType agree on which two
 * types are bridges.
 */
using Options;

namespace PRIRORA.NetworkTypes.IODevice
{
    public static class BlacklightDeviceTypeExtensions
    {
        public static BlacklightPortMode GetBlacklightPortMode(this BlacklightDeviceType blacklightDeviceType)
        {
            // Both concentrator types share one mode; every other type, the HC values included,
            // maps to None.
            switch (blacklightDeviceType)
            {
            case BlacklightDeviceType.BlacklightConcentrator:
            case BlacklightDeviceType.XLightConcentrator:
                return BlacklightPortMode.Concentrator;
            case BlacklightDeviceType.BlacklightBridge:
                return BlacklightPortMode.BlacklightBridge;
            case BlacklightDeviceType.XLightBridge:
                return BlacklightPortMode.XLightBridge;
            default:
                return BlacklightPortMode.None;
            }
        }


        public static string GetDeviceTypeDisplayString(this BlacklightDeviceType type)
        {
            // The family checks run in order, so the live labels win if both families report true;
            // if neither does, a placeholder label is returned.
            if (Options.Options.IsLiveFamily)
            {
                return GetLiveDisplayString(type);
            }

            if (Options.Options.IsBroadcastFamily)
            {
                return GetBroadcastDisplayString(type);
            }
            else
            {
                return "??BL Device??";
            }
        }

        private static string GetLiveDisplayString(BlacklightDeviceType type)
        {
            // Both concentrator types share one label, as they share one port mode.
            switch (type)
            {
            case BlacklightDeviceType.BlacklightConcentrator:
            case BlacklightDeviceType.XLightConcentrator:
                return "BLII Concentrator";
            case BlacklightDeviceType.BlacklightBridge:
                return "Net I/O BLII Bridge";
            case BlacklightDeviceType.XLightBridge:
                return "X-Light Bridge";
            default:
                return "Device Unknown";
            }
        }

        private static string GetBroadcastDisplayString(BlacklightDeviceType type)
        {
            // None gets its own label here rather than falling into Unknown. The live device types
            // are Unknown in this table, and the HC types are unknown in the live one.
            switch (type)
            {
            case BlacklightDeviceType.HCInternal:
            case BlacklightDeviceType.HCExternal:
                return "Dante HC";
            case BlacklightDeviceType.HcSrcInternal:
            case BlacklightDeviceType.HcSrcExternal:
                return "HC SRC";
            case BlacklightDeviceType.None:
                return "HC LINK";
            default:
                return "Unknown";
            }
        }

        public static bool DeviceIsDanteHcCard(this BlacklightDeviceType type)
        {
            // True for all four HC values: internal and external, with and without SRC.
            return type == BlacklightDeviceType.HCInternal ||
                   type == BlacklightDeviceType.HCExternal ||
                   type == BlacklightDeviceType.HcSrcInternal ||
                   type == BlacklightDeviceType.HcSrcExternal;
        }

        public static bool DeviceIsInternalDanteHcCard(this BlacklightDeviceType type)
        {
            // The internal subset of the four values accepted by the method above.
            return type == BlacklightDeviceType.HCInternal || type == BlacklightDeviceType.HcSrcInternal;
        }

        public static bool IsBridgeDeviceType(this BlacklightDeviceType blacklightDeviceType)
        {
            // The same two types that GetBlacklightPortMode maps to the two bridge modes.
            return blacklightDeviceType == BlacklightDeviceType.BlacklightBridge ||
                   blacklightDeviceType == BlacklightDeviceType.XLightBridge;
        }
    }
}
