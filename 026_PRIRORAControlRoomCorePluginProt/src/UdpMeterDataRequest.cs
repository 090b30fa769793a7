namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// A request to enable udp streaming of peak meter data
    /// </summary>
    [ProtoContract]
    public class UdpMeterDataRequest
    {
        /// <summary>
        /// Gets or sets the meter group that is being requested
        /// </summary>
        [ProtoMember(1)]
        public GuiMeterGroup MeterGroup { get; set; }

        /// <summary>
        /// Gets or sets the type of data to receive
        /// </summary>
        [ProtoMember(2)]
        public int MeterDataType { get; set; }
    }
}
