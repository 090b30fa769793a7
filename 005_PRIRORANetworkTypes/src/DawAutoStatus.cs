namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists DAW automation statuses, with Blank at 0 and the rest numbered by position after it.
    /// </summary>
    public enum DawAutoStatus
    {
        Blank = 0,
        Off,
        Read,
        Write,
        Latch,
        Touch,

        /// <summary>
        /// Each Trim status sits four above its plain one: Read 2 becomes TrimRead 6, and Touch 5
        /// becomes TrimTouch 9. Inserting a member above this line breaks that spacing.
        /// </summary>
        TrimRead,
        TrimWrite,
        TrimLatch,
        TrimTouch,

        // Names the later parts (022) use for the written statuses.

        AutoWrite = Write,
        AutoWriteTouch = TrimWrite,
        AutoTouch = Touch,
        AutoTouchTouch = TrimTouch,
        AutoTouchLatch = Latch,
        AutoTouchTouchLatch = TrimLatch,
        Trim = TrimRead,
        AutoOff = Off,
        Unsupported = Blank,
        NoAutomation = Blank,
    }
}
