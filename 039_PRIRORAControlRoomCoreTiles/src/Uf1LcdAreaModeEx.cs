using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Tiles
{
    public static class Uf1LcdAreaModeEx
    {
        /// <summary>
        /// Calculates layer LCD Area Mode.
        /// </summary>
        /// <param name="layerOption">Shared Layer Option defined in Shared Assignment File.</param>
        /// <param name="layerSetup">True if the tile in question is also used for Layer setup</param>
        /// <param name="meterPlugin">True is if the tile in question is also used for metering plugin</param>
        /// <param name="testMode">True if in test mode.</param>
        public static Uf1LargeScreenAreaMode GetUf1LcdAreaMode(LayerOption layerOption, bool layerSetup, bool meterPlugin, bool testMode)
        {
            // Order sets priority: test, then layer setup, then metering plugin, then the layer
            // option itself.
            if (testMode)
            {
                return Uf1LargeScreenAreaMode.Test;
            }
            else if (layerSetup)
            {
                return Uf1LargeScreenAreaMode.LayerSetup;
            }
            else if (meterPlugin)
            {
                return Uf1LargeScreenAreaMode.MeterPlugin;
            }
            else if (layerOption == LayerOption.PluginMixer)
            {
                return Uf1LargeScreenAreaMode.PluginMixer;
            }
            else if (layerOption == LayerOption.MidiCc)
            {
                return Uf1LargeScreenAreaMode.MidiCc;
            }
            else if (layerOption.IsDawBased())
            {
                return Uf1LargeScreenAreaMode.Daw;
            }

            // Options matching no case leave the screen area unassigned.
            return Uf1LargeScreenAreaMode.None;
        }
    }
}
