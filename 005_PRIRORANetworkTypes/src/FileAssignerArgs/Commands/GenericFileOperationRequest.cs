using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    /// <summary>
    /// Request for Generic File Operation type
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GenericFileOperationRequest : FileOperationRequest
    {
        /// <summary>
        /// The Operation to perform ("move", "copy", "delete", etc)
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string OperationStr { get; set; }
        
        /// <summary>
        /// The first parameter for the operation (a path)
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string FirstParameter { get; set; }
        
        /// <summary>
        /// The second parameter for the operation (a path)
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string SecondParameter { get; set; }
    }
}
