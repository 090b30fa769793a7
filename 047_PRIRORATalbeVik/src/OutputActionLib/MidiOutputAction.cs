/*
 * Output action for a MIDI message that also carries a send-to-all-channels flag. The flag is
 * fixed at construction and added to each Settings snapshot.
 */
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.TalbeVik.OutputActionLib
{
    public class MidiOutputAction : OutputAction
    {
        private readonly bool m_sendToAllChannels;

        public MidiOutputAction(int uid, IOutputActionData data, bool enabled, bool oneShot, bool sendToAllChannels) :
            base(uid, data, enabled, oneShot)
        {
            m_sendToAllChannels = sendToAllChannels;
        }

        /// <summary>
        /// The constructor accepts any IOutputActionData, so through the as cast a payload that is
        /// not a MidiMessage reaches the args as null.
        /// </summary>
        public override OutputActionEventArgs Settings => 
            new MidiOutputActionEventArgs(Data as MidiMessage, Armed, OneShot, HasFired, m_sendToAllChannels);
        
        public bool SendToAllChannels => m_sendToAllChannels;
    }
}
