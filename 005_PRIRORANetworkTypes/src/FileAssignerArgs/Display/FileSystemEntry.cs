using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display
{
    /// <summary>
    ///     A Class that represents the attributes of a single filesystem entry (ie, a file or folder) with a path and
    ///     attribute signature
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FileSystemEntry
    {
        /// <summary>
        ///     The Constructor
        /// </summary>
        public FileSystemEntry(string path, FileAttributes attrs)
        {
            Path = path;
            Attrs = attrs;
        }

        /// <summary>
        ///     Needed by ProtoBuf serialization
        /// </summary>
        public FileSystemEntry()
        {
            // do nothing.
        }

        /// <summary>
        ///     The full path of the entry
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string Path { get; set; }

        /// <summary>
        ///     The File attributes of the entry (normal, directory, hidden, etc)
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public FileAttributes Attrs { get; set; }

        /// <summary>
        ///     True if the entry is a directory, otherwise a file
        /// </summary>
        public bool IsDirectory => (Attrs & FileAttributes.Directory) != 0;
    }
}
