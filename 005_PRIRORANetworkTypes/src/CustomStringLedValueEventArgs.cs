/*
 * LED value message with an optional display string. When the string is set, it replaces the base
 * display text. It also takes part in equality and hashing alongside the base LED state.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class CustomStringLedValueEventArgs : LedValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly string DisplayString;


        public CustomStringLedValueEventArgs(LedStatus ledStatus, string displayString, LedColourType mainColour = LedColourType.NotSet,
            LedColourType altColour = LedColourType.NotSet) : base(ledStatus, mainColour, altColour)
        {
            DisplayString = displayString;
        }

        /// <summary>
        /// This constructor leaves DisplayString null, so display falls back to the base text.
        /// </summary>
        public CustomStringLedValueEventArgs()
        {
        }


        public override string ToString()
        {
            // A null string is printed as the literal text "null".
            return base.ToString() + " (" + (DisplayString ?? "null") + ")";
        }


        public override string ToDisplayString()
        {
            return DisplayString ?? base.ToDisplayString();
        }


        public bool Equals(CustomStringLedValueEventArgs other)
        {
            if (other == null) return false;
            // The runtime type and the string are checked first, then the base comparison runs.
            return other.GetType() == GetType() && DisplayString == other.DisplayString && base.Equals(other);
        }


        public override bool Equals(object obj)
        {
            if (obj == this) return true;
            return Equals(obj as CustomStringLedValueEventArgs);
        }


        public override int GetHashCode()
        {
            // A null string contributes 0, so the hash equals the base hash.
            return (DisplayString?.GetHashCode() ?? 0) ^ base.GetHashCode();
        }
    }
}
