/*
 * Represents one numbered general-purpose input and its last edge state as an immutable value that
 * both the DataContract serializer and protobuf-net can carry, under protobuf field numbers 1 and
 * 2. Equality, hashing and == use the number and the state together. Ordering and the comparison
 * operators go through CompareTo, which orders by number alone, so GpiCollection can sort and
 * compare lists of these.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class Gpi : IComparable
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly private int m_number;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        readonly private State m_status;

        /// <summary>
        /// Parameterless constructor kept private for the deserialisers; it leaves number 0 and
        /// state Unknown, the enum's zero value.
        /// </summary>
        private Gpi() { }

        public enum State
        {
            Unknown,
            RisingEdge,
            FallingEdge
        };
        
        public Gpi(int number, State status)
        {
            m_number = number;
            m_status = status;
        }

        public int Number
        {
            get { return this.m_number; }
        }

        public Gpi.State Status
        {
            get { return this.m_status; }
        }

        /// <summary>
        /// A null argument sorts before this instance, and a non-Gpi argument throws. The == check
        /// compares number and state; when it fails, the number difference decides. So Gpi(2,
        /// RisingEdge) against Gpi(5, Unknown) gives 2 - 5 = -3, and two instances with the same
        /// number but different states still return 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            Gpi other = obj as Gpi;
            if (other == null)
                throw new ArgumentException("Argument not of type Gpio", "obj");

            return this == other ? 
                0 : Number - other.Number;
        }

        public bool Equals(Gpi other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // An exact type match is required, so an instance of a derived type is never equal to
            // a plain Gpi, even with the same fields.
            if (other.GetType() != GetType())
            {
                return false;
            }
            return (m_number.Equals(other.m_number) && m_status.Equals(other.m_status));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Gpi);
        }

        /// <summary>
        /// Static form that tolerates nulls: two nulls or the same reference give 0, a null left
        /// side gives -1, and a null right side reaches CompareTo, which returns 1.
        /// </summary>
        public static int Compare(Gpi left, Gpi right)
        {
            return ReferenceEquals(left, right) ? 
                0 : ReferenceEquals(left, null) ? 
                    -1 : left.CompareTo(right);
        }

        /// <summary>
        /// Combines both fields that Equals uses, so equal instances get equal hashes; for number 3
        /// with RisingEdge (underlying value 1) the result is 1 ^ 3 = 2.
        /// </summary>
        public override int GetHashCode()
        {
            return m_status.GetHashCode() ^ m_number;
        }

        /// <summary>
        /// The reference checks keep this from recursing into the operator; a null left side is
        /// equal only to a null right side.
        /// </summary>
        public static bool operator ==(Gpi left, Gpi right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Gpi left, Gpi right)
        {
            return !(left == right);
        }

        public static bool operator <(Gpi left, Gpi right)
        {
            return Gpi.Compare(left, right) < 0;
        }

        public static bool operator >(Gpi left, Gpi right)
        {
            return Gpi.Compare(left, right) > 0;
        }

        public static bool operator <=(Gpi left, Gpi right)
        {
            return Gpi.Compare(left, right) <= 0;
        }

        public static bool operator >=(Gpi left, Gpi right)
        {
            return Gpi.Compare(left, right) >= 0;
        }

        /// <summary>
        /// Produces text such as [3:RisingEdge], which GpiCollection.ToString concatenates.
        /// </summary>
        public override string ToString()
        {
            return "[" + m_number + ":" + m_status + "]";
        }
    }
}
