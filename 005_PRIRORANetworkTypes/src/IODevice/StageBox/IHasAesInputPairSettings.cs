namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// Settings are per AES input pair, not per channel.
    /// </summary>
    public interface IHasAesInputPairSettings
    {
        /// <summary>
        ///     The AES Input Pair settings for this stage box resource.
        /// </summary>
        AesInputPairSettings[] AesInputs { get; set; }
    }
}
