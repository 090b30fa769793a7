namespace PRIRORA.NetworkTypes
{
    public enum DawAutoMode
    {
        /// <summary>
        /// None is 0, meaning no automation mode.
        /// </summary>
        None,
        Read,
        Write,
        Trim
    }
}
