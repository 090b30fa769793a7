/*
 * Maps LoudnessMeterScaleMax to and from integers, and defines a mutable loudness meter settings
 * payload with eight serialized properties. The payload builds unit label strings from UnitsStyle
 * and DisplayMode. Its equality and hash compare all eight properties. Because every property has
 * a public setter, changing one after the object is stored in a hashed collection changes its
 * hash.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

// ReSharper disable NonReadonlyMemberInGetHashCode

namespace PRIRORA.NetworkTypes
{
    public static class LoudnessMeterSettingsExtensions
    {
        /// <summary>
        /// Only Plus9 gives 9; every other value, including Plus18 and undeclared integers cast to
        /// the enum, gives 18.
        /// </summary>
        public static int ToInt(this LoudnessMeterScaleMax maxEnum)
        {
            switch (maxEnum)
            {
                case LoudnessMeterScaleMax.Plus9:
                    return 9;
                default:
                    return 18;
            }
        }

        /// <summary>
        /// Only 9 maps to Plus9; any other integer (0, 12, -9) maps to Plus18, so the round trip 12
        /// to enum and back to int gives 18.
        /// </summary>
        public static LoudnessMeterScaleMax ToLoudnessMeterScaleMax(this int intValue)
        {
            switch (intValue)
            {
                case 9:
                    return LoudnessMeterScaleMax.Plus9;
                default:
                    return LoudnessMeterScaleMax.Plus18;
            }
        }
    }

    /// <summary>
    /// Sealed, so the is-test in Equals(object) amounts to an exact type check.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public sealed class LoudnessMeterSettingsValueEventArgs : ValueEventArgs
    {
        public LoudnessMeterSettingsValueEventArgs()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public LoudnessDisplayMode DisplayMode { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public LoudnessUnitsStyle UnitsStyle { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public double AbsoluteTarget { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public double RelativeTargetVariance { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public int ScaleMinRelativeToTarget { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public int ScaleMaxRelativeToTarget { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public double LiRelativeThreshold { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public double LraRelativeThreshold { get; set; }

        /// <summary>
        /// Builds "L", then the UnitsStyle description, then "FS" unless the display mode is
        /// Relative. For a description text X, absolute mode gives "LXFS" and relative mode gives
        /// "LX".
        /// </summary>
        public string GetLoudnessUnitsLabel()
        {
            return "L" + UnitsStyle.ToDescription() + ((DisplayMode == LoudnessDisplayMode.Relative) ? "" : "FS");
        }


        /// <summary>
        /// Unlike the loudness label, this one never takes the "FS" suffix, whatever the display
        /// mode.
        /// </summary>
        public string GetLoudnessRangeUnitsLabel()
        {
            return "L" + UnitsStyle.ToDescription();
        }

        /// <summary>
        /// Null gives false and the same reference gives true; otherwise it defers to the private
        /// typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is LoudnessMeterSettingsValueEventArgs && Equals((LoudnessMeterSettingsValueEventArgs)obj);
        }

        /// <summary>
        /// The doubles are compared with double.Equals rather than ==, so NaN matches NaN here. The
        /// method returns at the first property that differs.
        /// </summary>
        private bool Equals(LoudnessMeterSettingsValueEventArgs other)
        {
            if (UnitsStyle != other.UnitsStyle)
            {
                return false;
            }
            if (!AbsoluteTarget.Equals(other.AbsoluteTarget))
            {
                return false;
            }
            if (!RelativeTargetVariance.Equals(other.RelativeTargetVariance))
            {
                return false;
            }
            if (ScaleMinRelativeToTarget != other.ScaleMinRelativeToTarget)
            {
                return false;
            }
            if (ScaleMaxRelativeToTarget != other.ScaleMaxRelativeToTarget)
            {
                return false;
            }
            if (DisplayMode != other.DisplayMode)
            {
                return false;
            }
            if (!LiRelativeThreshold.Equals(other.LiRelativeThreshold))
            {
                return false;
            }
            if (!LraRelativeThreshold.Equals(other.LraRelativeThreshold))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the same eight properties as Equals, in the same 397 multiply-and-XOR chain;
        /// unchecked lets the products wrap.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int)UnitsStyle;
                hashCode = (hashCode*397) ^ AbsoluteTarget.GetHashCode();
                hashCode = (hashCode*397) ^ RelativeTargetVariance.GetHashCode();
                hashCode = (hashCode*397) ^ ScaleMinRelativeToTarget;
                hashCode = (hashCode*397) ^ ScaleMaxRelativeToTarget;
                hashCode = (hashCode*397) ^ (int)DisplayMode;
                hashCode = (hashCode*397) ^ LiRelativeThreshold.GetHashCode();
                hashCode = (hashCode*397) ^ LraRelativeThreshold.GetHashCode();
                return hashCode;
            }
        }
    }
}
