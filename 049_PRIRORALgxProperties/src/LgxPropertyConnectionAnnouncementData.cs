using System.IO;
using ProtoBuf;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// What the core announces in its discovery broadcasts: its version, and the machine, address
    /// and port a client connects to.
    /// </summary>
    [ProtoContract]
    public class LgxPropertyConnectionAnnouncementData
    {
        [ProtoMember(1)]
        public ushort AppVersionMajor { get; set; }

        [ProtoMember(2)]
        public ushort AppVersionMinor { get; set; }

        [ProtoMember(3)]
        public string IpAddress { get; set; }

        [ProtoMember(4)]
        public string MachineName { get; set; }

        [ProtoMember(5)]
        public ushort Port { get; set; }

        public byte[] SerializeThis()
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, this);
                return ms.ToArray();
            }
        }
    }
}
