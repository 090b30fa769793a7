/*
 * Real value message that also carries an effective value. That value appears in ToString,
 * equality and hashing but not in display text, since ToDisplayString is not overridden here.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DisplayRealValueEventArgs : RealValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly double EffectiveValue;

        public DisplayRealValueEventArgs(double realValue, double effectiveValue) : base(realValue)
        {
            EffectiveValue = effectiveValue;
        }

        public DisplayRealValueEventArgs()
        {
        }


        public override string ToString()
        {
            // The effective value is appended in parentheses after the base text.
            return base.ToString() + " (" + EffectiveValue + ")";
        }


        public bool Equals(DisplayRealValueEventArgs other)
        {
            if (other == null) return false;
            // double.Equals treats NaN as equal to NaN, so two NaN effective values match.
            return other.GetType() == GetType() && EffectiveValue.Equals(other.EffectiveValue) && base.Equals(other);
        }


        public override bool Equals(object obj)
        {
            if (obj == this) return true;
            return Equals(obj as DisplayRealValueEventArgs);
        }


        public override int GetHashCode()
        {
            return EffectiveValue.GetHashCode() ^ base.GetHashCode();
        }
    }
}
