/*
 * Serializable event value carrying the IP settings for a list of OSC devices.
 */
#region Using Directives

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.OSC
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class OscDevicesIpSettingsValueEventArgs : ValueEventArgs
    {
        public OscDevicesIpSettingsValueEventArgs(List<OscDeviceIpSettings> deviceSettings)
        {
            // Keeps the caller's list instance, so later changes to that list show here. A null
            // argument stays null, unlike the empty list the parameterless constructor makes.
            DeviceSettings = deviceSettings;
        }

        public OscDevicesIpSettingsValueEventArgs()
        {
            DeviceSettings = new List<OscDeviceIpSettings>(0);
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public List<OscDeviceIpSettings> DeviceSettings { get; private set; }
    }
}
