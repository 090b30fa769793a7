/*
 * Maps a real-valued control onto a RealGenericFunction. AssignerAction clamps the linked input
 * into the grouped range. GetLinkedInputValue turns a linked function's change into a new value
 * for this knob by locking to it, scaling by it or offsetting by it. CollatePrepareData copies the
 * knob settings and the function's ranges into a RealPrepareEventArgs. Settings live in an
 * ExtraProperties object; knobs that differ from the defaults only in travel multiplier, scale and
 * linking share one cached instance per combination through a locked static dictionary, and
 * changing TravelMultiplier detaches a shared instance before writing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Maths;

namespace PRIRORA.GenericFunctionLib
{
    public class KnobGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// Bundle of knob settings, held by reference in m_extraProperties. Every member except
        /// TravelMultiplier is fixed at construction, which lets instances with default values be
        /// shared between knobs through s_defaultExtraProperties. Because TravelMultiplier stays
        /// settable, the outer TravelMultiplier setter copies a shared instance before writing to
        /// it.
        /// </summary>
        private class ExtraProperties
        {
            public bool Inverted { get; }

            /// <summary>
            /// NaN means not set, and the outer constructor checks it with double.IsNaN to decide
            /// whether the shared default instance may be used.
            /// </summary>
            public double AccelerateBelow { get; }

            public double AccelerateAbove { get; }

            public double TravelMultiplier { get; set; }

            public ScaleType Scale { get; }

            public LinkBehaviour LinkingBehaviour { get; }

            public bool InfiniteRotation { get; }

            public bool TopDownVerticalTravel { get; }

            public double Skew { get; }


            public ExtraProperties(
                bool inverted = false,
                double accelerateBelow = double.NaN,
                double accelerateAbove = double.NaN,
                double travelMultiplier = 1.0,
                ScaleType scale = ScaleType.Wide,
                LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
                bool infiniteRotation = false,
                bool topDownVerticalTravel = false,
                double skew = DefaultSkew)
            {
                Inverted = inverted;
                AccelerateBelow = accelerateBelow;
                AccelerateAbove = accelerateAbove;
                TravelMultiplier = travelMultiplier;
                Scale = scale;
                LinkingBehaviour = linkingBehaviour;
                InfiniteRotation = infiniteRotation;
                TopDownVerticalTravel = topDownVerticalTravel;
                Skew = skew;
            }

            /// <summary>
            /// Copy constructor, used to detach a knob from a shared default instance before its
            /// TravelMultiplier changes.
            /// </summary>
            public ExtraProperties(ExtraProperties source) : this(
                source.Inverted,
                source.AccelerateBelow,
                source.AccelerateAbove,
                source.TravelMultiplier,
                source.Scale,
                source.LinkingBehaviour,
                source.InfiniteRotation,
                source.TopDownVerticalTravel,
                source.Skew)
            { }
        }

        /// <summary>
        /// Dictionary key built from the three settings that can vary among shared default
        /// instances, so keys with equal fields select the same cached ExtraProperties.
        /// </summary>
        private class TravelMultiplierScaleAndLinking : IEquatable<TravelMultiplierScaleAndLinking>
        {
            private double TravelMultiplier { get; }
            private ScaleType Scale { get; }
            private LinkBehaviour LinkingBehaviour { get; }

            public TravelMultiplierScaleAndLinking(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour)
            {
                TravelMultiplier = travelMultiplier;
                Scale = scale;
                LinkingBehaviour = linkingBehaviour;
            }

            [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
            public bool Equals(TravelMultiplierScaleAndLinking other)
            {
                // Fields are compared exactly, so travel multipliers of 1.0 and 1.0000001 make
                // different keys.
                return other != null && TravelMultiplier == other.TravelMultiplier && Scale == other.Scale && LinkingBehaviour == other.LinkingBehaviour;
            }

            public override bool Equals(object other)
            {
                if(other == null)
                {
                    return false;
                }

                return other is TravelMultiplierScaleAndLinking travelMutliScaleAndLinking &&
                    Equals(travelMutliScaleAndLinking);
            }

            public override int GetHashCode()
            {
                // XOR of the field hashes gives equal keys equal hashes, as Dictionary requires;
                // unequal keys may still collide.
                return TravelMultiplier.GetHashCode() ^ Scale.GetHashCode() ^ LinkingBehaviour.GetHashCode();
            }
        }


        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(KnobGenericAssignerFunction));

        /// <summary>
        /// May point at a shared instance from s_defaultExtraProperties, so the only in-place write
        /// goes through the copy-on-write in the TravelMultiplier setter.
        /// </summary>
        private ExtraProperties m_extraProperties;
        /// <summary>
        /// Process-wide cache of default settings keyed by travel multiplier, scale and linking;
        /// this class only adds entries and never removes them.
        /// </summary>
        private static readonly Dictionary<TravelMultiplierScaleAndLinking, ExtraProperties> s_defaultExtraProperties = new Dictionary<TravelMultiplierScaleAndLinking, ExtraProperties>();
        /// <summary>
        /// Guards both the cache lookup and insert and the setter's membership test, so a knob
        /// cannot be detached while another thread is adding an entry.
        /// </summary>
        private static readonly object s_defaultExtraPropertiesLock = new object();

        public bool Inverted => m_extraProperties.Inverted;
        public ScaleType Scale => m_extraProperties.Scale;
        public LinkBehaviour LinkingBehaviour => m_extraProperties.LinkingBehaviour;
        public bool InfiniteRotation => m_extraProperties.InfiniteRotation;
        public bool TopDownVerticalTravel => m_extraProperties.TopDownVerticalTravel;
        public double AccelerateBelow => m_extraProperties.AccelerateBelow;
        public double AccelerateAbove => m_extraProperties.AccelerateAbove;
        public double Skew => m_extraProperties.Skew;


        /// <summary>
        /// Overwrites every travel-related field on each call, so repeated collation reflects the
        /// current settings. If PrepareData holds anything other than a RealPrepareEventArgs, it is
        /// replaced, so a subclass that sets PrepareData first keeps its object only if that object
        /// is a RealPrepareEventArgs. GenericFunction is cast directly, so a function that is not a
        /// RealGenericFunction throws InvalidCastException here.
        /// </summary>
        protected override void CollatePrepareData()
        {
            RealPrepareEventArgs realPrepareData = PrepareData as RealPrepareEventArgs;
            if(realPrepareData == null)
            {
                realPrepareData = new RealPrepareEventArgs();
                PrepareData = realPrepareData;
            }

            // Travel limits come from the grouped range, while ScaledMin and ScaledMax come from
            // the scaled range of the same generic function.
            realPrepareData.TravelMin = ((RealGenericFunction) GenericFunction).GroupedMin;
            realPrepareData.TravelMax = ((RealGenericFunction) GenericFunction).GroupedMax;
            realPrepareData.TravelMultiplier = TravelMultiplier;
            realPrepareData.TravelInverted = Inverted;
            realPrepareData.MappingScale = Scale;
            realPrepareData.AccelerateBelow = AccelerateBelow;
            realPrepareData.AccelerateAbove = AccelerateAbove;
            realPrepareData.ScaledMin = ((RealGenericFunction) GenericFunction).MinScaledValue;
            realPrepareData.ScaledMax = ((RealGenericFunction) GenericFunction).MaxScaledValue;
            realPrepareData.InfiniteRotation = InfiniteRotation;
            realPrepareData.TopDownVerticalTravel = TopDownVerticalTravel;
            realPrepareData.Skew = Skew;

            base.CollatePrepareData();
        }


        public KnobGenericAssignerFunction(
            FunctionId functionId,
            DisplayAs displayAs,
            string[] legends,
            RealGenericFunction genFunc,
            bool inverted = false,
            ScaleType scale = ScaleType.Wide,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.RealNoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false,
            bool topDownVerticalTravel = false,
            double skew = DefaultSkew)
                : base(functionId, displayAs, legends, genFunc, displayUnits)
        {

            // The shared instance is used only when every setting outside the cache key is at its
            // default. An inverted knob, a non-NaN acceleration, infinite rotation, top-down
            // travel or a non-default skew each get a private ExtraProperties. Example: two knobs
            // built with travelMultiplier 2.0, Wide and Auto and nothing else set share one
            // object, but adding inverted = true to one gives that knob its own object.
            if(!inverted && double.IsNaN(accelerateBelow) && double.IsNaN(accelerateAbove) && !infiniteRotation && !topDownVerticalTravel && skew == DefaultSkew)
            {
                m_extraProperties = GetDefaultExtraProperties(travelMultiplier, scale, linkingBehaviour);
            }
            else
            {
                m_extraProperties = new ExtraProperties(inverted, accelerateBelow, accelerateAbove, travelMultiplier, scale, linkingBehaviour, infiniteRotation, topDownVerticalTravel, skew);
            }
        }

        public KnobGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            DisplayAs displayAs,
            string[] legends,
            RealGenericFunction genFunc,
            bool inverted = false,
            ScaleType scale = ScaleType.Wide,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.RealNoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false,
            bool topDownVerticalTravel = false,
            double skew = DefaultSkew)
                : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation, topDownVerticalTravel, skew) { }


        /// <summary>
        /// Returns the cached instance for the key, or creates, stores and returns one. All of this
        /// happens under the lock, so two threads asking for the same key get the same object.
        /// </summary>
        private static ExtraProperties GetDefaultExtraProperties(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour)
        {
            ExtraProperties extraProperties;

            lock (s_defaultExtraPropertiesLock)
            {
                TravelMultiplierScaleAndLinking index = new TravelMultiplierScaleAndLinking(travelMultiplier, scale, linkingBehaviour);

                if(!s_defaultExtraProperties.TryGetValue(index, out extraProperties))
                {
                    extraProperties = new ExtraProperties(false, double.NaN, double.NaN, travelMultiplier, scale, linkingBehaviour, false, false, DefaultSkew);

                    s_defaultExtraProperties.Add(index, extraProperties);
                }
            }

            return extraProperties;
        }


        /// <summary>
        /// Protected so subclasses can use these as default parameter values; DefaultSkew is also
        /// the value the constructor compares against when deciding whether to share.
        /// </summary>
        protected const bool DefaultInverted = false;
        protected const double DefaultTravelMultiplier = 1.0;
        protected const ScaleType DefaultScaleType = ScaleType.Wide;
        protected const LinkBehaviour DefaultLinkingBehaviour = LinkBehaviour.Auto;
        protected const bool DefaultInfiniteRotation = false;
        protected const bool DefaultTopDownVerticalTravel = false;
        protected const double DefaultSkew = 1.0;


        public double TravelMultiplier
        {
            get => m_extraProperties.TravelMultiplier;
            // Example: knobs A and B share the (1.0, Wide, Auto) instance. Setting A's multiplier
            // to 2.0 gives A a copy with 2.0, while B and the cache entry stay at 1.0 and remain
            // findable under the old key.
            set
            {
                // Values.Contains relies on ExtraProperties' inherited Equals, which compares
                // references. So only a knob holding the very cached object is copied, and a
                // private instance with identical values is changed in place.
                lock (s_defaultExtraPropertiesLock)
                {
                    // Assume that if the returned refrence is in the list, we mean to use that particular configuration and the code isn't trying to dynamically change the travel multiplier, so we will copy it before changing the value.
                    if(s_defaultExtraProperties.Values.Contains(m_extraProperties))
                    {
                        m_extraProperties = new ExtraProperties(m_extraProperties);
                    }

                    m_extraProperties.TravelMultiplier = value;
                }

                // Called after the lock is released, once m_extraProperties already holds the new
                // value.
                PrepareAgain();
            }
        }

        /// <summary>
        /// Standard and ToContinuousChange are aliases with the same numeric values as Auto and
        /// Offset, so the code below treats them exactly as those two.
        /// </summary>
        public enum LinkBehaviour
        {
            Auto = 0,
            Factor = 1,
            Offset = 2,
            Locked = 3,
            // Used by 036
            Standard = Auto,
            /// <summary> Linked knobs take the same change (036 ScreenSaverTimePeriodFunction). </summary>
            ToContinuousChange = Offset,
            // Used by 033: the monitor dim level's linking (a kind of its own).
            AlwaysTurnFaders = 4
        }

        /// <summary>
        /// Clamps the linked input into the generic function's grouped range and ignores the
        /// current display and ungrouped values. Example with GroupedMin 0 and GroupedMax 10: 12
        /// gives 10, -3 gives 0, and 4.5 stays 4.5.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            RealValueEventArgs rawInputVal = linkedRawInputVal as RealValueEventArgs;
            if(rawInputVal == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not a RealValueEventArgs");
                s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), linkedRawInputVal, "linkedRawInputVal is not a RealValueEventArgs");
            }

            if(!(GenericFunction is RealGenericFunction realGenFunc))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "genericFunc isn't a RealGenericFunction - Not limiting range");
                throw new InvalidOperationException("genericFunc isn't a RealGenericFunction");
            }

            double newUntravelledOutput;
            // NaN cannot be clamped, so the action is flagged as ignored and the assertion is
            // raised, but GroupedMin is still returned as a value.
            if(double.IsNaN(rawInputVal.RealValue))
            {
                ignoreAction = true;
                newUntravelledOutput = realGenFunc.GroupedMin;
                PriroraAssert.Assert(false, "KnobGenericAssignerFunction.AssignerAction: linkedRawInputVal contains NaN.");
            }
            else if(rawInputVal.RealValue > realGenFunc.GroupedMax)
            {
                newUntravelledOutput = realGenFunc.GroupedMax;
            }
            else if(rawInputVal.RealValue < realGenFunc.GroupedMin)
            {
                newUntravelledOutput = realGenFunc.GroupedMin;
            }
            else
            {
                newUntravelledOutput = rawInputVal.RealValue;
            }

            return new RealValueEventArgs(newUntravelledOutput);
        }

        /// <summary>
        /// Puts the display value and the current value into one DisplayRealValueEventArgs. If
        /// either is not a real value, the error is traced and the display value is returned
        /// unchanged.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            if(!(currentDisplayVal is RealValueEventArgs currentDisplayRealVal) ||
                !(currentVal is RealValueEventArgs currentRealVal))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ConvertToOutput called, but value isn't RealValueEventArgs {0} {1}", currentDisplayVal.GetType(), currentVal.GetType());
                return currentDisplayVal;
            }

            return new DisplayRealValueEventArgs(currentDisplayRealVal.RealValue, currentRealVal.RealValue);
        }

        /// <summary>
        /// If other currently assigned functions depend on the value of this function, then they will be notified when this function is changed. This method allows these other functions to change their PrepareData to match.
        /// </summary>
        /// <param name="inputFunctionPreviousDisplayValue">The value of this function's file-system previous display value.</param>
        /// <param name="inputFunctionNewDisplayValue">The value of this function's file-system-controlled new display value.</param>
        /// <param name="inputFunctionNewUngroupedValue">The value of this function's file-system-controlled new ungrouped value.</param>
        /// <param name="rawInputValue">The incoming rawInput that was the cause of this input value change.</param>
        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            // Default result: if the type checks below fail, the linked function's new display
            // value is passed on unchanged.
            ValueEventArgs returnValue = inputFunctionNewDisplayValue;

            // An untravelled-scaled input is passed through as it is, skipping the linking
            // arithmetic.
            if((rawInputValue is InputRealValueEventArgs inputRealVal) && (inputRealVal.LinkingMode == RealValueLinkingMode.UntravelledScaled))
            {
                returnValue = rawInputValue;
            }
            else
            {
                RealValueEventArgs displayVal = GenericFunction.CurrentDisplayValue as RealValueEventArgs;

                if(!(inputFunctionPreviousDisplayValue is RealValueEventArgs previousDisplayVal) ||
                    !(inputFunctionNewDisplayValue is RealValueEventArgs newDisplayVal))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetLinkedInputValue called, but value isn't RealValueEventArgs {0} {1}.", inputFunctionPreviousDisplayValue.GetType(), inputFunctionNewDisplayValue.GetType());
                }
                else if(displayVal == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetLinkedInputValue called but function's value isn't RealValueEventArgs {0}.", GenericFunction.CurrentDisplayValue.GetType());
                }
                else
                {
                    double leftValue = previousDisplayVal.RealValue;
                    double rightValue = newDisplayVal.RealValue;
                    double thisCurrentValue = displayVal.RealValue;
                    double returnVal;

                    LinkBehaviour linkingBehaviour = LinkingBehaviour;

                    // Auto is resolved on each call from the grouping: a factor-relative
                    // master/slave grouping scales proportionally, and any other grouping shifts
                    // by the difference.
                    if(linkingBehaviour == LinkBehaviour.Auto)
                    {
                        if(GenericFunction.GenericGrouping is FactorRelativeMasterSlaveGenericGrouping)
                        {
                            linkingBehaviour = LinkBehaviour.Factor;
                        }
                        else
                        {
                            linkingBehaviour = LinkBehaviour.Offset;
                        }
                    }

                    // Locked copies the linked function's new value outright and discards this
                    // knob's own value.
                    if(linkingBehaviour == LinkBehaviour.Locked)
                    {
                        returnVal = rightValue;
                    }
                    else if(linkingBehaviour == LinkBehaviour.Factor)
                    {
                        PriroraAssert.Assert(leftValue != 0);

                        // A zero previous value gives no ratio to scale by, so the current value is
                        // kept and division by zero is avoided.
                        if(leftValue == 0)
                        {
                            returnVal = thisCurrentValue;
                        }
                        else
                        {
                            // Example: the linked value moves from 2 to 4 and this knob is at 3,
                            // giving 3 * (4 / 2) = 6.
                            returnVal = thisCurrentValue * (rightValue / leftValue);
                        }
                    }
                    else // linkingBehaviour == LinkingBehaviors.Offset
                    {
                        PriroraAssert.Assert(linkingBehaviour == LinkBehaviour.Offset);
                        // Example: the same move from 2 to 4 with this knob at 3 gives 3 + (4 - 2)
                        // = 5.
                        returnVal = thisCurrentValue + (rightValue - leftValue);
                    }

                    // Without InfiniteRotation the result is not bounded here. With it, wrapping
                    // applies only when the result lies strictly outside the grouped range, so
                    // values exactly at GroupedMin or GroupedMax are kept. The value shifted by
                    // GroupedMin and the range width go to ModMathsUtils.PositiveMod, and
                    // GroupedMin is added back; for example, with a range of 0 to 10 a result of
                    // 12 becomes PositiveMod(12, 10) + 0. If GenericFunction is not a
                    // RealGenericFunction, no wrapping happens.
                    if(InfiniteRotation)
                    {
                        RealGenericFunction realGenFunc = GenericFunction as RealGenericFunction;

                        if(realGenFunc != null)
                        {
                            double groupedMin = realGenFunc.GroupedMin;
                            double groupedMax = realGenFunc.GroupedMax;

                            if(returnVal < groupedMin || returnVal > groupedMax)
                            {
                                returnVal = ModMathsUtils.PositiveMod(returnVal - groupedMin, groupedMax - groupedMin) + groupedMin;
                            }
                        }
                    }

                    returnValue = new RealValueEventArgs(returnVal);
                }
            }

            return returnValue;
        }
    }
}
