/*
 * Runs the tile test for a fader: its position lights a chain of meter sections and drives a
 * percentage readout. The constructor creates one meter function per section and a read-only
 * percentage function. In On and Blink modes, Input turns positions into m_ledsOn, and LightMeters
 * fills the sections in order. Touch events set m_touched, which decides whether meters and
 * percentage show anything. In Blink, the fader starts full and only downward movement counts,
 * until reaching 0 drops validity to Unprepared. In Soak, each UpdateSoakColour tick counts toward
 * SoakMoveCount and then moves the fader to the next fixed fraction.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement
{
    public class TestFaderAndMetersFunction : TileTestFunction
    {
        /// <summary>
        /// An output-only meter; any value sent to it is traced as an error and otherwise ignored.
        /// </summary>
        protected class MeterTestFunction : AssignerFunction
        {
            public MeterTestFunction(string name, AssignerRegularity regularity, int regular, int index)
                : base(name, regularity, regular, index, DisplayAs.MasterAudioMeter, new IntValueEventArgs(0))
            {
            }

            protected internal override void Input(ValueEventArgs e)
            {
                TileTestFunction.s_trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    "MeterTestFunc.Input {0} got unexpected value {1}",
                    Id.Name,
                    e);
            }
        }
        /// <summary>
        /// Keyed by section name. Dictionary.Add throws ArgumentException if two sections share a
        /// name.
        /// </summary>
        private readonly Dictionary<string, MeterTestFunction> m_meterTestFuncs = new Dictionary<string, MeterTestFunction>();
        private readonly TestModeMeterCollection m_meterSectionsCollection;
        /// <summary>
        /// Never below 1, so the divisions in the percentage and travel multiplier calculations
        /// cannot be by zero.
        /// </summary>
        protected readonly int m_numTotalSegments;
        private readonly double m_travelMultiplier;
        protected int m_ledsOn;
        private readonly ReadonlyRealAssignerFunction m_faderPercentageFunction;
        /// <summary>
        /// The last percentage shown. It is kept while untouched, so touching again restores it.
        /// </summary>
        private double m_percentageValue;

        private static readonly double[] s_soakFaderPositions;
        private static int s_soakMoveCount;

        protected int m_soakCount;
        private int m_soakPositionStep;

        protected bool m_touched;

        static TestFaderAndMetersFunction()
        {
            // Fractions of full travel, visited in this order and wrapping: 0, half, full, one
            // third, two thirds.
            s_soakFaderPositions = new[] { 0, 0.5, 1d, 1d/3, 2d/3 };
            s_soakMoveCount = 60;
        }

        public static int SoakMoveCount
        {
            get { return s_soakMoveCount; }
            // A negative count is stored as its absolute value. Math.Abs throws OverflowException
            // for Int32.MinValue.
            set { s_soakMoveCount = Math.Abs(value); }
        }

        private readonly bool m_hasTouchSense;

        private IReadOnlyList<TestModeMeterCollection.MeterControlInfo> Sections
        {
            get { return m_meterSectionsCollection.MeterControlInfos; }
        }

        public TestFaderAndMetersFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index = 0,
            TestModeMeterCollection meterSections = null,
            bool hasTouchSense = true)
            : base(name, regularity, regular, index, DisplayAs.EncoderPlusFlag, null)
        {
            // Without a supplied collection, an empty default collection is used, which creates no
            // meter functions.
            m_meterSectionsCollection = meterSections ?? new TestModeMeterCollection();
            m_hasTouchSense = hasTouchSense;
            foreach (TestModeMeterCollection.MeterControlInfo section in Sections)
            {
                MeterTestFunction function = new MeterTestFunction(name + "." + section.Name, regularity, regular, index);
                m_meterTestFuncs.Add(section.Name, function);
            }

            m_numTotalSegments = m_meterSectionsCollection.TotalSegments;
            if (m_numTotalSegments == 0)
            {
                m_numTotalSegments = 1;
            }

            // The multiplier is 25 / segments, capped at 1. For example, 50 segments give 0.5,
            // while 10 segments give 2.5, which is capped to 1.
            m_travelMultiplier = Math.Min(25d / m_numTotalSegments, 1);
            // Reports the fader as 0..100 percent, starting at 0.
            m_faderPercentageFunction = new ReadonlyRealAssignerFunction(name + ".Percentage", regularity, regular, index, DisplayAs.PercentageValue, 0, 0, 100, new[] { "Test", "TestFaderPercent"});
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Off and Soak ignore every input.
            if (TestMode != TileTestModeType.TestModeOn && TestMode != TileTestModeType.TestModeBlink)
            {
                return;
            }

            // Non-position events matter only if they are switch events. In On mode they set the
            // touch state; in Blink, m_touched stays true, so they only refresh the outputs.
            if (!(e is RealValueEventArgs value))
            {
                var value1 = e as SwitchValueEventArgs;
                if (value1 == null)
                {
                    return;
                }

                if (TestMode == TileTestModeType.TestModeOn)
                {
                    m_touched = value1.SwitchValue == SwitchEventType.Activated;
                }

                LightMeters();
                UpdatePercentageFunction();
                return;
            }

            int metersLit = value.RealValueAsInt;
            // Scales the position to percent of total segments, for example position 10 of 20
            // segments gives 50.
            double percentageValue = 100 * value.RealValue / m_numTotalSegments;
            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                    // only change state when it has really changed
                    if (m_ledsOn != metersLit)
                    {
                        m_ledsOn = metersLit;
                        LightMeters();
                    }
                    // The fader's own LED is white only above 99 percent, so only the very top of
                    // travel lights it.
                    SetBaseColour(percentageValue > 99 ? LedColourType.White : LedColourType.Off);
                    UpdatePercentageFunction(percentageValue);
                    break;

                case TileTestModeType.TestModeBlink:
                    // Blink only lowers the lit count, so pushing the fader back up does not
                    // relight meters.
                    if (metersLit < m_ledsOn)
                    {
                        m_ledsOn = metersLit;
                        LightMeters();
                    }

                    // The percentage also only falls in Blink. Once it is exactly 0, validity
                    // drops to Unprepared and the percentage LED goes off.
                    if (percentageValue < m_percentageValue)
                    {
                        UpdatePercentageFunction(percentageValue);

                        if (m_percentageValue == 0)
                        {
                            SetInputValidity(InputValidity.Unprepared);
                            SetOutputValidity(OutputValidity.Unprepared);
                            m_faderPercentageFunction.SetBaseColour(LedColourType.Off);
                        }
                    }
                    break;
            }

            // The position is echoed to displays in both modes, whatever the state checks above
            // decided.
            SendToDisplays(value);
        }

        protected void LightMeters()
        {
            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                case TileTestModeType.TestModeBlink:
                    if (m_touched)
                    {
                        // Fills sections in order, then subtracts each section's size. With
                        // sections of 10 and 8 and 14 LEDs on, the first gets 10 and the second 4;
                        // with 5 LEDs on, they get 5 and 0.
                        int ledsToLight = m_ledsOn;
                        foreach (TestModeMeterCollection.MeterControlInfo section in Sections)
                        {
                            IntValueEventArgs ledsToSend;
                            if (ledsToLight >= section.NumSegments)
                            {
                                ledsToSend = new IntValueEventArgs(section.NumSegments);
                            }
                            else if (ledsToLight <= 0)
                            {
                                ledsToSend = new IntValueEventArgs(0);
                            }
                            else
                            {
                                ledsToSend = new IntValueEventArgs(ledsToLight);
                            }
                            m_meterTestFuncs[section.Name].SendToDisplays(ledsToSend);
                            ledsToLight -= section.NumSegments;
                        }
                    }
                    else
                    {
                        // Untouched, every section is sent 0.
                        foreach (TestModeMeterCollection.MeterControlInfo section in Sections)
                        {
                            IntValueEventArgs ledsToSend = new IntValueEventArgs(0);
                            m_meterTestFuncs[section.Name].SendToDisplays(ledsToSend);
                        }
                    }
                    break;

                case TileTestModeType.TestModeSoak:
                    // In soak, the meters are dark at the full-travel position and fully lit at
                    // every other position.
                    if (s_soakFaderPositions[m_soakPositionStep] == 1)
                    {
                        foreach (TestModeMeterCollection.MeterControlInfo section in Sections)
                        {
                            IntValueEventArgs ledsToSend = new IntValueEventArgs(0);
                            m_meterTestFuncs[section.Name].SendToDisplays(ledsToSend);
                        }
                    }
                    else
                    {
                        foreach (TestModeMeterCollection.MeterControlInfo section in Sections)
                        {
                            IntValueEventArgs ledsToSend = new IntValueEventArgs(section.NumSegments);
                            m_meterTestFuncs[section.Name].SendToDisplays(ledsToSend);
                        }
                    }
                    break;
            }
        }



        private void UpdatePercentageFunction(double? percentageValue = null)
        {
            if (percentageValue.HasValue)
                m_percentageValue = percentageValue.Value;
            // While untouched, the percentage shows 0 and its LED is off, but m_percentageValue
            // keeps the real value.
            m_faderPercentageFunction.SendValue(m_touched ? m_percentageValue : 0);
            m_faderPercentageFunction.SetBaseColour(m_touched ? LedColourType.White : LedColourType.Off);
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new RealPrepareEventArgs();
            }
            var myTypedPrepareData = PrepareData as RealPrepareEventArgs;

            myTypedPrepareData.TravelMin = myTypedPrepareData.ScaledMin = 0;
            // Travel and scaled ranges are both 0..segments, so one unit of position is one meter
            // LED.
            myTypedPrepareData.TravelMax = myTypedPrepareData.ScaledMax = m_numTotalSegments;

            myTypedPrepareData.TravelMultiplier = m_travelMultiplier;

            base.CollatePrepareData();
        }

        internal override void Init()
        {
            // Sets every LED white first; On mode then turns only the fader's own LED off.
            SetBaseColours(LedColourType.White);
            SetInputValidity(InputValidity.PrepareRequired);
            SetOutputValidity(OutputValidity.PrepareRequired);

            if (TestMode == TileTestModeType.TestModeOn)
            {
                SetBaseColour(LedColourType.Off);
            }

            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                case TileTestModeType.TestModeSoak:
                    m_ledsOn = 0;
                    m_soakCount = 0;
                    m_soakPositionStep = 0;
                    // Touch gates the display only in On mode with touch sense. Soak, and faders
                    // without touch sense, count as always touched.
                    m_touched = !m_hasTouchSense || TestMode != TileTestModeType.TestModeOn;
                    LightMeters();
                    // Prepares again only after m_ledsOn, the soak counters and m_touched are set
                    // for the new mode.
                    PrepareAgain();
                    // Give displays a meaningful travel text
                    SendToDisplays(new RealValueEventArgs(0));
                    break;

                case TileTestModeType.TestModeBlink:
                    // Blink starts with every segment lit and the fader at the top, ready to be
                    // pulled down.
                    m_ledsOn = m_numTotalSegments;
                    m_touched = true;
                    LightMeters();
                    PrepareAgain();
                    // Give displays a meaningful travel text
                    SendToDisplays(new RealValueEventArgs(m_numTotalSegments));
                    break;
            }

            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                    // On starts the percentage at 0; Blink and Soak start it at 100.
                    UpdatePercentageFunction(0);
                    break;

                case TileTestModeType.TestModeBlink:
                case TileTestModeType.TestModeSoak:
                    UpdatePercentageFunction(100);
                    break;
            }
        }

        /// <summary>
        /// Creates the shared function that lets the soak move count be set and displayed. The
        /// object is not stored here.
        /// </summary>
        public static void CreateSoakModeFaderMoveCountFunction()
        {
            // ReSharper disable once ObjectCreationAsStatement
            // ReSharper disable once UnusedVariable
            SoakModeFaderMoveCount function = new SoakModeFaderMoveCount(
                "SoakModeFaderMoveCount",
                AssignerRegularity.NotSet,
                0,
                0);
        }


        protected class SoakModeFaderMoveCount : IntAssignerFunction
        {
            public SoakModeFaderMoveCount(string name, AssignerRegularity regularity, int regular, int index)
                : base(
                name,
                regularity,
                regular,
                index,
                DisplayAs.TotalValue,
                new IntValueEventArgs(SoakMoveCount),
                Int32.MinValue,
                Int32.MaxValue)
            {
            }

            protected override void IntInput(IntValueEventArgs e)
            {
                // Goes through SoakMoveCount, so a negative input is stored and displayed as its
                // absolute value.
                SoakMoveCount = e.IntValue;
                SendToDisplays(new IntValueEventArgs(SoakMoveCount));
            }
        }

        public override void UpdateSoakColour(LedColourType colour)
        {
            // Counts soak ticks. With a SoakMoveCount of 60 the fader moves on every 60th tick;
            // with 0 or 1 it moves on every tick.
            m_soakCount++;
            if (m_soakCount >= SoakMoveCount)
            {
                // Init sets the step to 0, so the first move goes to 0.5 of travel; after two
                // thirds the sequence wraps back to 0.
                m_soakPositionStep = (m_soakPositionStep+1) % s_soakFaderPositions.Length;
                SendToDisplays(new RealValueEventArgs(m_numTotalSegments * s_soakFaderPositions[m_soakPositionStep]));
                LightMeters();
                m_soakCount = 0;
            }
            // Every tick recolours the fader, all meters and the percentage LED, whether or not
            // the fader moved.
            SetBaseColours(colour);
        }

        private void SetBaseColours(LedColourType colour)
        {
            SetBaseColour(colour);
            foreach (MeterTestFunction meterTestFunction in m_meterTestFuncs.Values)
            {
                meterTestFunction.SetBaseColour(colour);
            }
            m_faderPercentageFunction.SetBaseColour(colour);
        }
    }
}
