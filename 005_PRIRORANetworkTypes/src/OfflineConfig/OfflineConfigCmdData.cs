/*
 * Serializable pairing of a client data type with a file path, the item carried by the import and
 * export lists.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.MiscAssignerArgs;

namespace PRIRORA.NetworkTypes.OfflineConfig
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class OfflineConfigCmdData
    {
        public OfflineConfigCmdData()
        {
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public ClientDataType DataType { get; set; }

        [DataMember, ProtoBuf.ProtoMember(2)]
        public string FilePath { get; set; }

        public override string ToString()
        {
            // When FilePath is null, the result is the data type name followed by a single space.
            return $"{DataType} {FilePath}";
        }
    }
}
