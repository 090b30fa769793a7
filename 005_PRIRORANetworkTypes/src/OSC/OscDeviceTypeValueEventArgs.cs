/*
 * Event argument carrying one OscDeviceType, passed unchanged to the generic enum base.
 */
namespace PRIRORA.NetworkTypes.OSC
{
    public class OscDeviceTypeValueEventArgs : EnumValueEventArgs<OscDeviceType>
    {
        public OscDeviceTypeValueEventArgs(OscDeviceType deviceType) : base(deviceType)
        {
        }
    }
}
