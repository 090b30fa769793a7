/*
 * Output action whose payload is an event description, added to the armed, one-shot and fired
 * state held by OutputActionEventArgs.
 */
#region Using Directives

using System.Runtime.Serialization;

using PRIRORA.NetworkTypes.EventLib;

#endregion

namespace PRIRORA.NetworkTypes.OutputActionLib
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class EventOutputActionEventArgs : OutputActionEventArgs
    {
        [DataMember, ProtoBuf.ProtoMember(1)] private readonly EventInfo m_message;

        public EventInfo Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Reachable only from inside the class, for example by serializers through reflection. It
        /// leaves the message null.
        /// </summary>
        private EventOutputActionEventArgs()
        {
        }

        public EventOutputActionEventArgs(EventInfo message, bool enabled, bool oneShot, bool hasFired)
            : base(enabled, oneShot, hasFired)
        {
            m_message = message;
        }

        /// <summary>
        /// Without hasFired, the base constructor leaves HasFired false.
        /// </summary>
        public EventOutputActionEventArgs(EventInfo message, bool enabled, bool oneShot)
            : base(enabled, oneShot)
        {
            m_message = message;
        }
    }
}
