/*
 * Event data that carries the PluginProxy an event is about.
 */
using System;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginProxyEventArgs : EventArgs
    {
        public PluginProxyEventArgs(PluginProxy proxy)
        {
            Proxy = proxy;
        }

        public PluginProxy Proxy { get; }
    }
}
