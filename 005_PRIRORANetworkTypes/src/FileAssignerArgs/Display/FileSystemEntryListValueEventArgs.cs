using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display
{
    /// <summary>
    ///     Class to hold a list of file system entries. 
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FileSystemEntryListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        ///     List of file system entries.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<FileSystemEntry> Entries { get; private set; }

        public FileSystemEntryListValueEventArgs(List<FileSystemEntry> entries)
        {
            Entries = entries;
        }

        /// <summary>
        ///     Needed by ProtoBuf serialization
        /// </summary>
        public FileSystemEntryListValueEventArgs()
        {
            // Starts as an empty list, so a message that contains no entries reads as empty rather
            // than null.
            Entries = new List<FileSystemEntry>();
        }
    }
}
