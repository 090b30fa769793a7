/*
 * Output action whose payload is a GPO collection, added to the armed, one-shot and fired state
 * held by OutputActionEventArgs.
 */
#region Using Directives

using System.Runtime.Serialization;

using PRIRORA.NetworkTypes.GpioLib;

#endregion

namespace PRIRORA.NetworkTypes.OutputActionLib
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class GpioOutputActionEventArgs : OutputActionEventArgs
    {
        [DataMember, ProtoBuf.ProtoMember(1)] private readonly GpoCollection m_message;

        /// <summary>
        /// Unlike in the MIDI and event variants, this parameterless constructor is public. It
        /// leaves the message null.
        /// </summary>
        public GpioOutputActionEventArgs()
        {
        }

        public GpioOutputActionEventArgs(GpoCollection message, bool enabled, bool oneShot, bool hasFired)
            : base(enabled, oneShot, hasFired)
        {
            m_message = message;
        }

        public GpioOutputActionEventArgs(GpoCollection message, bool enabled, bool oneShot)
            : base(enabled, oneShot)
        {
            m_message = message;
        }

        /// <summary>
        /// Valid is not overridden here, so it stays true even when Message is null.
        /// </summary>
        public GpoCollection Message
        {
            get { return m_message; }
        }
    }
}
