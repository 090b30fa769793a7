/*
 * Holds a single boolean value message. Shared True and False instances are handed out by
 * GetBoolValueEventArgs. Equality requires the same runtime type, so an
 * InverseTileBitmapDisplayValueEventArgs never equals a plain BoolValueEventArgs with the same
 * flag.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(InverseTileBitmapDisplayValueEventArgs))]
    public class BoolValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly bool m_boolValue;

        public static readonly BoolValueEventArgs True = new BoolValueEventArgs(true);

        public static readonly BoolValueEventArgs False = new BoolValueEventArgs(false);


        /// <summary>
        /// Returns one of the two shared instances, so callers get the same reference for the same
        /// flag.
        /// </summary>
        public static BoolValueEventArgs GetBoolValueEventArgs(bool boolValue) => boolValue ? True : False;


        public bool BoolValue => m_boolValue;


        // Parameterless constructor for serialization
        protected BoolValueEventArgs()
        {
        }

        public BoolValueEventArgs(bool boolValue)
        {
            m_boolValue = boolValue;
        }


        public override string ToString()
        {
            return base.ToString() + " " + m_boolValue;
        }


        public override string ToDisplayString()
        {
            // Shows "On" for true and "Off" for false.
            return m_boolValue ? "On" : "Off";
        }


        public bool Equals(BoolValueEventArgs other)
        {
            if (other == null) return false;
            return other.GetType() == GetType() && m_boolValue.Equals(other.m_boolValue);
        }


        public override bool Equals(object obj)
        {
            // Here == compares object references, which gives a quick match for the same instance.
            if (obj == this) return true;
            return Equals(obj as BoolValueEventArgs);
        }


        public override int GetHashCode()
        {
            // The hash is 1 for true and 0 for false.
            return Convert.ToInt32(m_boolValue);
        }
    }
}
