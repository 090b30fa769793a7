/*
 * Abstract base for output actions, holding the armed, one-shot and has-fired flags shared by the
 * MIDI, GPIO and event variants. Subclasses pass their enabled argument in as armed. The flags are
 * set only at construction or by a serializer.
 */
#region Using Directives

using System.Runtime.Serialization;

using ProtoBuf;

#endregion

namespace PRIRORA.NetworkTypes.OutputActionLib
{
    /// <summary>
    /// protobuf-net writes each subtype's own fields in a nested message under tag 100, 101 or 102.
    /// Because of that, subtype tags starting at 1 do not collide with the base's tags 1 to 3.
    /// </summary>
    [DataContract, ProtoContract()]
    [KnownType(typeof(MidiOutputActionEventArgs))]
    [KnownType(typeof(GpioOutputActionEventArgs))]
    [KnownType(typeof(EventOutputActionEventArgs))]
    [ProtoInclude(100, typeof(MidiOutputActionEventArgs))]
    [ProtoInclude(101, typeof(GpioOutputActionEventArgs))]
    [ProtoInclude(102, typeof(EventOutputActionEventArgs))]
    public abstract class OutputActionEventArgs
    {
        [DataMember, ProtoMember(1)] private bool m_armed;

        [DataMember, ProtoMember(2)] private bool m_oneShot;
        [DataMember, ProtoMember(3)] private bool m_hasFired;

        protected OutputActionEventArgs()
        {
        }

        /// <summary>
        /// Chains to the two-flag constructor first, then stores hasFired. The shorter form leaves
        /// it false.
        /// </summary>
        protected OutputActionEventArgs(bool armed, bool oneShot, bool hasFired)
            : this(armed, oneShot)
        {
            m_hasFired = hasFired;
        }

        protected OutputActionEventArgs(bool armed, bool oneShot)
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
        /// Returns true in the base; MidiOutputActionEventArgs overrides it to check its message.
        /// </summary>
        public virtual bool Valid
        {
            get { return true; }
        }
    }
}
