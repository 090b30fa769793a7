/*
 * Hooks for recording device traffic: connection open and close events plus each transmitted or
 * received byte block.
 */
namespace PRIRORA.ValdaRio
{
    public interface ILogsCommunications
    {
        void InitialiseCommsLogger();
        void DeviceConnectionOpened();
        void DeviceConnectionClosed();
        void LogTransmittedBytes(byte[] bytes, uint numBytesWritten);
        void LogReceivedBytes(byte[] bytes, uint numBytesReceived);
    }
}
