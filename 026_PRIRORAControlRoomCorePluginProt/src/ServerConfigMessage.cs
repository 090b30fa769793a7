/*
 * Protobuf message holding a UDP port, a scope name and an integer. SerialiseThis encodes it into
 * a byte array through an in-memory stream.
 */
using System.IO;
using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    [ProtoContract]
    public class ServerConfigMessage
    {
        [ProtoMember(1)] public int UDPDataPortToCore { get; set; }
        [ProtoMember(2)] public string LgxVmRootScopeName { get; set; }
        [ProtoMember(3)] public int Regular { get; set; }

        public byte[] SerialiseThis()
        {
            byte[] res = null;

            using (MemoryStream ms = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(ms, this);
                // ToArray copies the written bytes, so the result stays usable after the stream is
                // disposed.
                res = ms.ToArray();
            }

            return res;
        }
    }
}
