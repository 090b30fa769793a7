/*
 * Maps a knob between the real values its generic function works in and a different scale shown to
 * the user. The mapping is a straight line through a min and a max point, or two straight segments
 * joined at an optional mid point. Real input from the control surface arrives in display units,
 * and AssignerAction converts it back to function units before the base knob handles it.
 * ConvertToOutput, GetLinkedInputValue and CollatePrepareData convert the base's function-unit
 * results into display units. When the display scale runs downward, the travel and scaled bounds
 * are swapped so each min stays below its max.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public class MappedRangeKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        /// <summary>
        /// One anchor of the mapping: a function value and the display value that stands for it.
        /// </summary>
        public class MappedValue
        {
            public MappedValue(double funcVal, double dispVal)
            {
                FuncVal = funcVal;
                DispVal = dispVal;
            }
            public double FuncVal { get; }
            public double DispVal { get; }
        }

        private readonly MappedValue m_funcMinMapPoint;
        private readonly MappedValue m_funcMaxMapPoint;
        private readonly MappedValue m_funcMidMapPoint;
        /// <summary>
        /// True when the max point's display value is below the min point's, e.g. min (0, 100) and
        /// max (10, 0); the display scale then runs opposite to the function scale.
        /// </summary>
        private readonly bool m_rangeInverted;

        /// <summary>
        /// Convenience overload that builds the FunctionId from its four parts and forwards every
        /// other argument unchanged.
        /// </summary>
        public MappedRangeKnobGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            DisplayAs displayAs,
            string[] legends,
            RealGenericFunction genFunc,
            MappedValue funcMinMapPoint,
            MappedValue funcMaxMapPoint,
            MappedValue funcMidMapPoint = null,
            bool inverted = false,
            ScaleType scale = ScaleType.ScaleTypeLinear,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.DisplayUnitsText,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false)
            : this(
                new FunctionId(name, regularity, regular, index),
                displayAs,
                legends,
                genFunc,
                funcMinMapPoint,
                funcMaxMapPoint,
                funcMidMapPoint,
                inverted,
                scale,
                accelerateBelow,
                accelerateAbove,
                travelMultiplier,
                displayUnits,
                linkingBehaviour,
                infiniteRotation
            )
        {
        }

        /// <summary>
        /// The min and max points are required and are dereferenced by the asserts, while the mid
        /// point may be null for a single straight mapping.
        /// </summary>
        public MappedRangeKnobGenericAssignerFunction(
            FunctionId functionId,
            DisplayAs displayAs,
            string[] legends,
            RealGenericFunction genFunc,
            MappedValue funcMinMapPoint,
            MappedValue funcMaxMapPoint,
            MappedValue funcMidMapPoint = null,
            bool inverted = false,
            ScaleType scale = ScaleType.ScaleTypeLinear,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.DisplayUnitsText,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false)
            : base(
                functionId,
                displayAs,
                legends,
                genFunc,
                inverted,
                scale,
                accelerateBelow: accelerateBelow,
                accelerateAbove: accelerateAbove,
                travelMultiplier: travelMultiplier,
                displayUnits: displayUnits,
                linkingBehaviour: linkingBehaviour,
                infiniteRotation: infiniteRotation
            )
        {
            // Function values must ascend from min through mid to max, because
            // ConvertFunctionToDisplayValue picks its segment by comparing against the mid
            // function value.
            PriroraAssert.Assert(funcMidMapPoint == null ||
                (funcMinMapPoint.FuncVal <= funcMidMapPoint.FuncVal &&
                funcMidMapPoint.FuncVal <= funcMaxMapPoint.FuncVal),
                "The mid function value must be between the min and max function values");

            // The mid display value only has to lie between the min and max display values, in
            // either direction, so a descending display scale is allowed.
            PriroraAssert.Assert(funcMidMapPoint == null ||
                ((funcMinMapPoint.DispVal <= funcMidMapPoint.DispVal &&
                funcMidMapPoint.DispVal <= funcMaxMapPoint.DispVal) ||
                (funcMaxMapPoint.DispVal <= funcMidMapPoint.DispVal &&
                funcMidMapPoint.DispVal <= funcMinMapPoint.DispVal)),
                "Bad mapped value range - the mapped mid value must be between the mapped min and mapped max");
            // GetYOnLine divides by the difference of two x values, so every pair of points used
            // as a segment's ends must differ in both function and display value.
            PriroraAssert.Assert(
                (!funcMinMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal)) &&
                (!funcMinMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal)) &&
                (funcMidMapPoint == null ||
                    (!funcMinMapPoint.FuncVal.Equals(funcMidMapPoint.FuncVal) &&
                    (!funcMidMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal)) &&
                    (!funcMinMapPoint.DispVal.Equals(funcMidMapPoint.DispVal)) &&
                    (!funcMidMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal)))),
                    "Function and display values should be unique (or else we'll get a divide by zero trying to convert them)");

            m_funcMinMapPoint = funcMinMapPoint;
            m_funcMaxMapPoint = funcMaxMapPoint;
            m_funcMidMapPoint = funcMidMapPoint;

            // Only the display values decide inversion, because the asserts already force function
            // values to ascend.
            m_rangeInverted = m_funcMaxMapPoint.DispVal < m_funcMinMapPoint.DispVal;
        }

        /// <summary>
        /// A real input is converted from display to function units before the base sees it, e.g.
        /// with min (0, 100) and max (10, 0) a display value of 80 becomes 2; other value types
        /// pass through unchanged.
        /// </summary>
        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            if (linkedRawInputVal is RealValueEventArgs rveArgs)
            {
                linkedRawInputVal = new RealValueEventArgs(ConvertDisplayToFunctionValue(rveArgs.RealValue));
            }
            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
        }

        /// <summary>
        /// The base result is in function units and is rewritten into display units. The
        /// DisplayRealValueEventArgs case keeps that subtype and converts both its real and
        /// effective values.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(
            ValueEventArgs currentDisplayVal,
            ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            ValueEventArgs valBase = base.ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);
            if (valBase is RealValueEventArgs rveArgs)
            {
                if (rveArgs is DisplayRealValueEventArgs drveArgs)
                {
                    valBase = new DisplayRealValueEventArgs(ConvertFunctionToDisplayValue(drveArgs.RealValue), ConvertFunctionToDisplayValue(drveArgs.EffectiveValue));
                }
                else
                {
                    valBase = new RealValueEventArgs(ConvertFunctionToDisplayValue(rveArgs.RealValue));
                }
            }

            return valBase;
        }

        /// <summary>
        /// The value that the base hands on to linked functions is turned into display units, the
        /// same units that AssignerAction expects on input.
        /// </summary>
        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            ValueEventArgs valBase = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
            if (valBase is RealValueEventArgs rveArgs)
            {
                valBase = new RealValueEventArgs(ConvertFunctionToDisplayValue(rveArgs.RealValue));
            }
            return valBase;
        }

        /// <summary>
        /// The base fills the prepare data in function units first, and this method then rewrites
        /// the bounds in place.
        /// </summary>
        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            if (PrepareData is RealPrepareEventArgs realPrepareData)
            {
                // In case we have inverted the mapping, we need to make sure
                // the range is still correctly configured.
                var newTravelMin = ConvertFunctionToDisplayValue(m_rangeInverted ? realPrepareData.TravelMax : realPrepareData.TravelMin);
                var newTravelMax = ConvertFunctionToDisplayValue(m_rangeInverted ? realPrepareData.TravelMin : realPrepareData.TravelMax);
                var newScaledMin = ConvertFunctionToDisplayValue(m_rangeInverted ? realPrepareData.ScaledMax : realPrepareData.ScaledMin);
                var newScaledMax = ConvertFunctionToDisplayValue(m_rangeInverted ? realPrepareData.ScaledMin : realPrepareData.ScaledMax);
                // All four results are computed before any field is written; assigning TravelMin
                // first would make an inverted TravelMax read the already converted value.
                // Example: travel 0..10 with min (0, 100) and max (10, 0) gives TravelMin =
                // conv(10) = 0 and TravelMax = conv(0) = 100.
                realPrepareData.TravelMin = newTravelMin;
                realPrepareData.TravelMax = newTravelMax;
                realPrepareData.ScaledMin = newScaledMin;
                realPrepareData.ScaledMax = newScaledMax;
            }
        }

        /// <summary>
        /// Linear interpolation on the line through (x0, y0) and (x1, y1). Nothing clamps x, so
        /// values outside the segment are extrapolated. Example: x = 2 on the line from (0, 100) to
        /// (10, 0) gives 100 + (-100) * 2 / 10 = 80.
        /// </summary>
        private double GetYOnLine(double x, double x0, double y0, double x1, double y1)
        {
            return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
        }

        /// <summary>
        /// With a mid point, values below the mid function value use the min–mid segment and all
        /// others use mid–max. A value exactly at mid gives the mid display value on either
        /// segment. Example: min (0, 0), mid (5, 50), max (10, 1000) and funcVal 7 give 50 + 950 *
        /// 2 / 5 = 430.
        /// </summary>
        private double ConvertFunctionToDisplayValue(double funcVal)
        {
            if (m_funcMidMapPoint == null)
            {
                return GetYOnLine(
                    funcVal,
                    m_funcMinMapPoint.FuncVal,
                    m_funcMinMapPoint.DispVal,
                    m_funcMaxMapPoint.FuncVal,
                    m_funcMaxMapPoint.DispVal);
            }
            else
            {
                if (funcVal < m_funcMidMapPoint.FuncVal)
                {
                    return GetYOnLine(
                        funcVal,
                        m_funcMinMapPoint.FuncVal,
                        m_funcMinMapPoint.DispVal,
                        m_funcMidMapPoint.FuncVal,
                        m_funcMidMapPoint.DispVal);
                }
                else
                {
                    return GetYOnLine(
                        funcVal,
                        m_funcMidMapPoint.FuncVal,
                        m_funcMidMapPoint.DispVal,
                        m_funcMaxMapPoint.FuncVal,
                        m_funcMaxMapPoint.DispVal);
                }
            }
        }

        /// <summary>
        /// This is the inverse of ConvertFunctionToDisplayValue, with the roles of the x and y
        /// coordinates swapped.
        /// </summary>
        private double ConvertDisplayToFunctionValue(double dispVal)
        {
            if (m_funcMidMapPoint == null)
            {
                return GetYOnLine(
                    dispVal,
                    m_funcMinMapPoint.DispVal,
                    m_funcMinMapPoint.FuncVal,
                    m_funcMaxMapPoint.DispVal,
                    m_funcMaxMapPoint.FuncVal);
            }
            else
            {
                // On a descending display scale the min side holds the larger display values, so
                // the test flips. Example: min (0, 100), mid (5, 60), max (10, 0) and dispVal 80
                // satisfy 80 >= 60 and use min–mid, giving 5 * (-20) / (-40) = 2.5.
                var checkInvertedMidMap = m_rangeInverted ? dispVal >= m_funcMidMapPoint.DispVal : dispVal < m_funcMidMapPoint.DispVal;
                if (checkInvertedMidMap)
                {
                    return GetYOnLine(
                        dispVal,
                        m_funcMinMapPoint.DispVal,
                        m_funcMinMapPoint.FuncVal,
                        m_funcMidMapPoint.DispVal,
                        m_funcMidMapPoint.FuncVal);
                }
                else
                {
                    return GetYOnLine(
                        dispVal,
                        m_funcMidMapPoint.DispVal,
                        m_funcMidMapPoint.FuncVal,
                        m_funcMaxMapPoint.DispVal,
                        m_funcMaxMapPoint.FuncVal);
                }
            }
        }
    }
}
