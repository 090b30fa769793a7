namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// One DacSettings entry per converter; the setter may replace the whole array.
    /// </summary>
    public interface IHasDacSettings
    {
        /// <summary>
        ///     The DAC Settings for this stage box resource.
        /// </summary>
        DacSettings[] Dacs { get; set; }
    }
}
