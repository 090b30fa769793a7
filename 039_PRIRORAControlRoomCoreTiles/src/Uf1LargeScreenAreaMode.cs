/*
 * Enumerates modes a large screen area can take, None being the default.
 */
namespace PRIRORA.ControlRoomCore.Tiles
{
    public enum Uf1LargeScreenAreaMode
    {
        None,
        Daw,
        PluginMixer,
        MidiCc,
        LayerSetup,
        MeterPlugin,
        Test
    }
}
