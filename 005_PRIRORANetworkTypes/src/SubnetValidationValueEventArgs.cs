using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This is the status returned when the subnet mask is set by the IP config manager.
    /// It is checked to see if the subnet mask settings changed to.
    /// </summary>
    /// <remarks>
    /// Takes a changed subnet, parses the current subnet IP addresses into that subnet
    /// and checks them to see if there is an overlap for subnets.
    /// </remarks>
    [DataContract]
    [ProtoContract]
    public class SubnetValidationValueEventArgs : ValueEventArgs
    {
        #region Constructor/Destructors
        /// <summary>
        /// Initialises a new instance of the <see cref="SubnetValidationValueEventArgs"/> class.
        /// </summary>
        public SubnetValidationValueEventArgs()
        {
            // Starts as a non-clash with an empty, non-null message.
            SubnetIsClashing = false;
            SubnetClashErrorStr = string.Empty;
        }
        #endregion

        #region Properties

        /// <summary>
        /// flag determines if subnet is clashing throughout the connections.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public bool SubnetIsClashing { get; set; }

        /// <summary>
        /// Error string will be set if the subnet is clashing. 
        /// This string is provided to user as a warning for incorrect FaceLAB adapter settings.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string SubnetClashErrorStr { get; set; }

        #endregion

        #region IEquatable<SubnetValidationValueEventArgs> Members

        /// <summary>
        /// std equality comparator
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(SubnetValidationValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            // Equality compares both fields. The static Equals boxes the bools and accepts a null
            // message.
            return Equals(SubnetIsClashing, other.SubnetIsClashing) && Equals(SubnetClashErrorStr, other.SubnetClashErrorStr);
        }

        /// <summary>
        /// std override
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            return Equals(obj as SubnetValidationValueEventArgs);
        }

        /// <summary>
        /// std override
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // false hashes to 0, so every non-clashing instance hashes to 0. This stays consistent
            // with Equals, but all such instances share one bucket. A null message hashes as empty.
            return SubnetIsClashing.GetHashCode() * (SubnetClashErrorStr ?? "").GetHashCode();
        }

        /// <summary>
        /// For debugging only
        /// </summary>
        /// <returns>A string</returns>
        public override string ToString()
        {
            return string.Format("{0} {1}", SubnetIsClashing, SubnetClashErrorStr);
        }
        #endregion
    }
}
