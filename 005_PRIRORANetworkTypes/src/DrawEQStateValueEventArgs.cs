/*
 * Event payload wrapping a DrawEQState, serialisable by data contract and protobuf-net. Clone
 * deep-copies the wrapped state through DrawEQState.Clone. Equality and hashing delegate to the
 * state's content, so two payloads with equal node maps compare equal.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DrawEQStateValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly DrawEQState State;

        /// <summary> NOTE: required for deserialisation </summary>
        private DrawEQStateValueEventArgs() { }

        public DrawEQStateValueEventArgs(DrawEQState state)
        {
            State = state;
        }

        public override object Clone()
        {
            // State must be non-null here, since it is cloned and cast directly.
            return new DrawEQStateValueEventArgs((DrawEQState)State.Clone());
        }

        public bool Equals(DrawEQStateValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            else if (other == this)
            {
                return true;
            }
            else if (other.GetType() != GetType())
            {
                return false;
            }
            else
            {
                // Delegates to DrawEQState.Equals, which compares bands, gains and pending flags
                // in band order.
                return State.Equals(other.State);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DrawEQStateValueEventArgs);
        }

        public override int GetHashCode()
        {
            if (State == null)
            {
                return 0;
            }
            else
            {
                return State.GetHashCode();
            }
        }
    }
}
