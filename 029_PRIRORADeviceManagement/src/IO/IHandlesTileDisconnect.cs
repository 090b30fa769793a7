/*
 * Single callback for code that must react to a tile disconnecting.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IHandlesTileDisconnect
    {
        void HandleTileDisconnect();
    }
}
