/*
 * Message wrapping one double. It is the base of three protobuf subtypes registered under fields
 * 100 to 102, and equality needs the exact runtime type and the same double.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(DisplayRealValueEventArgs))]
    [ProtoInclude(101, typeof(InputRealValueEventArgs))]
    [ProtoInclude(102, typeof(CustomStringRealValueEventArgs))]
    public class RealValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly double RealValue;
        /// <summary>
        /// Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. It throws
        /// OverflowException for infinities, NaN and values outside the int range.
        /// </summary>
        public int RealValueAsInt => Convert.ToInt32(RealValue);

        public RealValueEventArgs()
        {
            // Needed for Protobuf serialization
        }

        public RealValueEventArgs(double realValue)
        {
            // Infinity passes and NaN fails the assert; only this constructor checks, and the
            // parameterless one leaves RealValue at 0.
            PriroraAssert.Assert(!double.IsNaN(realValue),"realValue should always be a valid number (or infinity)");
            RealValue = realValue;
        }

        public RealValueEventArgs(double realValue, short surfaceId) : this(realValue)
        {
            SurfaceId = surfaceId;
        }

        public override string ToString()
        {
            return base.ToString() + " " + RealValue;
        }
        public override string ToDisplayString()
        {
            var numberFormatInfo = new NumberFormatInfo
            {
                NegativeInfinitySymbol = "-∞",
                PositiveInfinitySymbol = "∞"
            };
            // Uses two fixed decimals with a fresh NumberFormatInfo, so 3.14159 shows as "3.14"
            // and positive infinity as "∞" whatever the locale.
            return RealValue.ToString("F2", numberFormatInfo);
        }

        public bool Equals(RealValueEventArgs other)
        {
            if (other == null) return false;
            if (other.GetType() != GetType()) return false;

            // double.Equals counts NaN as equal to NaN, unlike the == operator.
            return RealValue.Equals(other.RealValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, this)) return true;
            return Equals(obj as RealValueEventArgs);
        }

        public override int GetHashCode() {
            return RealValue.GetHashCode();
        }
    }
}
