/*
 * Sealed input action triggered at a Timecode, stored as protobuf field 1 and registered with the
 * base under tag 100. The parameterless constructor leaves the timecode at its default for
 * deserialisation.
 */
using System.Runtime.Serialization;

using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public sealed class TimecodeInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly private Timecode m_timecode;
        public Timecode Timecode
        {
            get { return m_timecode; }
        }

        public TimecodeInputActionEventArgs() { }

        public TimecodeInputActionEventArgs(Timecode timecode, bool armed, bool oneShot, bool hasFired)
            : base(armed, oneShot, hasFired)
        {
            m_timecode = timecode;
        }

        /// <summary>
        /// oneShot defaults to false, so new TimecodeInputActionEventArgs(tc, true) is armed, not
        /// one-shot, and has HasFired false.
        /// </summary>
        public TimecodeInputActionEventArgs(Timecode timecode, bool armed, bool oneShot = false)
            : base(armed, oneShot)
        {
            m_timecode = timecode;
        }
    }
}
