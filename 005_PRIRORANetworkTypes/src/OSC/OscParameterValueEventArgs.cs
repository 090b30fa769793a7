/*
 * Serializable event value carrying an array of OSC parameter descriptions. Both constructors
 * guarantee a non-null array, so handlers can iterate without a null check.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.OSC
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class OscParameterValueEventArgs : ValueEventArgs
    {
        public OscParameterValueEventArgs(OscDeviceParameterData[] parameterData)
        {
            ParameterData = parameterData ?? Array.Empty<OscDeviceParameterData>();
        }

        public OscParameterValueEventArgs()
        {
            ParameterData = Array.Empty<OscDeviceParameterData>();
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public OscDeviceParameterData[] ParameterData { get; private set; }
    }
}
