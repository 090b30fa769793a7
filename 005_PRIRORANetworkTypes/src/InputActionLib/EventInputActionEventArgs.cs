/*
 * Input action triggered by an EventInfo, carried as protobuf field 1 alongside the base flags.
 * Its constructors pass the enabled argument to the base as the armed flag, and the three-argument
 * form leaves HasFired false. The parameterless constructor exists for deserialisation.
 */
using PRIRORA.NetworkTypes.EventLib;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class EventInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private readonly EventInfo m_message;

        public EventInfo Message
        {
            get { return m_message; }
        }

        public EventInputActionEventArgs() { }

        public EventInputActionEventArgs(EventInfo message, bool enabled, bool oneShot, bool hasFired) : base(enabled, oneShot, hasFired)
        {
            m_message = message;
        }

        public EventInputActionEventArgs(EventInfo message, bool enabled, bool oneShot) : base(enabled, oneShot)
        {
            m_message = message;
        }
    }
}
