using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    /// <summary>
    /// A class to hold File Operation request args.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FileOperationRequestValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The File Operation request.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public FileOperationRequest Request { get; private set; }

        /// <summary>
        /// Needed by ProtoBuf.
        /// </summary>
        public FileOperationRequestValueEventArgs()
        {
            // placeholder
        }

        /// <summary>
        ///(Constructor). Sets the File Operation Request.
        /// </summary>
        /// <param name="request"></param>
        public FileOperationRequestValueEventArgs(FileOperationRequest request)
        {
            Request = request;
        }
    }
}
