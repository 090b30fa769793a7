using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// List of access levels
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AccessControlLevelEventArgs : ValueEventArgs
    {
        /// <summary>
        /// List of access levels
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<AccessControlLevelValues> AccessControlLevels { get; private set; }

        /// <summary>
        /// Constructor to populate the list of access levels
        /// </summary>
        public AccessControlLevelEventArgs(List<AccessControlLevelValues> accessLevels)
        {
            // The list is held as given, not copied, so later changes by the caller show up here;
            // null is stored as is.
            AccessControlLevels = accessLevels;
        }

        /// <summary>
        /// Parameterless constructor to be used for serialization
        /// </summary>
        public AccessControlLevelEventArgs()
        {
            // Starts with an empty list so a deserialised message that carried no levels never
            // yields null.
            AccessControlLevels = new List<AccessControlLevelValues>();
        }
    }
}
