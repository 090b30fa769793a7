namespace PRIRORA.DeviceManagement.IO
{
    /// <summary>
    /// This is how the tile input will call the assigner control
    /// </summary>
    public interface IHandlesTileInput
    {
        /// <summary>
        /// The meaning of i is set by the tile that forwards the input.
        /// </summary>
        void HandleEvent(int i);
    }
}
