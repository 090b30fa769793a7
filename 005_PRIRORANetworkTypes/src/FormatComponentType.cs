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
    }
}
