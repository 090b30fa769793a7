/*
 * Real value message paired with a display string that is shown instead of the number.
 * DisplayString starts empty for the parameterless constructor, but the other constructor can
 * store null.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class CustomStringRealValueEventArgs : RealValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly string DisplayString = String.Empty;

        public CustomStringRealValueEventArgs(double realValue, string displayString) : base(realValue)
        {
            // The passed string, including null, replaces the empty default.
            DisplayString = displayString;
        }

        public CustomStringRealValueEventArgs()
        {
        }


        public override string ToString()
        {
            return base.ToString() + " (" + DisplayString + ")";
        }


        public override string ToDisplayString()
        {
            // The string is returned as-is, even when empty or null. It never falls back to the
            // number.
            return DisplayString;
        }


        public bool Equals(CustomStringRealValueEventArgs other)
        {
            if (other == null) return false;
            return other.GetType() == GetType() && DisplayString == other.DisplayString && base.Equals(other);
        }


        public override bool Equals(object obj)
        {
            if (obj == this) return true;
            return Equals(obj as CustomStringRealValueEventArgs);
        }


        public override int GetHashCode()
        {
            // A null string contributes 0 to the XOR with the base hash.
            return (DisplayString != null ? DisplayString.GetHashCode() : 0) ^ base.GetHashCode();
        }
    }
}
