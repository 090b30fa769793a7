using System;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Relative encoder movement expressed in steps of a source range. The source range is given by
    /// its nominal full-scale delta and its smallest step.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DeltaValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly int m_deltaValue;

        [DataMember]
        [ProtoMember(2)]
        private readonly int m_nominalFullScaleDeltaValue;

        [DataMember]
        [ProtoMember(3)]
        private readonly int m_minDeltaValue;


        public int DeltaValue => m_deltaValue;

        public int NominalFullScaleDeltaValue => m_nominalFullScaleDeltaValue;

        public int MinDeltaValue => m_minDeltaValue;


        // Parameterless constructor for serialization
        public DeltaValueEventArgs()
        {
        }

        public DeltaValueEventArgs(int deltaValue, int nominalFullScaleDelta, int minDeltaValue)
        {
            // Both scales must be positive because they are used as divisors in the scaling
            // methods.
            PriroraAssert.Assert(nominalFullScaleDelta > 0, "DeltaAssignerArgs: nominalFullScaleDelta <= 0");
            PriroraAssert.Assert(minDeltaValue > 0, "DeltaAssignerArgs: minDeltaValue <= 0");
            // A non-zero delta must be at least one minimum step in magnitude.
            PriroraAssert.Assert(deltaValue == 0 || !(Math.Abs(deltaValue) < minDeltaValue), "DeltaAssignerArgs: invalid deltaValue");
            m_deltaValue = deltaValue;
            m_nominalFullScaleDeltaValue = nominalFullScaleDelta;
            m_minDeltaValue = minDeltaValue;
        }


        public DeltaValueEventArgs(int deltaValue, int nominalFullScaleDelta, int minDeltaValue, short surfaceId) : this(deltaValue, nominalFullScaleDelta, minDeltaValue)
        {
            SurfaceId = surfaceId;
        }


        /// <summary>
        /// Fraction of full scale. For example, delta 5 with full scale 100 gives 0.05.
        /// </summary>
        public double GetDeltaFraction()
        {
            return (double)DeltaValue / NominalFullScaleDeltaValue;
        }


        // When scaling deltas for different value ranges (e.g. motor and pan/tilt deltas), differing internal sensitivities
        // result in rounding errors, and encoder resolution effects might be noticeable in a device with low min delta.  To
        // counteract this, we scale up two integer minDelta ranges, and then scale back to the desired range using the nearest
        // higher integer, before scaling back down to the desired range.  This avoids the rounding error, and keeps the result
        // within the initial encoder's range.
        public double GetAntiAliasedScaledDelta(int targetNominalFullScaleDelta, int targetMinDelta)
        {
            PriroraAssert.Assert(targetNominalFullScaleDelta > 0);
            PriroraAssert.Assert(targetMinDelta > 0);
            // Source movement counted in minimum steps.
            double sourceFraction = (double)DeltaValue / MinDeltaValue;
            double sourceRangeMinDeltaRatio = (double)NominalFullScaleDeltaValue / MinDeltaValue;
            // Ratio of the target's steps per full scale to the source's. Example: source full 100
            // and min 1, target full 1000 and min 2, gives 500 / 100 = 5.
            double desiredScaleFactorThroughIntegralTargetMinDeltaRange =
                (double)targetNominalFullScaleDelta / targetMinDelta / sourceRangeMinDeltaRatio;
            PriroraAssert.Assert(desiredScaleFactorThroughIntegralTargetMinDeltaRange > 0);
            double antiAliasedTargetScaling;
            // Factors above 1 round to a whole multiplier. Factors below 1 round to a whole
            // divisor. Example: 0.3 becomes 1/3, so every three source steps make one target step.
            if (desiredScaleFactorThroughIntegralTargetMinDeltaRange > 1.0)
            {
                antiAliasedTargetScaling = Math.Round(desiredScaleFactorThroughIntegralTargetMinDeltaRange);
            }
            else
            {
                antiAliasedTargetScaling = 1.0 / Math.Round(1.0 / desiredScaleFactorThroughIntegralTargetMinDeltaRange);
            }
            // Example: delta 3 times 5 times 2 gives 30, a whole number of target steps.
            return sourceFraction * antiAliasedTargetScaling * targetMinDelta;
        }


        // Return integer delta, and error in fraction of a minDelta step, from an anti-aliased scaled-up min delta.
        public int GetAntiAliasedScaledDelta(int targetNominalFullScaleDelta, int targetMinDelta, out double deltaRemainder)
        {
            double antiAliasedScaledDelta = GetAntiAliasedScaledDelta(targetNominalFullScaleDelta, targetMinDelta);
            try
            {
                // Truncate, plus boost slightly to overcome floating point errors and behave like one would expect.
                double truncatedByTargetMinDelta = Math.Truncate(antiAliasedScaledDelta / targetMinDelta * 1.0000000001) * targetMinDelta;
                deltaRemainder = antiAliasedScaledDelta - truncatedByTargetMinDelta;
                return Convert.ToInt32(truncatedByTargetMinDelta);
            }
            catch (OverflowException)
            {
                PriroraAssert.Assert(false, "GetAntiAliasedScaledDelta: OverflowException converting delta " + antiAliasedScaledDelta);
                deltaRemainder = 0;
                return 0;
            }
        }


        // Dynamic version returns integer delta and accumulates fractional remainder of a minDelta step.
        public int GetAntiAliasedScaledDeltaAndAccumulate(int targetNominalFullScaleDelta, int targetMinDelta,
            ref double pendingScaledDeltaFraction)
        {
            // Example: two calls that each scale to 2.5 with min 1 return 2 and 3, because the two
            // 0.5 remainders add to a whole step.
            int antiAliasedScaledDelta = GetAntiAliasedScaledDelta(targetNominalFullScaleDelta, targetMinDelta, out double deltaRemainder);
                                                // Output deltaRemainder is the remainder of the integer result
            pendingScaledDeltaFraction += deltaRemainder;

            // Truncate, with slight boost to get around floating point issues such as 0.999->0.99 and behave more how you'd expect.
            int extraDelta =
                Convert.ToInt32(Math.Truncate(pendingScaledDeltaFraction / targetMinDelta * 1.0000000001) * targetMinDelta);
            int totalDelta = antiAliasedScaledDelta + extraDelta;
            // Keeps only the leftover below one target step, so the carry cannot grow without
            // bound.
            pendingScaledDeltaFraction -= extraDelta;
            return totalDelta;
        }


        public override string ToString()
        {
            return base.ToString() + string.Format("{0} (full {1}, min {2})", DeltaValue, NominalFullScaleDeltaValue, MinDeltaValue);
        }


        public bool Equals(DeltaValueEventArgs other)
        {
            if (other == null) return false;
            return other.GetType() == GetType() && m_deltaValue.Equals(other.DeltaValue)
                   && m_nominalFullScaleDeltaValue.Equals(other.NominalFullScaleDeltaValue) && m_minDeltaValue.Equals(other.MinDeltaValue);
        }


        public override bool Equals(object obj)
        {
            if (obj == this) return true;
            return Equals(obj as DeltaValueEventArgs);
        }


        public override int GetHashCode()
        {
            // XOR of the three fields; equal payloads always give equal hashes.
            return m_deltaValue ^ m_nominalFullScaleDeltaValue ^ m_minDeltaValue;
        }
    }
}
