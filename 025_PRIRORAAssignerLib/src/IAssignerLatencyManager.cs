namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Controls when the assigner drops into sustained low latency.
    /// </summary>
    public enum AssignerLatencyMode
    {
        Normal,
        SustainedLowWhenThingsChange,  // Normal latency unless there is a change to assignment/custom which causes sustained low latency
        AlwaysSustainedLow
    };

    public interface IAssignerLatencyManager
    {
        /// <summary>
        /// The requester string identifies who asked for low latency.
        /// </summary>
        void LowLatency(string requester);

        void Show(string preamble);

        void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);
        AssignerLatencyMode GetAssignerLatencyMode();
    }
}
