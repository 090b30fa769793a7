namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Implemented by <see cref="ProcessingBlock"/>s that, as part of their processing, can automatically reduce
    /// their output to mono if they determine that all of their incoming channels are mono.  Automatically converting
    /// to mono when it makes sense to do so allows monitor paths to dynamically become more efficient when possible.
    /// </summary>
    internal interface IHasMonoFunction
    {
        /// <summary>
        /// Called so the block can check its incoming channels and switch its output to mono when
        /// all of them are mono.
        /// </summary>
        void UpdateMonoState();
    }
}
