namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// A processing block that can be solo'd in some way should implement this interface.
    /// </summary>
    internal interface ISoloBlock
    {
        /// <summary>
        /// Process block should update its state to reflect the current solo state of the mixer
        /// </summary>
        void UpdateSoloState();
    }
}
