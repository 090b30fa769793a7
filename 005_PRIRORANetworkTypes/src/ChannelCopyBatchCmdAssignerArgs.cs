/*
 * Serializable payload for a channel copy from one source path to many destination paths, each
 * path given as a regularity and regular pair, together with the copy parameters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// For symmetry only
    /// </summary>
    [DataContract, ProtoContract]
    public class ChannelCopyBatchCmdAssignerArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private RegularityRegularValueEventArgs m_sourcePathArg;
        /// <summary>
        /// The destination list is stored as given, not copied, so changes the caller later makes
        /// to it show in this payload.
        /// </summary>
        [DataMember, ProtoMember(2)] private List<RegularityRegularValueEventArgs> m_destPathsArg;
        [DataMember, ProtoMember(3)] private ChannelCopyParamsValueEventArgs m_params;

        public RegularityRegularValueEventArgs SourcePathArgument
        {
            get { return m_sourcePathArg; }
        }

        public List<RegularityRegularValueEventArgs> DestPathsArgument
        {
            get { return m_destPathsArg; }
        }

        public ChannelCopyParamsValueEventArgs Params
        {
            get { return m_params; }
        }

        public ChannelCopyBatchCmdAssignerArgs(RegularityRegularValueEventArgs src,
            List<RegularityRegularValueEventArgs> dests, ChannelCopyParamsValueEventArgs parameters)
        {
            m_sourcePathArg = src;
            m_destPathsArg = dests;
            m_params = parameters;
        }

        /// <summary>
        /// Leaves all three fields null, so code reading the properties must allow for null.
        /// </summary>
        public ChannelCopyBatchCmdAssignerArgs()
        {
        }
    }
}
