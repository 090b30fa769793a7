/*
 * Identifies a timecode source by port id, port name and source kind. These are held in readonly
 * fields that only the three-argument constructor sets and that serializers fill directly.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [DataContract]
    [ProtoContract]
    public class TimecodeSource : ICloneable
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly int m_portId;

        [DataMember]
        [ProtoMember(2)]
        private readonly string m_portName;

        [DataMember]
        [ProtoMember(3)]
        private readonly TimecodeSourceNames m_source;

        public TimecodeSource(int portId, string portName, TimecodeSourceNames source)
        {
            m_portId = portId;
            m_portName = portName;
            m_source = source;
        }

        public TimecodeSource()
        {
            // Required for serialization
        }

        public int PortId
        {
            get { return m_portId; }
        }

        public string PortName
        {
            get { return m_portName; }
        }

        public TimecodeSourceNames Source
        {
            get { return m_source; }
        }

        public override string ToString()
        {
            // The text is portName.Source; a null port name leaves the text starting with the dot.
            return PortName + "." + Source.ToString();
        }

        public object Clone()
        {
            // A shallow copy suffices because every field is a readonly int, string or enum.
            return this.MemberwiseClone();
        }
    }
}
