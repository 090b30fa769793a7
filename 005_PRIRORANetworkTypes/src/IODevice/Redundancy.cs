/*
 * Value type describing a port's redundancy setup: scheme, enabled flag, rank, status, a read-only
 * flag and the state of the redundant resources, with value equality and a compact display string.
 * Being a struct, it is copied on every assignment, so whoever holds it must write back a modified
 * copy.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public struct Redundancy : ICloneable, IEquatable<Redundancy>
    {
        [DataMember]
        [ProtoMember(1)]
        public RedundancyScheme Scheme { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public bool IsEnabled { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public RedundancyRank Rank { get; set; }

        /// <summary>
        /// Private property serialized as member 4 next to RedundancyStatus. Reading it reduces the
        /// status to active or not; writing it replaces the status with whatever ToRedundancyStatus
        /// maps the flag to.
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        private bool IsActive
        {
            get { return RedundancyStatus.IsActive(); }
            set { RedundancyStatus = value.ToRedundancyStatus(); }
        }

        [DataMember]
        [ProtoMember(5)]
        public RedundancyStatus RedundancyStatus { get; set; }

        /// <summary>
        /// Indicates connection to a Halos and status cannot be modified.
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public bool IsReadOnly { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public RedundantResourcesStatus ResourcesStatus { get; set; }

        #region IClonable Members

        /// <inheritdoc />
        public object Clone()
        {
            // MemberwiseClone copies all fields of the boxed struct, so the result matches plain
            // assignment.
            return MemberwiseClone();
        }

        #endregion

        #region IEquatable<Redundancy> Members

        /// <summary>
        /// Compares every public setting; IsActive is left out because it is derived from
        /// RedundancyStatus.
        /// </summary>
        public bool Equals(Redundancy other)
        {
            return Scheme == other.Scheme && IsEnabled == other.IsEnabled &&
                    Rank == other.Rank && RedundancyStatus == other.RedundancyStatus &&
                    IsReadOnly == other.IsReadOnly && ResourcesStatus == other.ResourcesStatus;
        }

        #endregion

        public override int GetHashCode()
        {
            return Scheme.GetHashCode() 
                ^ IsEnabled.GetHashCode() 
                ^ Rank.GetHashCode() 
                ^ RedundancyStatus.GetHashCode() 
                ^ IsReadOnly.GetHashCode() 
                ^ RedundancyStatus.GetHashCode();
        }

        #region System.Object overrides

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is Redundancy && Equals((Redundancy)obj);
        }

        /// <summary>
        /// Both operators forward to Equals, so ==, != and Equals always agree.
        /// </summary>
        public static bool operator ==(Redundancy left, Redundancy right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Redundancy left, Redundancy right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            // A disabled redundancy prints only that state, hiding scheme, rank and status.
            if (!IsEnabled)
                return "Redundancy [disabled]";

            var sb = new StringBuilder("Redundancy [enabled]")
                .Append("[").Append(Scheme).Append("]")
                .Append("[").Append(Rank).Append("]")
                .Append("[" + RedundancyStatus + "]");

            // ResourcesStatus appears only when it is not Safe. An enabled redundancy prints
            // "Redundancy [enabled]" followed by its scheme, rank and status in brackets, and adds
            // a fourth bracket only for a non-Safe resources status.
            if (ResourcesStatus != RedundantResourcesStatus.Safe)
            {
                sb.Append("[").Append(ResourcesStatus).Append("]");
            }
            return sb.ToString();
        }

        #endregion
    }
}
