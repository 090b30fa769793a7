/*
 * Lets a type raise an event when its connected device changes.
 */
using System;

namespace PRIRORA.NetworkTypes.IODevice
{
    public interface IAnnouncesConnectedDeviceChanged
    {
        event EventHandler<ConnectedDeviceEventArgs> ConnectedDeviceChanged;
    }
}
