namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The PluginMeterDataMessage is a class that is used for communications between the
    /// meter plugin and the control room core.
    /// Note: This class template should be copied to the project which should receive it (if it does not already exist).
    /// </summary>
    [ProtoContract]
    public class PluginMeterDataMessage
    {
        /// <summary>
        /// Gets or sets the type of the plugin.
        /// </summary>
        /// <value>The type of the plugin.</value>
        [DataMember]
        [ProtoMember(1)]
        public PluginType PluginType { get; set; }

        /// <summary>
        /// Gets or sets the type of meter data.
        /// </summary>
        /// <value>The type of meter data. See MeterDataType</value>
        [DataMember]
        [ProtoMember(2)]
        public int DataType { get; set; }

        /// <summary>
        /// Gets or sets the meter data.
        /// </summary>
        /// <value>The meter data.</value>
        [DataMember]
        [ProtoMember(3)]
        public float[] CurrentMeterValues { get; set; }

        /// <summary>
        /// Note: Optional value. Only used with peak meter data types. 
        /// The peak meter value, if one exists in the message
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public float[] PeakValues { get; set; }

        /// <summary>
        /// Note: Optional value. Only used with peak meter data types.
        /// The overload value.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public bool[] OverloadValues { get; set; }

        /// <summary>
        /// Note: Optional value. Only used with peak meter data types.
        /// If true, currently infinite peak hold is enabled
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public bool[] OverloadInfHoldValues { get; set; }

        /// <summary>
        /// Gets or sets the total count of values received in the data message
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public int MaxValueCount { get; set; }

        /// <summary>
        /// Gets or sets the number of values contained in this chunk of data (num of current meter values)
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public int ChunkSize { get; set; }

        /// <summary>
        /// Gets or sets the index where this chunk's data starts in the logical whole
        /// </summary>
        [DataMember]
        [ProtoMember(9)]
        public int ChunkOffset { get; set; }

        /// <summary>
        /// Gets or sets the time (server EPOCH in ms) when this message was sent
        /// </summary>
        [DataMember]
        [ProtoMember(10)]
        public long time { get; set; }
    }

    /// <summary>
    /// The PluginMeterDataMessage is a class that is used for communications between the
    /// meter plugin and the control room core.
    /// Note: This class template should be copied to the project which should receive it (if it does not already exist).
    /// </summary>
    [ProtoContract]
    public class PluginMeterDataReference
    {
        /// <summary>
        /// Gets or sets the type of the plugin.
        /// </summary>
        /// <value>The type of the plugin.</value>
        [DataMember]
        [ProtoMember(1)]
        public PluginType PluginType { get; set; }

        /// <summary>
        /// Gets or sets the type of meter data.
        /// </summary>
        /// <value>The type of meter data. See MeterDataType</value>
        [DataMember]
        [ProtoMember(2)]
        public int MeterDataType { get; set; }
    }
}
