/*
 * Packs a plugin type and a plugin meter type into the 16-bit meter-type field of a MeterEntry,
 * and unpacks them again. The plugin type goes in the high byte and the meter type in the low
 * byte; slot id and leg travel in MeterNum and MeterLeg. PluginDataManager uses the decode path to
 * route meter-slot reads to the right store.
 */
using System;
using System.Diagnostics;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    public static class PluginMeterUtils
    {
        public static readonly MeterDomain PluginMeterDomain = MeterDomain.MeterDomainPlugin;

        public static short GetMeterEntryTypeFromPluginMeterType(PluginType pluginType, int pluginMeterType)
        {
            CheckMeterType(pluginMeterType);
            // Example: a plugin type whose value is 2 with meter type 5 gives (2 << 8) + 5 = 517
            // (0x0205). meterType must fit in 0..255, or it carries into the plugin-type byte.
            return (short)(((byte)pluginType << 8) + pluginMeterType);
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds without DEBUG defined, so
        /// the range check exists only in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckMeterType(int meterType)
        {
            if (meterType < byte.MinValue || meterType > byte.MaxValue)
            {
                PriroraAssert.Assert(false, "GetMeterEntryTypeFromPluginMeterType given invalid meterType " + meterType);
            }
        }

        /// <summary>
        /// Decoding 517 gives 517 &gt;&gt; 8 = 2 and 517 &amp; 255 = 5. If the high byte is not a
        /// defined PluginType, the method returns false and EPT_Unknown, but it still extracts the
        /// meter type.
        /// </summary>
        public static bool GetPluginTypeAndPluginMeterTypeFromMeterEntryType(short meterEntryType, out PluginType pluginType, out int pluginMeterType)
        {
            bool result;
            int pluginTypeInt = (meterEntryType >> 8);
            if (Enum.IsDefined(typeof(PluginType), pluginTypeInt))
            {
                pluginType = (PluginType)pluginTypeInt;
                result = true;
            }
            else
            {
                pluginType = PluginType.EPT_Unknown;
                result = false;
            }

            pluginMeterType = (meterEntryType & (byte.MaxValue));

            return result;
        }

        // Create a meter entry to uniquely identify any meter inside the plugin
        public static MeterEntry GetMeterEntryFromPluginSlotInfo(PluginType pluginType, int pluginMeterType, int slotId, int leg)
        {
            return new MeterEntry(PluginMeterDomain, GetMeterEntryTypeFromPluginMeterType(pluginType, pluginMeterType), slotId, leg);
        }

        /// <summary>
        /// On failure, slotId and leg are set to 0 alongside the false result.
        /// </summary>
        public static bool GetPluginSlotInfoFromMeterEntry(MeterEntry meterEntry, out PluginType pluginType, out int pluginMeterType, out int slotId, out int leg)
        {
            bool result = false;

            if (GetPluginTypeAndPluginMeterTypeFromMeterEntryType(meterEntry.MeterType, out pluginType, out pluginMeterType))
            {
                slotId = meterEntry.MeterNum;
                leg = meterEntry.MeterLeg;
                result = true;
            }
            else
            {
                slotId = 0;
                leg = 0;
            }

            return result;
        }

        public static string MakeSendTimerName(PluginType pluginType)
        {
            // Formats enum names, for example "MeterDomainPlugin.EPT_Meter".
            return string.Format("{0}.{1}", PluginMeterDomain, pluginType);
        }
    }
}
