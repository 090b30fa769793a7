/*
 * Immutable snapshot of a firmware update's progress, holding a message, a percentage, and flags
 * for whether the update is still running or has failed; the constructor is the only way to set
 * them.
 */
namespace PRIRORA.DeviceManagement
{
    internal struct FirmwareUpdateStatus
    {
        internal bool InProgress { get; }

        internal bool HasFailed { get; }

        internal string Message { get; }

        internal int PercentageProgress { get; }

        public FirmwareUpdateStatus(string message, int percentageProgress, bool inProgress, bool hasFailed)
        {
            InProgress = inProgress;
            HasFailed = hasFailed;
            Message = message;
            PercentageProgress = percentageProgress;
        }
    }
}
