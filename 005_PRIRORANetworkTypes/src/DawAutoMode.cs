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

        // Names the later parts (007, 020, 022) use; touch and latch are new.

        /// <summary> Touch automation (020 HUI auto mode). </summary>
        Touch = 4,
        /// <summary> Latch automation (020 HUI auto mode). </summary>
        Latch = 5,

        Off = None,
    }
}
