/*
 * Lists the timecode sources that may be chosen, as a serializable prepare event. The list starts
 * empty and can be replaced through the ValidSources setter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [DataContract]
    [ProtoContract]
    public class TimecodeSourcePrepareEventArgs : PrepareEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<TimecodeSource> m_validSources;

        public TimecodeSourcePrepareEventArgs()
        {
            ValidSources = new List<TimecodeSource>();
        }

        public List<TimecodeSource> ValidSources
        {
            get
            {
                return m_validSources;
            }
            set
            {
                m_validSources = value;
            }
        }
    }
}
