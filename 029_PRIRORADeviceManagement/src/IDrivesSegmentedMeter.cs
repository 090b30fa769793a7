namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Insert this into a control that implements IDrivesLedsModule and means that for hasegd-meters module rather than sending a metervalue
    /// we send pins directly.
    /// </summary>
    public interface IDrivesSegmentedMeter
    {
        /// <summary>
        /// Returns the number of monoleds that the meter is expecting
        /// </summary>
        int NumSegments { get; }
    }
}
