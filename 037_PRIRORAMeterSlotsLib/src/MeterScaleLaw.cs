using System;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.MeterSlotsLib
{
    // Used to map meter control groups so that control movements correspond to linear movements on the display meters
    public class MeterScaleLaw : ILaw
    {
        private readonly MeterDisplayType m_meterDisplayType;
        private readonly double m_minControlPos;
        private readonly double m_maxControlPos;

        public MeterScaleLaw(MeterDisplayType meterDisplayType, double minControlPos, double maxControlPos)
        {
            m_meterDisplayType = meterDisplayType;
            m_minControlPos = minControlPos;
            m_maxControlPos = maxControlPos;
        }

        /// <summary>
        /// The position is offset by the minimum and divided by the span, so it fits any range.
        /// </summary>
        public double ControlToFunction(double controlPosition)
        {
            return MeterTableScale.GetDb((controlPosition - m_minControlPos) / (m_maxControlPos - m_minControlPos), m_meterDisplayType);
        }

        public double FunctionToControl(double functionValue)
        {
            double meterFill = MeterTableScale.GetMeterFill(functionValue, m_meterDisplayType);
            // Inverse of the fill mapping; e.g. fill 0.5 on a 0 to 200 range gives 100.
            return m_minControlPos + meterFill * (m_maxControlPos - m_minControlPos);
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            var realPrep = prepareEventArgs as RealPrepareEventArgs;
            if (realPrep != null)
            {
                // Chosen only when the control travel exactly matches the scale ends for this
                // display type.
                if (realPrep.TravelMin.Equals(MeterTableScale.MinScaleVal(m_meterDisplayType)) &&
                    realPrep.TravelMax.Equals(MeterTableScale.MaxScaleVal(m_meterDisplayType)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
