/*
 * Plugin ordering is set manually by GUI or automatically by DAW.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public enum OrderingScheme
    {
        ManualByGui,
        AutomaticByDaw,
    }
}
