/*
 * Reports one timecode source together with the frame rates valid for it as a value event. The
 * source is fixed at construction, while ValidFrameRates can be set afterwards.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [DataContract]
    [ProtoContract]
    public class TimecodeSourceValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The field is readonly, so only constructors and serializers writing the field directly
        /// set it.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly TimecodeSource m_source;

        [DataMember]
        [ProtoMember(2)]
        private eFrameRate m_validFrameRates;

        public TimecodeSourceValueEventArgs(TimecodeSource source)
        {
            m_source = source;
        }

        public TimecodeSourceValueEventArgs() : base() { }

        public TimecodeSource Source
        {
            get { return m_source; }
        }

        public eFrameRate ValidFrameRates
        {
            get { return m_validFrameRates; }
            set { m_validFrameRates = value; }
        }

        public override string ToString()
        {
            // A null source shows as empty brackets.
            return "Source: [" + m_source + "] Valid frame rates: [" + m_validFrameRates + "]";
        }
    }
}
