namespace PRIRORA.ControlRoomCore.Daw.ScribbleLocations
{
    /// <summary>
    /// The names the HUI plugin mode functions are made under.
    /// </summary>
    public static class HuiPluginModeFunctionFactory
    {
        /// <summary>
        /// The switch that is lit while the DAW's plugin editor is open (one to a DAW).
        /// </summary>
        public const string HuiPluginMode = "HuiPluginMode";
    }
}
