namespace PRIRORA.NetworkTypes
{
    public enum DawAutoStatus
    {
        /// <summary>
        /// Blank is 0 and Off is 1; the rest count up by position to TrimTouch at 9.
        /// </summary>
        Blank = 0,
        Off,
        Read,
        Write,
        Latch,
        Touch,

        TrimRead,
        TrimWrite,
        TrimLatch,
        TrimTouch,
        // Used by 022: the status labels the DAW shows on a HUI scribble ("Wrt", "TWrt", "Tch",
        // "TTch", "Ltch", "TLch", "TRd", "Off"; none for an unsupported channel).
        NoAutomation = Blank,
        AutoWrite = Write,
        AutoWriteTouch = TrimWrite,
        AutoTouch = Touch,
        AutoTouchTouch = TrimTouch,
        AutoTouchLatch = Latch,
        AutoTouchTouchLatch = TrimLatch,
        Trim = TrimRead,
        AutoOff = Off,
        Unsupported = Blank,
    }
}
