/*
 * Extends the encoder test with numExtraLeds push-switch functions, named name.LED1, name.LED2 and
 * so on, whose LEDs a sequence of presses steps through. Test mode changes, Init and soak colours
 * are passed on to every extra function. In On mode, m_step advances once per press: a step below
 * n lights only extra LED number step, step n lights the main LED white, and step n+1 turns
 * everything off before wrapping to 0. In Blink mode, each press turns off the next extra LED,
 * then the main LED.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    public class TestEncoderAndFlagFunctionWithExtraLeds : TestEncoderAndFlagFunction
    {
        private readonly int m_numSteps;
        private int m_step;

        private readonly List<TestPushSwitchFunction> m_extraLedFunctions = new List<TestPushSwitchFunction>();

        public TestEncoderAndFlagFunctionWithExtraLeds(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            int numExtraLeds)
            : base(name, regularity, regular, index)
        {
            // With no extra LEDs, m_numSteps stays 0 and the list stays empty. Presses then
            // alternate between white (step 0) and off (step 1), then wrap.
            if (numExtraLeds < 1)
            {
                return;
            }

            m_numSteps = numExtraLeds;
            for (int i = 1; i <= numExtraLeds; i++)
            {
                var function = new TestPushSwitchFunction(name + ".LED" + i, regularity, regular, index);
                m_extraLedFunctions.Add(function);
            }
        }

        public override TileTestModeType TestMode
        {
            get
            {
                return base.TestMode;
            }
            set
            {
                // Pushes the new mode to each extra LED function so they always follow the same
                // mode as the encoder.
                base.TestMode = value;
                foreach (TestPushSwitchFunction function in m_extraLedFunctions)
                {
                    function.TestMode = value;
                }
            }
        }

        internal override void Init()
        {
            // Resets the press sequence before the base Init and the extra LEDs' Init restore
            // their mode-specific start states.
            m_step = 0;
            base.Init();
            foreach (TestPushSwitchFunction function in m_extraLedFunctions)
            {
                function.Init();
            }
        }

        protected override void HandleSwitchEvent(EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs args)
        {
            switch (args.SwitchValue)
            {
                case SwitchEventType.Activated:
                    m_pressed = true;
                    switch (TestMode)
                    {
                        case TileTestModeType.TestModeOn:
                            // m_on is true only at the white step, so a later touch release
                            // restores white there and off everywhere else.
                            m_on = m_step == m_numSteps;
                            if (m_step < m_numSteps)
                            {
                                ApplyOff();
                                for (int i = 0; i < m_extraLedFunctions.Count; i++)
                                {
                                    // Exactly one extra LED is lit, the one whose zero-based index
                                    // equals m_step.
                                    m_extraLedFunctions[i].SendArgs(m_step == i);
                                }
                            }
                            else
                            {
                                // At step n the main LED turns white and the extras go dark; at
                                // step n+1 everything is off.
                                ApplyWhiteOrOff(m_step == m_numSteps);
                                foreach (TestPushSwitchFunction function in m_extraLedFunctions)
                                {
                                    function.SendArgs(false);
                                }
                            }
                            break;
                        case TileTestModeType.TestModeBlink:
                            // Blink turns the extras off in order, then the main LED at step n;
                            // step n+1 does nothing.
                            if (m_step < m_numSteps)
                            {
                                m_extraLedFunctions[m_step].SendArgs(false);
                            }
                            else if (m_step == m_numSteps)
                            {
                                ApplyOff();
                            }
                            break;
                    }

                    m_step++;
                    // The cycle is n+2 presses long. For n = 2: step 0 lights LED1, step 1 lights
                    // LED2, step 2 turns the main LED white, step 3 turns everything off, then the
                    // next press starts again at 0.
                    if (m_step > m_numSteps+1)
                    {
                        m_step = 0;
                    }
                    break;

                case SwitchEventType.Deactivated:
                    m_pressed = false;
                    break;
            }
        }

        public override void UpdateSoakColour(LedColourType colour)
        {
            base.UpdateSoakColour(colour);
            foreach (TestPushSwitchFunction function in m_extraLedFunctions)
            {
                // Extra LEDs take the same soak colour as the main LED on every tick.
                function.UpdateSoakColour(colour);
            }
        }
    }
}
