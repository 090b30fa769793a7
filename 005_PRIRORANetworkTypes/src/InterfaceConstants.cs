namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Values shared by the assigner's function and control ids.
    /// </summary>
    public static class InterfaceConstants
    {
        /// <summary>
        /// The index of an id that needs none, as FunctionId and ControlId take by default.
        /// </summary>
        public const int DefaultIndex = 0;
    }
}
