using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    /// <summary>
    /// A class to hold parameters for a File Operation Request
    /// </summary>
    [DataContract]
    [KnownType(typeof(GenericFileOperationRequest))]
    [KnownType(typeof(SettingsFileOperationRequest))]
    [ProtoContract]
    [ProtoInclude(100, typeof(GenericFileOperationRequest))]
    [ProtoInclude(101, typeof(SettingsFileOperationRequest))]
    public abstract class FileOperationRequest
    {
        protected FileOperationRequest()
        {
            // do nothing
        }
    }
}
