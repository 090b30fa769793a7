/*
 * Serializable description of one OSC parameter: label, OSC address, value range, identifier,
 * parameter and data types, and LED colour. Every property is set once, by the constructor or by a
 * serializer.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.OSC
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class OscDeviceParameterData
    {
        /// <summary>
        /// When omitted, Min and Max are 0 and Id is DefaultId, which is -1.
        /// </summary>
        public OscDeviceParameterData(string label, string address, ParameterType parameterType, OscDataType dataType, LedColourType colour,
            float min = 0f, float max = 0f, int id = DefaultId)
        {
            Label = label;
            Address = address;
            Min = min;
            Max = max;
            ParameterType = parameterType;
            DataType = dataType;
            Colour = colour;
            Id = id;
        }

        public OscDeviceParameterData()
        {
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public string Label { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(2)]
        public string Address { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(3)]
        public float Min { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(4)]
        public float Max { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(5)]
        public int Id { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(6)]
        public ParameterType ParameterType { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(7)]
        public OscDataType DataType { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(8)]
        public LedColourType Colour { get; private set; }

        /// <summary>
        /// Shared sentinel with an empty label and address, Min and Max both at float.MinValue, and
        /// Id -1. The private setters keep callers from altering this single shared instance.
        /// </summary>
        public static OscDeviceParameterData Default { get; } = new OscDeviceParameterData(string.Empty, string.Empty, ParameterType.None,
            OscDataType.FloatData, LedColourType.Red, float.MinValue, float.MinValue, DefaultId);
        /// <summary>
        /// As a const it is fixed at compile time. That lets it serve as a default parameter value,
        /// and it is already set when Default above is built.
        /// </summary>
        private const int DefaultId = -1;
    }
}
