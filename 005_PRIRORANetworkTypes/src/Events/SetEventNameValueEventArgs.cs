using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class SetEventNameValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// The name may be null, which happens when the parameterless constructor is used or the
        /// field is absent from the data.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private string m_newName;

        public SetEventNameValueEventArgs(int uniqueId, string newName) : base(uniqueId)
        {
            m_newName = newName;
        } // end public constructor

        public SetEventNameValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

        public string NewName => m_newName;
    } // end class SetEventNameValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
