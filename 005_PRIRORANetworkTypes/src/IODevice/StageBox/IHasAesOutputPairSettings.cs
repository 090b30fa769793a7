namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// Settings are per AES output pair, not per channel.
    /// </summary>
    public interface IHasAesOutputPairSettings
    {
        /// <summary>
        ///     The AES Output Pair settings for this stage box resource.
        /// </summary>
        AesOutputPairSettings[] AesOutputs { get; set; }
    }
}
