/*
 * Maps a plugin type to the meter group its GUI meters belong to, with five listed types each
 * mapped to their own group and any other type asserting and yielding the unknown group.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    public static class GuiMeterGroupExtensions
    {
        public static GuiMeterGroup GuiMeterGroupFromPluginType(this PluginType pluginType)
        {
            switch (pluginType)
            {
                case PluginType.EPT_NativeChannelStrip:
                    return GuiMeterGroup.GMG_NativeChannelStripPlugin;
                case PluginType.EPT_4k_B:
                    return GuiMeterGroup.GMG_Prirora4kBChannelStripPlugin;
                case PluginType.EPT_NativeBusComp:
                    return GuiMeterGroup.GMG_NativeBusCompPlugin;
                case PluginType.EPT_Meter:
                    return GuiMeterGroup.GMG_PriroraMeterPlugin;
                case PluginType.EPT_4k_E:
                    return GuiMeterGroup.GMG_Prirora4kEChannelStripPlugin;
                default:
                    // Any type not listed above, including an enum value with no declared name,
                    // reaches this assertion; if execution continues past it, the unknown group is
                    // returned.
                    UtilsLib.PriroraAssert.Assert(false, "GuiMeterDomainFromPluginType: unknown PluginType " + pluginType.ToString());
                    return GuiMeterGroup.GMG_Unknown;
            }
        }
    }
}
