/*
 * Sealed input action whose trigger is a GpiCollection of numbered inputs with edge states,
 * registered with the base under protobuf tag 102. The enabled argument becomes the base's armed
 * flag, and the overload without hasFired leaves it false. The parameterless constructor leaves
 * the message null.
 */
using System.Runtime.Serialization;

using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public sealed class GpioInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly private GpiCollection m_message;
        public GpiCollection Message
        {
            get { return m_message; }
        }

        public GpioInputActionEventArgs() { }

        public GpioInputActionEventArgs(GpiCollection message, bool enabled, bool oneShot, bool hasFired)
            : base(enabled, oneShot, hasFired)
        {
            m_message = message;
        }

        public GpioInputActionEventArgs(GpiCollection message, bool enabled, bool oneShot)
            : base(enabled, oneShot)
        {
            m_message = message;
        }
    }
}
