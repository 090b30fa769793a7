namespace PRIRORA.DeviceManagement.IO
{
    /// <summary>
    /// All flexi-tiles should implement this interface to decalre that they can handle control input from the tile
    /// </summary>
    public interface IReportsTileInput
    {
        /// <summary>
        /// An internal function, the control is expected to set the handler, call this.
        /// </summary>
        /// <param name="handler"></param>
        void SetTileInputHandler(IHandlesTileInput handler);
    }
}
