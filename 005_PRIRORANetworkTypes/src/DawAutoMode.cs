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
        Trim,
        // Used by 020
        Touch,
        Latch,
        // Used by 007
        Off = None,
    }
}
