/*
 * Runs the tile test for an encoder with a push switch and touch sense, showing the result on the
 * LED of the switch function. The constructor creates touch and switch functions whose events
 * reach HandleTouchEvent and HandleSwitchEvent, and Input receives encoder positions. These paths
 * share four fields: m_colourIndex, m_touched, m_pressed and m_on. In On mode, touching shows the
 * colour chosen by the position band, and releasing returns to white or off, which each press
 * toggles. In Blink mode, the encoder starts at the top and the LED white; a press turns it off,
 * and turning down to 0 drops validity to Unprepared.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class TestEncoderAndFlagFunction : TileTestFunction
    {
        private const double TravelMin = 0;

        /// <summary>
        /// Indexed by the truncated encoder position, so positions from 0 up to 1 give Red, from 1
        /// up to 2 give Green, and from 2 to the top give Amber.
        /// </summary>
        private static readonly LedColourType[] s_ledColours;
        private static readonly string[] s_legends;
        /// <summary>
        /// Top of travel, used both as the prepare range maximum and as the Blink start position.
        /// </summary>
        private static readonly double s_travelMax;
        /// <summary>
        /// Stored because ApplyColour sends every LED update through this function's displays.
        /// </summary>
        private readonly EventSwitchAssignerFunction m_switchFunction;
        private static readonly RealValueEventArgs s_initialArgs;

        private int m_colourIndex;
        private bool m_touched;
        /// <summary>
        /// Protected so the subclass's own HandleSwitchEvent can keep the press state that
        /// HandlePositionEvent checks.
        /// </summary>
        protected bool m_pressed;
        protected bool m_on;

        static TestEncoderAndFlagFunction()
        {
            s_ledColours = new[] { LedColourType.Red, LedColourType.Green, LedColourType.Amber };

            s_legends = new[] { "TstE", "Test Enc", "Test Encoder" };
            // 3 - 0.01 = 2.99, so (int)2.99 = 2 picks Amber and truncation never reaches 3, which
            // would index past the end of s_ledColours.
            s_travelMax = (double)s_ledColours.Length - 0.01;
            s_initialArgs = new RealValueEventArgs(0);
        }

        public TestEncoderAndFlagFunction(string name, AssignerRegularity regularity, int regular, int index = 0)
            : base(name, regularity, regular, index, DisplayAs.EncoderPlusFlag, s_initialArgs)
        {
            // ReSharper disable once ObjectCreationAsStatement
            // ReSharper disable once UnusedVariable
            EventSwitchAssignerFunction touchFunction = new EventSwitchAssignerFunction(name + ".Touch",
                regularity,
                regular,
                index,
                s_legends,
                HandleTouchEvent);

            // Both switch functions share the legends. Only this one is kept in a field; the touch
            // function above is reached only through its HandleTouchEvent callback.
            m_switchFunction = new EventSwitchAssignerFunction(name + ".Switch",
                regularity,
                regular,
                index,
                s_legends,
                HandleSwitchEvent);
        }


        internal override void Init()
        {
            // Marks input and output as needing preparation again, so the 0..2.99 range from
            // CollatePrepareData applies to the new mode.
            SetInputValidity(InputValidity.PrepareRequired);
            SetOutputValidity(OutputValidity.PrepareRequired);
            double initialPosition = 0;

            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                case TileTestModeType.TestModeSoak:
                    m_on = false;
                    initialPosition = 0;
                    break;
                case TileTestModeType.TestModeBlink:
                    m_on = true;
                    // Blink starts at 2.99, so m_colourIndex becomes 2 and the LED starts white;
                    // the test then waits for the encoder to be turned down to 0.
                    initialPosition = s_travelMax;
                    break;
            }

            // Truncation gives 0 for the On and Soak start position and 2 for the Blink start
            // position.
            m_colourIndex = (int)initialPosition;
            ApplyWhiteOrOff(m_on);
            // Give displays a meaningful position text
            SendToDisplays(new RealValueEventArgs(initialPosition));
        }

        protected internal override void Input(ValueEventArgs e)
        {
            {
                var value = e as RealValueEventArgs;
                if (value != null)
                {
                    HandlePositionEvent(value);
                    SendToDisplays(value);
                }
            }
        }

        private void HandlePositionEvent(RealValueEventArgs args)
        {
            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                    int position = (int)args.RealValue;
                    // Movement inside the same integer band changes nothing, so the method returns
                    // before tracing or touching the LED.
                    if (position == m_colourIndex)
                    {
                        return;
                    }

                    s_testModeTrace.TraceEvent(
                        System.Diagnostics.TraceEventType.Information,
                        $"TestEncoderAndFlagFunction: Set position of {Name} to {position} in {TestMode}");
                    m_colourIndex = position;
                    // touched and not pressed gives us the available LEDs to set so don't do it if the touch's LED is in use
                    if (m_touched && !m_pressed)
                    {
                        ApplyCurrentColourIndexColour();
                    }
                    break;
                case TileTestModeType.TestModeBlink:
                    // Any position at or below 0 in Blink drops both validities to Unprepared;
                    // positions above 0 are ignored.
                    if (args.RealValue <= 0)
                    {
                        s_testModeTrace.TraceEvent(
                            System.Diagnostics.TraceEventType.Information,
                            $"TestEncoderAndFlagFunction: Position of {Name} now at {0} in {TestMode}");
                        SetInputValidity(InputValidity.Unprepared);
                        SetOutputValidity(OutputValidity.Unprepared);
                    }
                    break;

            }
        }

        private void HandleTouchEvent(EventSwitchAssignerFunction function, SwitchValueEventArgs args)
        {
            // Touch only changes the LED in On mode; Blink and Soak ignore it.
            if (TestMode != TileTestModeType.TestModeOn)
            {
                return;
            }

            switch (args.SwitchValue)
            {
                case SwitchEventType.Activated:
                    m_touched = true;
                    // Shows the colour of the current position band for as long as the touch
                    // lasts.
                    ApplyCurrentColourIndexColour();
                    break;

                case SwitchEventType.Deactivated:
                    m_touched = false;
                    // Releasing the touch restores the white-or-off state that the switch last
                    // set.
                    ApplyWhiteOrOff(m_on);
                    break;
            }
        }

        protected virtual void HandleSwitchEvent(EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs args)
        {
            switch (args.SwitchValue)
            {
                case SwitchEventType.Activated:
                    m_pressed = true;
                    switch (TestMode)
                    {
                        case TileTestModeType.TestModeOn:
                            // Each press toggles white and off. The new state is shown even while
                            // touched, and it replaces the position colour until the next position
                            // change or touch.
                            m_on = !m_on;
                            ApplyWhiteOrOff(m_on);
                            break;
                        case TileTestModeType.TestModeBlink:
                            // In Blink, a press turns the LED off without changing m_on.
                            ApplyOff();
                            break;
                        case TileTestModeType.TestModeSoak:
                            break;
                    }
                    break;

                case SwitchEventType.Deactivated:
                    m_pressed = false;
                    break;
            }
        }

        protected void ApplyWhiteOrOff(bool white)
        {
            ApplyColour(white ? LedColourType.White : LedColourType.Off);
        }

        protected void ApplyOff()
        {
            ApplyColour(LedColourType.Off);
        }

        private void ApplyCurrentColourIndexColour()
        {
            ApplyColour(s_ledColours[m_colourIndex]);
        }

        private void ApplyColour(LedColourType colour)
        {
            // Off is sent with LedStatus.On, and every real colour is sent with LedStatus.Flash.
            // The same colour also becomes this function's base colour.
            LedStatus status = colour == LedColourType.Off ? LedStatus.On : LedStatus.Flash;
            m_switchFunction.SendToDisplays(LedValueEventArgs.Create(status, colour));
            SetBaseColour(colour);
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new RealPrepareEventArgs();
            }
            // ReSharper disable InvertIf
            RealPrepareEventArgs myTypedPrepareData = PrepareData as RealPrepareEventArgs;
            PriroraAssert.Assert(myTypedPrepareData != null, "TestEncoderAndFlagFunction prepare data is null.");

            // Travel and scaled ranges are both 0..2.99, so scaled positions equal raw positions
            // and truncate straight to colour indexes.
            myTypedPrepareData.TravelMin = myTypedPrepareData.ScaledMin = TravelMin;
            myTypedPrepareData.TravelMax = myTypedPrepareData.ScaledMax = s_travelMax;
            // ReSharper restore InvertIf
            base.CollatePrepareData();
        }
        public override void UpdateSoakColour(LedColourType colour)
        {
            // The soak colour comes from the test mode's timer and replaces whatever the encoder
            // state showed.
            ApplyColour(colour);

            // Send to normalise the displays
            SendToDisplays(new RealValueEventArgs(s_travelMax));
        }
    }
}
