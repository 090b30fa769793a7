/*
 * Defines the commands that can be sent about an input action, as an abstract base with four
 * concrete kinds registered for both DataContract, through KnownType, and protobuf-net, under
 * subtype tags 100 to 103. A receiver tells them apart by runtime type: Set carries a complete
 * InputActionEventArgs, Delete carries nothing, and SetEnabled and SetOneShot each carry a single
 * flag. None of them carries an identifier for the action concerned. Each type has a public
 * parameterless constructor for deserialisation, which leaves the payload null or false.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    [DataContract]
    [KnownType(typeof(InputActionCmdDataSet))]
    [KnownType(typeof(InputActionCmdDataDelete))]
    [KnownType(typeof(InputActionCmdDataSetEnabled))]
    [KnownType(typeof(InputActionCmdDataSetOneShot))]
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(InputActionCmdDataSet))]
    [ProtoBuf.ProtoInclude(101, typeof(InputActionCmdDataDelete))]
    [ProtoBuf.ProtoInclude(102, typeof(InputActionCmdDataSetEnabled))]
    [ProtoBuf.ProtoInclude(103, typeof(InputActionCmdDataSetOneShot))]
    public abstract class InputActionCmdData
    {
        protected InputActionCmdData() { }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class InputActionCmdDataSet : InputActionCmdData
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private readonly InputActionEventArgs m_inputAction;

        /// <summary>
        /// Holds the given action by reference, null included, and exposes it read-only.
        /// </summary>
        public InputActionCmdDataSet(InputActionEventArgs inputAction)
        {
            m_inputAction = inputAction;
        }

        public InputActionCmdDataSet() { }

        public InputActionEventArgs InputAction
        {
            get { return m_inputAction; }
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class InputActionCmdDataDelete : InputActionCmdData
    {
        public InputActionCmdDataDelete() { }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class InputActionCmdDataSetEnabled : InputActionCmdData
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private readonly bool m_enabled;

        public InputActionCmdDataSetEnabled(bool enabled)
        {
            m_enabled = enabled;
        }

        public InputActionCmdDataSetEnabled() { }

        public bool Enabled
        {
            get { return m_enabled; }
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class InputActionCmdDataSetOneShot : InputActionCmdData
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private readonly bool m_oneShot;

        public InputActionCmdDataSetOneShot(bool oneShot)
        {
            m_oneShot = oneShot;
        }

        public InputActionCmdDataSetOneShot() { }

        public bool OneShot
        {
            get { return m_oneShot; }
        }
    }
}
