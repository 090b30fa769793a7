/*
 * Carries an ordered list of biquad parameter sets (five coefficients and a frequency each), a
 * sample rate and an in-circuit flag as a value event payload that serializes through both
 * DataContract and protobuf. Equality requires the exact same runtime type, the same sample rate
 * and flag, and biquads that match pairwise in the same order. The biquad struct compares its six
 * doubles exactly with ==, and the outer Equals uses that comparison through SequenceEqual. The
 * hash XORs all parts together, so it ignores list order while equality does not.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class EQGraphValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Immutable once built: the private fields are set only by the constructor, or by a
        /// serializer that writes them directly.
        /// </summary>
        [DataContract]
        [ProtoContract]
        public struct EQBiquadParams : System.IEquatable<EQBiquadParams>
        {
            /// <summary>
            /// ProtoMember numbers 1 to 6 fix each field's protobuf tag, so renumbering them stops
            /// already encoded data from decoding into the right fields.
            /// </summary>
            [DataMember]
            [ProtoMember(1)]
            private double m_coeffA;

            [DataMember]
            [ProtoMember(2)]
            private double m_coeffB;

            [DataMember]
            [ProtoMember(3)]
            private double m_coeffC;

            [DataMember]
            [ProtoMember(4)]
            private double m_coeffD;

            [DataMember]
            [ProtoMember(5)]
            private double m_coeffE;

            [DataMember] [ProtoMember(6)] private double m_frequency;

            public double CoeffA { get { return m_coeffA; } }

            public double CoeffB { get { return m_coeffB; } }

            public double CoeffC { get { return m_coeffC; } }

            public double CoeffD { get { return m_coeffD; } }

            public double CoeffE { get { return m_coeffE; } }

            public double Frequency { get { return m_frequency; } }

            /// <summary>
            /// The values are stored as given, with no range or consistency checks.
            /// </summary>
            public EQBiquadParams(double coeffA, double coeffB, double coeffC, double coeffD, double coeffE,
                double frequency)
            {
                m_coeffA = coeffA;
                m_coeffB = coeffB;
                m_coeffC = coeffC;
                m_coeffD = coeffD;
                m_coeffE = coeffE;
                m_frequency = frequency;
            }

            /// <summary>
            /// Both operators route through Equals(EQBiquadParams), so ==, != and Equals always
            /// agree.
            /// </summary>
            public static bool operator ==(EQBiquadParams left, EQBiquadParams right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(EQBiquadParams left, EQBiquadParams right)
            {
                return !(left == right);
            }

            public bool Equals(EQBiquadParams other)
            {
                return m_coeffA == other.m_coeffA &&
                       m_coeffB == other.m_coeffB &&
                       m_coeffC == other.m_coeffC &&
                       m_coeffD == other.m_coeffD &&
                       m_coeffE == other.m_coeffE &&
                       m_frequency == other.m_frequency;
            }

            /// <summary>
            /// Null, or a boxed value of any other type, gives false; a boxed EQBiquadParams is
            /// unboxed and compared field by field.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (obj is EQBiquadParams)
                {
                    EQBiquadParams p = (EQBiquadParams)obj;
                    return Equals(p);
                }
                return false;
            }

            /// <summary>
            /// XOR is order-blind, so swapping two field values keeps the hash: coeffA 1, coeffB 2
            /// and coeffA 2, coeffB 1 collide, and Equals still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return
                    m_coeffA.GetHashCode() ^
                    m_coeffB.GetHashCode() ^
                    m_coeffC.GetHashCode() ^
                    m_coeffD.GetHashCode() ^
                    m_coeffE.GetHashCode() ^
                    m_frequency.GetHashCode();
            }
        }

        /// <summary>
        /// The reference is readonly but the list is not, and Biquads hands out this same list, so
        /// callers can change its contents and with them Equals and GetHashCode.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly List<EQBiquadParams> m_biquads;

        [DataMember]
        [ProtoMember(2)]
        private readonly double m_sampleRate;

        [DataMember]
        [ProtoMember(3)]
        private readonly bool m_inCircuit;

        public List<EQBiquadParams> Biquads { get { return m_biquads; } }

        public double SampleRate { get { return m_sampleRate; } }

        public bool InCircuit { get { return m_inCircuit; } }

        /// <summary>
        /// The list is kept by reference, not copied; it must not be null, because Equals,
        /// GetHashCode and ToString all dereference it.
        /// </summary>
        public EQGraphValueEventArgs(List<EQBiquadParams> biquads, double sampleRate, bool inCircuit)
        {
            m_biquads = biquads;
            m_sampleRate = sampleRate;
            m_inCircuit = inCircuit;
        }

        /// <summary>
        /// Gives an empty list with sample rate 0 and in-circuit false, so the other members can
        /// use m_biquads without a null check.
        /// </summary>
        public EQGraphValueEventArgs()
        {
            m_biquads = new List<EQBiquadParams>();
        }

        public override string ToString()
        {
            // List<T>.ToString returns the list's type name, so the output does not show any
            // coefficients.
            return base.ToString() + " " + m_biquads.ToString();
        }

        /// <summary>
        /// The GetType comparison means a subclass instance never equals a base instance, even with
        /// identical data.
        /// </summary>
        public bool Equals(EQGraphValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (other.GetType() != this.GetType())
            {
                return false;
            }

            return m_biquads.SequenceEqual(other.m_biquads) && m_sampleRate == other.m_sampleRate &&
                   m_inCircuit == other.m_inCircuit;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EQGraphValueEventArgs);
        }


        /// <summary>
        /// The XOR fold ignores order, and equal elements cancel: lists [p, q] and [q, p] share a
        /// hash, and [p, p] hashes the same as an empty list. The result stays valid because equal
        /// objects still hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            int result = m_sampleRate.GetHashCode() ^ m_inCircuit.GetHashCode();
            foreach (var x in m_biquads)
            {
                result ^= x.GetHashCode();
            }

            return result;
        }
    }

}
