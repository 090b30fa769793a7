/*
 * Enumerates the HUI layer VPot assign modes, including two plugin-related modes.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    public enum HuiLayerVPotAssignMode
    {
        Normal,
        FadersOnVPots,
        HuiPlugin,
        MeterPlugin,
    }
}
