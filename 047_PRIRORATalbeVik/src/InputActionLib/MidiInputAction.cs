/*
 * An input action for a MIDI message. It matches either exactly or, when respondToAllChannels is
 * set, the same message on any channel. It can also record the uid of the port it came from.
 */
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class MidiInputAction : InputAction
    {
        private readonly bool m_respondToAllChannels;

        public MidiInputAction(int uid, MidiMessage midiMessage, FireHandler fireHandler, bool enabled, bool oneShot, bool respondToAllChannels) : base(uid, midiMessage, fireHandler, enabled, oneShot)
        {
            m_respondToAllChannels = respondToAllChannels;
        }

        public int? OriginatingPortUid { get; set; }

        public override InputActionEventArgs Settings => new MidiInputActionEventArgs(Data as MidiMessage, Armed, OneShot, HasFired, m_respondToAllChannels);

        /// <summary>
        /// When the all-channels flag is set but either side is not a MidiMessage, the check falls
        /// through to the exact comparison below.
        /// </summary>
        public override bool ShouldFire(IInputActionData inputData)
        {
            // if responding to all channels is true 
            // do a special comparison that ignores the channel bits
            if (m_respondToAllChannels && (inputData is MidiMessage) && (Data is MidiMessage))
            {
                // do comparison without channels
                var midiMessage = (MidiMessage)inputData;
                return midiMessage.SameMessageAnyChannel((MidiMessage)Data);
            }

            // Exact match through CompareTo. Input that is null or not MIDI is rejected before
            // CompareTo is called.
            return (inputData as MidiMessage) != null && inputData.CompareTo(Data) == 0;

        }
    }
}
