namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    /// <summary>
    /// The names of HUI layer functions that other parts map surface controls to.
    /// </summary>
    public static class HuiFunctionMappings
    {
        /// <summary>
        /// Fine mode turned on by touching an encoder while the V-Pots are in pan (or flip) mode.
        /// </summary>
        public const string PanModeAutoFine = nameof(PanModeAutoFine);

        /// <summary>
        /// Fine mode turned on by touching an encoder while the V-Pots are in a send mode.
        /// </summary>
        public const string SendModeAutoFine = nameof(SendModeAutoFine);
    }
}
