/*
 * Event payload that keeps a private list of FormatId values, which callers only ever see as
 * copies.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    ///<summary>
    /// Web socket event data holding specifically a list of FormatId objects.
    ///</summary>
    [DataContract]
    [ProtoContract]
    public class FormatIdListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private readonly List<FormatId> m_formatIds;

        public List<FormatId> FormatIds
        {
            // Each read returns a new list, so adding or removing items on the result leaves the
            // payload unchanged, though the FormatId objects themselves are shared.
            get { return new List<FormatId>(m_formatIds); }
        }

        public FormatIdListValueEventArgs(IEnumerable<FormatId> formatIds)
        {
            m_formatIds = new List<FormatId>(formatIds);
        }

        public FormatIdListValueEventArgs()
        {
            m_formatIds = new List<FormatId>();
        }

        public override string ToString()
        {
            return base.ToString() + " " + FormatIds;
        }
    }
}
