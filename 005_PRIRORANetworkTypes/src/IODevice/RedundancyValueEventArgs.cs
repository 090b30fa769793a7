/*
 * Serializable event value carrying one Redundancy value, copied in at construction and returned
 * as a copy on every read.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class RedundancyValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        readonly Redundancy m_redundancy;

        public RedundancyValueEventArgs(Redundancy redundancy)
        {
            m_redundancy = redundancy;
        }

        public Redundancy Redundancy => m_redundancy;

        public RedundancyValueEventArgs()
        { }

        #region System.Object overrides

        /// <inheritdoc />
        public override string ToString()
        {
            // Appends the redundancy summary to the base text, so a disabled redundancy shows as
            // the base string followed by "Redundancy [disabled]".
            return base.ToString() + " " + Redundancy;
        }

        #endregion
    }
}
