/*
 * Phases of session loading, building and plugin deletion; Idle is the default.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public enum Mode
    {
        Idle,
        SessionLoadInProgress,
        SessionLoadComplete,
        SessionBuild,
        DeletePlugins,
        SessionLoadError
    }
}
