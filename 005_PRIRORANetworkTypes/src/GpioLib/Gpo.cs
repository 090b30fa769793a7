/*
 * Represents one general purpose output as a number plus a state, and gives it ordering and
 * equality. Every comparison path (the instance CompareTo, the static Compare and the operators)
 * compares output numbers only. So two outputs with the same number but different states are equal
 * and share a hash code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.OutputActionLib;

// ReSharper disable InconsistentNaming

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>
    /// Class to represent a General Purpose Output
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class Gpo : IComparable
    {
        /// <summary>
        /// Unknown is the first member, so it is the state a Gpo has when none is set.
        /// </summary>
        public enum State
        {
            Unknown,
            On,
            Off,
            PulseOn,
            PulseOff
        }

        [DataMember]
        [ProtoMember(1)]
        private readonly int m_number;

        [DataMember]
        [ProtoMember(2)]
        private readonly State m_status;

        /// <summary>
        /// Needed for ProtoBuf serialization.
        /// </summary>
        // ReSharper disable once UnusedMember.Local
        private Gpo()
        {
            // do nothing
        }

        /// <summary>
        /// Creates a Gpo with the given number and status.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="status"></param>
        public Gpo(int number, State status)
        {
            m_number = number;
            m_status = status;
        } // end public constructor 2

        public int Number => m_number;

        public State Status => m_status;

        /// <summary>
        /// A null argument gives 1, and a non-Gpo object throws. Otherwise the result is the
        /// difference of the numbers, and the state is ignored; for example, output 3 against
        /// output 5 gives -2.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var otherGpo = obj as Gpo;
            if (otherGpo == null)
            {
                throw new ArgumentException("Argument not of type Gpio", nameof(obj));
            }

            if (ReferenceEquals(this, otherGpo))
            {
                return 0;
            }

            return Number - otherGpo.Number;
        }

        /// <summary>
        /// Hashes the number alone to stay consistent with Equals, which also ignores the state.
        /// </summary>
        public override int GetHashCode()
        {
            return m_number.GetHashCode();
        }

        /// <summary>
        /// Handles nulls before delegating: two nulls or the same reference give 0, and a null left
        /// gives -1. A null right reaches CompareTo, which returns 1.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "Checked in code")]
        private static int Compare(Gpo left, Gpo right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            if (ReferenceEquals(left, null))
            {
                return -1;
            }

            return left.CompareTo(right);
        }

        /// <summary>
        /// Returns false for null or another type instead of letting CompareTo throw.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherGpo = obj as Gpo;
            if (otherGpo == null)
            {
                return false;
            }

            return CompareTo(otherGpo) == 0;
        }

        public bool Equals(Gpo other)
        {
            return Compare(this, other) == 0;
        }

        /// <summary>
        /// Checks the left side for null first, so Equals never runs on a null reference; for
        /// example, Gpo(3, On) == Gpo(3, Off) is true.
        /// </summary>
        public static bool operator ==(Gpo left, Gpo right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Gpo left, Gpo right)
        {
            return !(left == right);
        }

        public static bool operator <(Gpo left, Gpo right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(Gpo left, Gpo right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(Gpo left, Gpo right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(Gpo left, Gpo right)
        {
            return Compare(left, right) >= 0;
        }

        /// <summary>
        /// Formats as number then state, for example [3:On].
        /// </summary>
        public override string ToString()
        {
            return "[" + m_number + ":" + m_status + "]";
        }
    }
}
