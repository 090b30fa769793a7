using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// Observable collection of access control level descriptors
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AccessLevelDescriptorsEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Observable collection of access control level descriptors
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        [SuppressMessage("Microsoft.Usage", "CA2227: Collection properties should be read only", Justification = "The setter is required for serialization.")]
        public ObservableCollection<AccessLevelDescriptor> AccessLevels { get; set; }

        /// <summary>
        /// Constructor to populate the observable collection of access control level descriptors
        /// </summary>
        public AccessLevelDescriptorsEventArgs(ObservableCollection<AccessLevelDescriptor> accessLevels)
        {
            // The collection is held as given, not copied, and may be null.
            AccessLevels = accessLevels;
        }

        /// <summary>
        /// Parameterless constructor to be used for serialization
        /// </summary>
        public AccessLevelDescriptorsEventArgs()
        {
            // Starts empty so deserialisation adds to an existing collection.
            AccessLevels = new ObservableCollection<AccessLevelDescriptor>();
        }
    }
}
