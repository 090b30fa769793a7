using System;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Utilities for converting old-style types to GUI-specific sentinel types.
    /// PluginType remains in use because it tells the P2P server how to send the data -- from MicAmps
    /// metering to MicAmps GUI ("Mic Amps" page), FaderBox internal metering to MicAmps GUI ("Gain"),
    /// FaderBox internal metering to FaderBox/Source-view GUI ("Mic Amps").
    /// GuiMeterGroup tells the GUI which histories and peak holds to update, without regards to the "destination".
    /// If the AudioFader SlotController needs to gather metering data from a second USB device (an aggregate SG),
    /// it can easily generate a GUI message with MeterGroup = AudioFaders and OverloadHistGroup = MicAmps.
    /// </summary>
    public static class GuiMeterUtils
    {
        /// <summary>
        /// Convert a MeterDomain and MeterType to a GuiMeterGroup.
        /// Erlang's metering for USB Audio gets the MeterDomain from the meter type using the
        /// MeteringProfile. For GUI supervisor, however, the only information provided really is the
        /// walker data itself, so we need to duplicate the code to go from meter type to meter domain.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="meterType"></param>
        /// <returns></returns>
        public static GuiMeterGroup GuiMeterGroupFromMeterDomainAndMeterType(MeterDomain domain, short meterType)
        {
            if (domain == MeterDomain.UsbAudio)
            {
                // Only USB audio type 0 maps to a group; any other type asserts and falls back to
                // NoMeterGroup.
                switch (meterType)
                {
                    case 0:
                        return GuiMeterGroup.UsbAudio;
                    default:
                        PriroraAssert.Assert(false, "Unknown USB Audio meter type " + meterType);
                        return GuiMeterGroup.NoMeterGroup;
                }
            }

            // Every domain other than UsbAudio is rejected the same way, so callers must handle
            // NoMeterGroup.
            PriroraAssert.Assert(false, "Bad meter domain " + domain);
            return GuiMeterGroup.NoMeterGroup;
        }

        /// <summary>
        /// Convert a PluginType to a GuiMeterGroup.
        /// </summary>
        /// <param name="pluginType"></param>
        /// <returns></returns>
        public static GuiMeterGroup GuiMeterGroupFromPluginType(this PluginType pluginType)
        {
            switch (pluginType)
            {
                case PluginType.AudioFaders:
                    return GuiMeterGroup.AudioFaders;
                case PluginType.MicAmps:
                    return GuiMeterGroup.MicAmps;
                case PluginType.AudioPath:
                    return GuiMeterGroup.AudioPath;
                case PluginType.MixRack:
                    return GuiMeterGroup.MixRack;
                case PluginType.AudioInfo:
                    return GuiMeterGroup.AudioInfo;
                default:
                    // Unmapped plugin types assert and return NoMeterGroup instead of throwing.
                    PriroraAssert.Assert(false, "GuiMeterDomainFromPluginType: unknown PluginType " + pluginType);
                    return GuiMeterGroup.NoMeterGroup;
            }
        }
    }
}
