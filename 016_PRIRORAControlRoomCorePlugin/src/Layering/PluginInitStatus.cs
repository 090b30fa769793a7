/*
 * Stages of plugin initialisation, from new connection to post-initialisation.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public enum PluginInitStatus
    {
        NewlyConnected,
        Initialising,
        InitialisedWithDefaultValues,
        InitialisedWithSessionValues,
        PostInit,
    }
}
