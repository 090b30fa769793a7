/*
 * Abstract base for input actions, holding the armed, one-shot and has-fired flags as protobuf
 * fields 1 to 3. It registers the timecode, MIDI, GPIO and event subclasses under both KnownType
 * and protobuf tags 100 to 103. The flags have no setters, so an updated state means building a
 * new instance through a subclass constructor.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    [DataContract]
    [KnownType(typeof(TimecodeInputActionEventArgs))]
    [KnownType(typeof(MidiInputActionEventArgs))]
    [KnownType(typeof(GpioInputActionEventArgs))]
    [KnownType(typeof(EventInputActionEventArgs))]  
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(TimecodeInputActionEventArgs))]
    [ProtoBuf.ProtoInclude(101, typeof(MidiInputActionEventArgs))]
    [ProtoBuf.ProtoInclude(102, typeof(GpioInputActionEventArgs))]
    [ProtoBuf.ProtoInclude(103, typeof(EventInputActionEventArgs))]
    public abstract class InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private bool m_armed;

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        private bool m_oneShot;

        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        private bool m_hasFired;

        protected InputActionEventArgs() { }

        /// <summary>
        /// Chains to the two-flag constructor and then adds hasFired; the two-flag form on its own
        /// leaves hasFired false.
        /// </summary>
        protected InputActionEventArgs(bool armed, bool oneShot, bool hasFired) : this(armed, oneShot)
        {
            m_hasFired = hasFired;
        }

        protected InputActionEventArgs(bool armed, bool oneShot)
        {
            m_armed = armed;
            m_oneShot = oneShot;
        }

        public bool Armed
        {
            get { return m_armed; }
        }

        public bool OneShot
        {
            get { return m_oneShot; }
        }

        public bool HasFired
        {
            get { return m_hasFired; }
        }

        /// <summary>
        /// MidiInputActionEventArgs overrides this; the base treats every instance as valid.
        /// </summary>
        public virtual bool Valid
        {
            get { return true; }
        }
    }
}
