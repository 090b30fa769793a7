/*
 * Immutable value for one numbered general-purpose input or output and its set state, serialisable
 * by DataContract and protobuf-net under field numbers 1 and 2. Unlike Gpi, identity here is the
 * number alone: CompareTo, Equals, the operators and GetHashCode all ignore the state. As a
 * result, GpioCollection treats two entries with the same number as the same point, whatever their
 * states.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class Gpio : IComparable
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly private int m_number;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        readonly private State m_status;

        public enum State
        {
            NotSet,
            Set,
            Unknown
        };

        public Gpio(int number, State status)
        {
            m_number = number;
            m_status = status;
        }

        /// <summary>
        /// Public parameterless constructor used for deserialisation; it yields number 0 and state
        /// NotSet, the enum's zero value.
        /// </summary>
        public Gpio()
        {
        }

        public int Number
        {
            get { return m_number; }
        }

        public Gpio.State Status
        {
            get { return m_status; }
        }

        /// <summary>
        /// Returns the number difference; for example, Gpio(7, Set) against Gpio(4, Unknown) gives
        /// 3. A null argument gives 1, and a non-Gpio argument throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            Gpio other = obj as Gpio;
            if (other == null)
                throw new ArgumentException("Argument not of type Gpio", "obj");

            return ReferenceEquals(this, other) ?
                0 : Number - other.Number;
        }

        /// <summary>
        /// Hashes only the number, matching Equals, which ignores the state.
        /// </summary>
        public override int GetHashCode()
        {
            return m_number.GetHashCode();
        }

        /// <summary>
        /// Null-tolerant comparison: the same reference or two nulls give 0, a null left side gives
        /// -1, and a null right side gives 1 through CompareTo.
        /// </summary>
        public static int Compare(Gpio left, Gpio right)
        {
            return ReferenceEquals(left, right) ?
                0 : ReferenceEquals(left, null) ?
                    -1 : left.CompareTo(right);
        }

        /// <summary>
        /// Equal whenever the numbers match, so Gpio(2, Set).Equals(Gpio(2, NotSet)) is true.
        /// </summary>
        public override bool Equals(object obj)
        {
            Gpio other = obj as Gpio;
            return other == null ? false : CompareTo(other) == 0;
        }

        public bool Equals(Gpio other)
        {
            return (Gpio.Compare(this, other) == 0);
        }

        public static bool operator ==(Gpio left, Gpio right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Gpio left, Gpio right)
        {
            return !(left == right);
        }

        public static bool operator <(Gpio left, Gpio right)
        {
            return Gpio.Compare(left, right) < 0;
        }

        public static bool operator >(Gpio left, Gpio right)
        {
            return Gpio.Compare(left, right) > 0;
        }

        public static bool operator <=(Gpio left, Gpio right)
        {
            return Gpio.Compare(left, right) <= 0;
        }

        public static bool operator >=(Gpio left, Gpio right)
        {
            return Gpio.Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            return "[" + m_number + ":" + m_status + "]";
        }
    }
}
