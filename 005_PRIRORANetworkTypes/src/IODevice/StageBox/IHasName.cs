namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// Name is settable by the host.
    /// </summary>
    public interface IHasName
    {
        /// <summary>
        ///     The name given to the Stage Box resource by the Host.
        /// </summary>
        string Name { get; set; }
    }
}
