/*
 * Cycles through a set of assigner functions on each press. It finds the last function whose LED
 * shows OnHigh and presses and releases the next one in list order, wrapping to the start. Its own
 * LED only mirrors the input switch, On while pressed and Off on release, so ControlDisplayed does
 * nothing and the function is created always output valid.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class CycleSwitchesFunction : CombineSwitchesFunction
    {
        //-------------------------------------------------------------------
        public CycleSwitchesFunction(string name,
                                     AssignerRegularity regularity,
                                     int regular,
                                     int index,
                                     string[] legends,
                                     FunctionId[] functionIdsToCycle,
                                     LedColourType baseColour = LedColourType.Mono) :
             base(name, regularity, regular, index, legends, functionIdsToCycle, true, baseColour)
        {
            DoInitialUpdate();
        }

        //-------------------------------------------------------------------
        protected override void ControlDisplayed()
        {
        }

        //-------------------------------------------------------------------
        protected internal override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
            if (switchValueEventArgs != null)
            {
                // Stays 0 when no switch is OnHigh, so the first function is pressed.
                int cycledIndex = 0;

                if (switchValueEventArgs.SwitchValue == SwitchEventType.Press)
                {
                    SendToDisplays(LedValueEventArgs.On);

                    for (int controlIndex = 0; controlIndex < m_switchControls.Length; controlIndex++)
                    {
                        HelperControl currentControl = m_switchControls.GetValue(controlIndex) as HelperControl;
                        // Only OnHigh marks the current position; other non-Off states do not. If
                        // several switches match, the last one wins.
                        if (currentControl != null
                            && currentControl.PrepareData != null
                            && currentControl.PrepareData.OutputValid == OutputValidity.Valid
                            && currentControl.DisplayData != null
                            && currentControl.DisplayData.LedStatus == LedStatus.OnHigh)
                        {
                            // Example: with three functions and index 1 OnHigh, the next is 2;
                            // with index 2 OnHigh, (2 + 1) % 3 wraps to 0.
                            cycledIndex = controlIndex + 1;
                            cycledIndex %= m_switchControls.Length;
                        }
                    }

                    HelperControl newControl = m_switchControls.GetValue(cycledIndex) as HelperControl;
                    if (newControl != null)
                    {
                        // A Press followed at once by a Release gives the chosen function a full
                        // press, whatever the timing of the original release.
                        newControl.SendValueToFunction(new SwitchValueEventArgs(SwitchEventType.Press, switchValueEventArgs.SurfaceId));
                        newControl.SendValueToFunction(new SwitchValueEventArgs(SwitchEventType.Release, switchValueEventArgs.SurfaceId));
                    }
                }
                
                else if (switchValueEventArgs.SwitchValue == SwitchEventType.Release)
                {
                    // Release only turns this LED off; switch event types other than Press and
                    // Release are ignored.
                    SendToDisplays(LedValueEventArgs.Off);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
            }
        }
    }
}
