/*
 * Serializable event value holding an array of device settings. The array is handed out as a
 * shallow copy and printed one device per line.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(DeviceSettings))]
    public class DevicesSettingsValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        readonly DeviceSettings[] m_devicesSettings;

        public DevicesSettingsValueEventArgs(params DeviceSettings[] allSettings)
        {
            m_devicesSettings = allSettings;
        }

        public DevicesSettingsValueEventArgs()
        {
            m_devicesSettings = Array.Empty<DeviceSettings>();
        }

        /// <summary>
        /// Clone copies only the array; the DeviceSettings objects are shared and mutable, so edits
        /// made through the result reach this instance.
        /// </summary>
        public DeviceSettings[] DevicesSettings => (DeviceSettings[])m_devicesSettings.Clone();

        public override string ToString()
        {
            // An empty array prints a fixed message instead of an empty string.
            if (m_devicesSettings.Length == 0)
            {
                return "No device settings";
            }

            var sb = new StringBuilder();
            foreach (var setting in m_devicesSettings)
            {
                sb.AppendLine(setting.ToString());
            }

            return sb.ToString();
        }
    }
}
