namespace PRIRORA.DawControl
{
    /// <summary>
    /// The MIDI code a DAW control message is sent as, and whether the DAW answers it with a tally
    /// (lights the LED back): true or false where known, null where the tables say nothing.
    /// </summary>
    public class DawMessageCodeInfo
    {
        public DawMessageCodeInfo(int messageCode, bool? tallyExpected = null)
        {
            MessageCode = messageCode;
            TallyExpected = tallyExpected;
        }

        public int MessageCode { get; }

        public bool? TallyExpected { get; }
    }
}
