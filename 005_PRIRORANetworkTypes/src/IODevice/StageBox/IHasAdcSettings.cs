namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// One AdcSettings entry per converter; the setter may replace the whole array.
    /// </summary>
    public interface IHasAdcSettings
    {
        /// <summary>
        ///     The ADC Settings for this stage box resource.
        /// </summary>
        AdcSettings[] Adcs { get; set; }
    }
}
