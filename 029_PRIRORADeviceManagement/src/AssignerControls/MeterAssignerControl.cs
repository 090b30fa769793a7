/*
 * Base for controls that drive tile meters through one or more TileMeterDriver legs. Prepare picks
 * between meter mode, where MeterPrepareEventArgs gives per-leg bar formats and drivers update
 * continuously, and other modes, where a real prepare builds a 0 to 1 law. Display turns int,
 * segment-count or real values into a segment count sent to every leg, or into a fraction that
 * fills the legs in order. Each instance is registered with the meter manager in its constructor.
 * Subclasses supply UpdateLevel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public abstract class MeterAssignerControl : AssignerControl
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MeterAssignerControl), SourceLevels.Warning);

        protected OutputValidity m_outputValidity;
        protected MeterOverloadDisplayMode m_meterOverloadDisplayMode;
        /// <summary>
        /// Holds one slot per leg; a slot is null when Prepare supplied no bar info for that leg.
        /// </summary>
        protected MeterFormatConverter.SingleMeterBarInfo[] m_meterBarInfos;
        protected readonly IReadOnlyList<TileMeterDriver> m_meterDrivers;
        private readonly bool m_useLargestPossibleFormat;
        private ILaw m_testModeLaw;
        private DisplayAs m_displayAs;

        public abstract void UpdateLevel();

        protected int NumTileMeterLegs => m_meterDrivers.Count;

        protected MeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileMeterDriver meterDriver)
            : this(name, regularity, regular, index, new[] { meterDriver }, false)
        {
        }

        protected MeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<TileMeterDriver> meterDrivers,
                                       bool useLargestPossibleFormat = false)
            : base(name, regularity, regular, index)
        {
            // Every leg count below comes from this list, so it must hold at least one driver.
            PriroraAssert.Assert(meterDrivers != null && meterDrivers.Count > 0, "MeterAssignerControl(): At least one TileMeterDriver must be specified.");

            PriroraDeviceMeterManager.Instance.AddMeter(this);
            m_useLargestPossibleFormat = useLargestPossibleFormat;
            m_outputValidity = OutputValidity.Invalid;
            m_meterDrivers = meterDrivers;
            m_meterBarInfos = new MeterFormatConverter.SingleMeterBarInfo[m_meterDrivers.Count];
        }

        public bool BallisticsAlreadyDone { get; private set; }
        protected bool ValuesAlreadydB { get; private set; }
        protected bool ManualMeterDisplayMode { get; private set; }

        public override void Prepare(PrepareEventArgs e)
        {
            m_outputValidity = e.OutputValid;
            m_displayAs = e.DisplayAs;
            m_testModeLaw = null;
            // Manual mode applies to valid, non-headroom prepares, but it is reset to false for
            // meter prepares just below.
            ManualMeterDisplayMode = e.DisplayAs != DisplayAs.MeterHeadroom && e.OutputValid == OutputValidity.Valid;
            IReadOnlyList<MeterFormatConverter.SingleMeterBarInfo> meterBarInfos;

            if (e is MeterPrepareEventArgs meterPrepare)
            {
                ManualMeterDisplayMode = false;
                m_meterOverloadDisplayMode = meterPrepare.MeterOverloadDisplayMode;
                BallisticsAlreadyDone = meterPrepare.BallisticsAlreadyApplied;
                ValuesAlreadydB = meterPrepare.ValuesAlreadydB;

                // A meter prepare with no sources leaves every leg without bar info.
                meterBarInfos = meterPrepare.NumMeterSources != 0 ? MeterFormatConverter.ProcessPrepareData(NumTileMeterLegs, meterPrepare, m_useLargestPossibleFormat) :
                    Array.Empty<MeterFormatConverter.SingleMeterBarInfo>();
            }
            else
            {
                meterBarInfos = Array.Empty<MeterFormatConverter.SingleMeterBarInfo>();
                if (e is RealPrepareEventArgs rpe)
                {
                    const double travelMax = 1, travelMin = 0, slewUpMaxMinDeltaPerSecond = 0.25;
                    const bool inverse = false;
                    // A 0 to 1 control range lets Display pass a real value through the law and
                    // get a fill fraction.
                    m_testModeLaw = LawBuilder.MakeMeALaw(rpe, travelMax, travelMin, slewUpMaxMinDeltaPerSecond, inverse);
                }
            }

            // For example, three legs with two bar infos leave the third leg null.
            for (var i = 0; i < NumTileMeterLegs; i++)
                m_meterBarInfos[i] = i < meterBarInfos.Count ? meterBarInfos[i] : null;

            foreach (TileMeterDriver curMeterDriver in m_meterDrivers)
            {
                // Manual mode updates drivers sporadically; all other prepares update
                // continuously.
                curMeterDriver.ConfigureForUpdateMode(ManualMeterDisplayMode ? TileMeterDriver.TileMeterUpdateMode.Sporadic : TileMeterDriver.TileMeterUpdateMode.Continuous);
                switch (e.DisplayAs)
                {
                    case DisplayAs.ReductionMeter:
                        curMeterDriver.DisplayTestColour(e.BaseColour);
                        break;
                    default:
                        curMeterDriver.DisplayTestColour(LedColourType.Colour0);
                        break;
                }
            }
        }

        private static int GetTestModeNumSegments(TileMeterDriver tileMeterDriver)
        {
            // Drivers that do not report a segment count are treated as having 14 segments.
            return (tileMeterDriver as IDrivesSegmentedMeter)?.NumSegments ?? 14;
        }

        public override void Display(ValueEventArgs e)
        {
            int totalSegmentCount = m_meterDrivers.Sum(curMeterDriver => GetTestModeNumSegments(curMeterDriver));
            double? level = null;
            double? numSegments = null;

            switch (e)
            {
                case IntValueEventArgs intValue:
                    // An int value is a segment count over all legs. For example, 21 of 28 total
                    // segments gives 0.75.
                    level = (double)intValue.IntValue / totalSegmentCount;
                    break;
                case RealValueEventArgs realValue:
                    if (m_displayAs == DisplayAs.MeterSegments)
                        numSegments = realValue.RealValue;
                    else if (m_testModeLaw != null)
                        level = m_testModeLaw.FunctionToControl(realValue.RealValue);
                    else
                        s_trace.TraceEvent(TraceEventType.Error, "Display called with Real value, but no test mode law has been built");
                    break;
                default:
                    // A plain ValueEventArgs is ignored without logging, while derived types that
                    // are not handled are logged.
                    if (e.GetType() != typeof(ValueEventArgs))
                        s_trace.TraceEvent(TraceEventType.Error, "Display called with unsupported value {0}", e);
                    break;
            }

            // The segment count goes unchanged to every leg.
            if (numSegments != null)
            {
                foreach (TileMeterDriver curMeterDriver in m_meterDrivers)
                    curMeterDriver.SendLevel(numSegments.Value);
            }

            if (level != null)
            {
                // Legs are filled in order, each taking its share of the total. For example, with
                // two legs of 14 segments, level 0.75 gives the first leg 1, leaving 0.25, and the
                // second leg 0.25 / 0.5 = 0.5. A level of 0 or below gives 0 everywhere. Above 1,
                // every leg is full and the excess is dropped.
                var remainingLevel = level.Value;
                foreach (TileMeterDriver curMeterDriver in m_meterDrivers)
                {
                    double segmentLevel;
                    if (remainingLevel <= 0)
                    {
                        segmentLevel = 0;
                    }
                    else
                    {
                        var proportionOfTotalSegments = (double)GetTestModeNumSegments(curMeterDriver) / totalSegmentCount;
                        // When the share exactly equals what remains, the else branch still gives
                        // exactly 1 and sets the remainder to 0.
                        if (proportionOfTotalSegments < remainingLevel)
                        {
                            segmentLevel = 1;
                            remainingLevel -= proportionOfTotalSegments;
                        }
                        else
                        {
                            segmentLevel = remainingLevel / proportionOfTotalSegments;
                            remainingLevel = 0;
                        }
                    }

                    curMeterDriver.DisplayTestModeFraction(segmentLevel);
                }
            }
        }
    }
}
