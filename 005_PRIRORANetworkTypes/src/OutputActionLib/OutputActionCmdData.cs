/*
 * Commands that change a single output action: replace it with a new action, delete it, or change
 * only its enabled or one-shot flag. Each command is a subtype of the abstract
 * OutputActionCmdData. A receiver can take the base type and branch on the concrete type it gets.
 */
#region Using Directives

using System.Runtime.Serialization;

using ProtoBuf;

#endregion

namespace PRIRORA.NetworkTypes.OutputActionLib
{
    /// <summary>
    /// KnownType lets DataContractSerializer accept each subtype wherever the base type is
    /// declared. The ProtoInclude numbers 100 to 103 are the protobuf-net tags that mark which
    /// subtype was written, so they must stay fixed for existing data.
    /// </summary>
    [DataContract, ProtoContract()]
    [KnownType(typeof(OutputActionCmdDataSet))]
    [KnownType(typeof(OutputActionCmdDataDelete))]
    [KnownType(typeof(OutputActionCmdDataSetEnabled))]
    [KnownType(typeof(OutputActionCmdDataSetOneShot))]
    [ProtoInclude(100, typeof(OutputActionCmdDataSet))]
    [ProtoInclude(101, typeof(OutputActionCmdDataDelete))]
    [ProtoInclude(102, typeof(OutputActionCmdDataSetEnabled))]
    [ProtoInclude(103, typeof(OutputActionCmdDataSetOneShot))]
    public abstract class OutputActionCmdData
    {
        protected OutputActionCmdData()
        {
        }
    }

    [DataContract, ProtoContract()]
    public class OutputActionCmdDataSet : OutputActionCmdData
    {
        [DataMember, ProtoMember(1)] private readonly OutputActionEventArgs m_outputAction;

        public OutputActionCmdDataSet(OutputActionEventArgs outputAction)
        {
            m_outputAction = outputAction;
        }

        public OutputActionCmdDataSet()
        {
        }

        public OutputActionEventArgs OutputAction
        {
            get { return m_outputAction; }
        }
    }

    /// <summary>
    /// Carries no data; the type alone is the delete command.
    /// </summary>
    [DataContract, ProtoContract()]
    public class OutputActionCmdDataDelete : OutputActionCmdData
    {
        public OutputActionCmdDataDelete()
        {
        }
    }

    [DataContract, ProtoContract()]
    public class OutputActionCmdDataSetEnabled : OutputActionCmdData
    {
        /// <summary>
        /// The parameterless constructors leave this flag and the one-shot flag false.
        /// </summary>
        [DataMember, ProtoMember(1)] private readonly bool m_enabled;

        public OutputActionCmdDataSetEnabled(bool enabled)
        {
            m_enabled = enabled;
        }

        public OutputActionCmdDataSetEnabled()
        {
        }

        public bool Enabled
        {
            get { return m_enabled; }
        }
    }

    [DataContract, ProtoContract()]
    public class OutputActionCmdDataSetOneShot : OutputActionCmdData
    {
        [DataMember, ProtoMember(1)] private readonly bool m_oneShot;

        public OutputActionCmdDataSetOneShot(bool oneShot)
        {
            m_oneShot = oneShot;
        }

        public OutputActionCmdDataSetOneShot()
        {
        }

        public bool OneShot
        {
            get { return m_oneShot; }
        }
    }
}
