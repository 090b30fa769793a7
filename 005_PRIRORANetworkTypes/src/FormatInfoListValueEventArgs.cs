/*
 * Event payload that keeps a private list of FormatInfo values, copied in on construction and
 * copied out on every read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    ///<summary>
    /// Web socket event data holding specifically a list of FormatInfo objects.
    ///</summary>
    [DataContract]
    [ProtoContract]
    public class FormatInfoListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private readonly List<FormatInfo> m_formatInfos;

        public List<FormatInfo> FormatInfos
        {
            get { return new List<FormatInfo>(m_formatInfos); }
        }

        public FormatInfoListValueEventArgs(IEnumerable<FormatInfo> formatInfos)
        {
            // Because the source is copied, later changes to the caller's collection do not reach
            // the payload; a null source throws ArgumentNullException from the List constructor.
            m_formatInfos = new List<FormatInfo>(formatInfos);
        }

        public FormatInfoListValueEventArgs()
        {
            m_formatInfos = new List<FormatInfo>();
        }

        public override string ToString()
        {
            return base.ToString() + " " + FormatInfos;
        }
    }
}
