/*
 * Classifies a received value's origin; Unset is the zero default.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public enum RxValueStatus
    {
        Unset,
        InitialPluginValue,
        UnsolicitedValue,
        PendingRequestCompleted,
        SubsequentValue,
    }
}
