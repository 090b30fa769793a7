/*
 * Serializable wrapper holding the array of OSC device records. Both constructors guarantee a
 * non-null array, using an empty one when none is given.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.OSC
{
    #region Public Types

    [DataContract, ProtoBuf.ProtoContract()]
    public class OscDevicesData
    {
        public OscDevicesData()
        {
            OscDevices = Array.Empty<OscDeviceData>();
        }

        public OscDevicesData(OscDeviceData[] oscDevices)
        {
            OscDevices = oscDevices ?? Array.Empty<OscDeviceData>();
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public OscDeviceData[] OscDevices { get; private set; }
    }

    #endregion
}
