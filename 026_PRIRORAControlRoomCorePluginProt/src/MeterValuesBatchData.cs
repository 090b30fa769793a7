namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Simple class to hold incoming meter data values
    /// in a unified data structure for all mixer versions
    /// </summary>
    [ProtoContract]
    public class MeterValuesBatchData
    {
        /// <summary>
        /// Gets or sets the meter group
        /// </summary>
        [ProtoMember(1)]
        public GuiMeterGroup MeterGroup { get; set; }

        /// <summary>
        /// Gets or sets the type of meter data, as enumerated
        /// in MeterDataType.cs
        /// </summary>
        [ProtoMember(2)]
        public int MeterDataType { get; set; }

        /// <summary>
        /// Gets or sets the meter values
        /// </summary>
        [ProtoMember(3)]
        public float[] CurrentMeterValues { get; set; }

        /// <summary>
        /// Note: Optional value. Only used with peak meter data types. 
        /// The peak meter value, if one exists in the message
        /// </summary>
        [ProtoMember(4)]
        public float[] PeakValues { get; set; }

        /// <summary>
        /// Note: Optional value. Only used with peak meter data types.
        /// The overload value.
        /// </summary>
        [ProtoMember(5)]
        public bool[] OverloadValues { get; set; }

        /// <summary>
        /// Note: Optional value. Only used with peak meter data types.
        /// If true, currently infinite peak hold is enabled
        /// </summary>
        [ProtoMember(6)]
        public bool[] OverloadInfHoldValues { get; set; }

        /// <summary>
        /// Gets or sets the total count of values received in the data message
        /// </summary>
        [ProtoMember(7)]
        public int MaxValueCount { get; set; }

        /// <summary>
        /// Gets or sets the number of values contained in this chunk of data (num of current meter values)
        /// </summary>
        [ProtoMember(8)]
        public int ChunkSize { get; set; }

        /// <summary>
        /// Gets or sets the index where this chunk's data starts in the logical whole
        /// </summary>
        [ProtoMember(9)]
        public int ChunkOffset { get; set; }

        /// <summary>
        /// Gets or sets the slot(channel) numbers of this data chunk
        /// </summary>
        [ProtoMember(10)]
        public int[] SlotNumbers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this meterdata chunk has peak data
        /// </summary>
        [ProtoMember(11)]
        public bool HasPeaks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this meter data chunk has overload data
        /// </summary>
        [ProtoMember(12)]
        public bool HasOverloads { get; set; }
    }
}
