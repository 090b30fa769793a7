namespace PRIRORA.NetworkTypes
{
    public enum FormatComponentType
    {
        /// <summary>
        /// Values come from position: Xyz is 0 and Sub is 1.
        /// </summary>
        Xyz,
        Sub,
        UserMeter,
        LFE = Sub,

        // Names the later parts (041) use.

        /// <summary> Component named by its value, as the plugin meter legs M, L, R (041). </summary>
        FormatAsValue = 3,
    }
}
