/*
 * Wraps one TimeFromTimecode value as a serializable value event. Only the one-argument
 * constructor, or serializers writing the readonly field, set it; the Timecode property reads it.
 */
#region Using Directives

using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;

#endregion

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [DataContract]
    [ProtoContract]
    public class TimecodeValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        readonly private TimeFromTimecode m_timecode;

        public TimecodeValueEventArgs(TimeFromTimecode timecode)
        {
            m_timecode = timecode;
        }

        public TimecodeValueEventArgs() : base() { }

        public TimeFromTimecode Timecode
        {
            get { return m_timecode; }
        }

    }
}
