using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// An event args class containing an AccessControlLevelValue and the corresponding FPP panel index.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ActiveAccessControlLevelEventArgs : ValueEventArgs
    {
        /// <summary>
        /// FPP panel index
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int FppIndex { get; set; }

        /// <summary>
        /// Active access control level
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public AccessControlLevelValues ActiveAccessControlLevel { get; private set; }

        /// <summary>
        /// Constructor to populate the panel index and active access control level
        /// </summary>
        public ActiveAccessControlLevelEventArgs(int fppIndex, AccessControlLevelValues activeLevel)
        {
            // The index is stored as given, with no range check.
            FppIndex = fppIndex;
            // Null is stored as given; the parameterless constructor also leaves this null.
            ActiveAccessControlLevel = activeLevel;
        }

        /// <summary>
        /// Parameterless constructor to be used for serialization
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:UnusedParameter", Justification = "This is here to add support for serialization.")]
        public ActiveAccessControlLevelEventArgs()
        {
        }
    }
}
