/*
 * A serializable record of whether something is read-only and how many inputs and outputs it has.
 * The constructor fixes the values, and they are exposed only through getters.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class Capabilities
    {
        [DataMember][ProtoMember(1)] private readonly bool m_isReadOnly;
        [DataMember][ProtoMember(2)] private int m_numInputs;
        [DataMember][ProtoMember(3)] private int m_numOutputs;

        public Capabilities(bool isReadOnly, int numInputs, int numOutputs)
        {
            m_isReadOnly = isReadOnly;
            m_numInputs = numInputs;
            m_numOutputs = numOutputs;
        }

        /// <summary>
        /// Leaves false and zero counts until the serializer fills the fields.
        /// </summary>
        public Capabilities()
        {
            // Required for protobuf-net
        }

        public bool IsReadOnly => m_isReadOnly;
        public int NumInputs => m_numInputs;
        public int NumOutputs => m_numOutputs;

        public override string ToString()
        {
            // Example: read-only with 8 inputs and 2 outputs prints "Capabilities[r/o:
            // True][inputs: 8][outputs: 2]".
            return String.Format("Capabilities[r/o: {0}][inputs: {1}][outputs: {2}]", IsReadOnly, NumInputs,
                NumOutputs);
        }
    }
}
