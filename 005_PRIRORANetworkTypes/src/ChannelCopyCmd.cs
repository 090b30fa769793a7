/*
 * Serializable payloads for copying one channel path to a single destination path, and for the
 * parameters that choose which sections such a copy covers. The command type holds the source, the
 * destination and a parameters object. The parameters type holds a list of AutoSection values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Symmetrical, all other cases just an overload.
    /// </summary>
    [DataContract, ProtoContract]
    public class ChannelCopyCmdAssignerArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private RegularityRegularValueEventArgs m_sourcePathArg;
        [DataMember, ProtoMember(2)] private RegularityRegularValueEventArgs m_destPathArg;
        [DataMember, ProtoMember(3)] private ChannelCopyParamsValueEventArgs m_params;

        public RegularityRegularValueEventArgs SourcePathArgument
        {
            get { return m_sourcePathArg; }
        }

        public RegularityRegularValueEventArgs DestPathArgument
        {
            get { return m_destPathArg; }
        }

        public ChannelCopyParamsValueEventArgs Params
        {
            get { return m_params; }
        }

        public ChannelCopyCmdAssignerArgs(RegularityRegularValueEventArgs src, RegularityRegularValueEventArgs dest,
            ChannelCopyParamsValueEventArgs parameters)
        {
            m_sourcePathArg = src;
            m_destPathArg = dest;
            m_params = parameters;
        }

        /// <summary>
        /// Leaves source, destination and parameters all null, so readers of the properties must
        /// allow for null.
        /// </summary>
        public ChannelCopyCmdAssignerArgs()
        {
        }
    }

    /// <summary>
    /// Sections to copy on a copy command.
    /// </summary>
    [DataContract, ProtoContract]
    public class ChannelCopyParamsValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private List<AutoSection> m_autoSections;

        /// <summary>
        /// Any or all of the options from <see cref="AutoSection"/>
        /// </summary>
        public List<AutoSection> AutoSections { get { return m_autoSections; } }

        /// <summary>
        /// Stores the given list itself, which may be null. The parameterless constructor instead
        /// starts with an empty list, so only this path can leave AutoSections null.
        /// </summary>
        public ChannelCopyParamsValueEventArgs(List<AutoSection> autoSections)
        {
            m_autoSections = autoSections;
        }

        public ChannelCopyParamsValueEventArgs()
        {
            m_autoSections = new List<AutoSection>();
        }
    }
}
