/*
 * Contract for a meter data source that pushes its values through a supplied IUdpBatchSender.
 */
namespace PRIRORA.ControlRoomCore.Metering
{
    public interface IUdpMeterDataSource
    {
        void SendMeterDataViaUdp(IUdpBatchSender udpSender);
    }
}
