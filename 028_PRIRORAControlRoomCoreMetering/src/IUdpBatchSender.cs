namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Interface that lets you send datagrams via udp
    /// </summary>
    public interface IUdpBatchSender
    { 
        /// <summary>
        /// Method that sends the data through udp
        /// </summary>
        /// <param name="data">The datagram to send</param>
        void SendDataBatch(byte[] data);
        
    }
}
