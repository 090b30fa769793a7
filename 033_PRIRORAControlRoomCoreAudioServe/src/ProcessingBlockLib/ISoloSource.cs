namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Interface for anything that can be solo'd
    /// </summary>
    internal interface ISoloSource
    {
        /// <summary>
        /// Clear the solo state of this source
        /// </summary>
        void ClearSolo();

        /// <summary>
        /// The human readable name of the solo source
        /// </summary>
        string SourceName { get; }
    }
}
