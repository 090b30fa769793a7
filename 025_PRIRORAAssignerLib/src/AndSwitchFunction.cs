/*
 * Drives one LED output that is On only when every contributing combined switch is in its wanted
 * state, and forwards switch input to all of them. The base class calls ControlDisplayed whenever
 * a helper control shows a new LED value. That call recomputes the AND, sends it to displays and
 * records it in m_combinedAndState. Input reads that recorded state to decide whether a Press
 * should be rewritten before it is forwarded.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class AndSwitchFunction : CombineSwitchesFunction
    {
        private readonly bool m_mapPressInputToOn;
        private readonly bool m_mapPressInputToOnWhenCombinedStateOff;
        /// <summary>
        /// Starts false and is first set by ControlDisplayed during DoInitialUpdate; Input reads
        /// it.
        /// </summary>
        private bool m_combinedAndState;

        //-------------------------------------------------------------------
        public AndSwitchFunction(string name,
                                 AssignerRegularity regularity,
                                 int regular,
                                 int index,
                                 string[] legends,
                                 IReadOnlyList<FunctionId> functionIdsToCombine,
                                 bool mapPressInputToOn = false,
                                 bool mapPressInputToOnWhenCombinedStateOff = false,
                                 LedColourType baseColour = LedColourType.Mono,
                                 bool outputAlwaysValid = false,
                                 bool[] desiredStates = null,
                                 bool[] switchContributesToCombinedState = null) :
             base(name, regularity, regular, index, legends, functionIdsToCombine, outputAlwaysValid, baseColour, desiredStates, switchContributesToCombinedState)
        {
            // Both flags are set before DoInitialUpdate runs the first AND evaluation, which the
            // base class's m_initComplete guard blocks until then.
            m_mapPressInputToOn = mapPressInputToOn;
            m_mapPressInputToOnWhenCombinedStateOff = mapPressInputToOnWhenCombinedStateOff;
            DoInitialUpdate();
        }

        //-------------------------------------------------------------------
        protected override void ControlDisplayed()
        {
            if (m_initComplete)
            {
                // Starts true, so a list with no contributing switch gives On; the first failing
                // switch clears it and ends the scan. Example: desiredStates {true, false} with
                // LEDs OnHigh and Off matches both, so the output is On.
                bool result = true;
                for (int controlIndex = 0; controlIndex < m_switchControls.Length; controlIndex++)
                {
                    if (SwitchContributesToCombinedState(controlIndex))
                    {
                        // A switch with no Prepare, invalid output or no LED display yet counts as
                        // failed.
                        bool controlResult = false;
                        HelperControl currentControl = m_switchControls[controlIndex];
                        if (currentControl.PrepareData != null)
                        {
                            if (currentControl.PrepareData.OutputValid == OutputValidity.Valid && currentControl.DisplayData != null)
                            {
                                // Any LED status other than Off counts as on.
                                bool controlState = currentControl.DisplayData.LedStatus != LedStatus.Off;
                                controlResult = m_desiredStates == null ? controlState : controlState == m_desiredStates[controlIndex];
                            }
                        }

                        if (!controlResult)
                        {
                            result = false;
                            break;
                        }
                    }
                }

                SendToDisplays(result ? LedValueEventArgs.On : LedValueEventArgs.Off);
                m_combinedAndState = result;
            }
        }

        //-------------------------------------------------------------------
        protected internal override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
            if (switchValueEventArgs != null)
            {
                // Example: with mapPressInputToOnWhenCombinedStateOff set and the combined output
                // Off, a Press goes on as PressAndReleaseAsOn; once the output is On the same
                // Press passes unchanged. Release and other events are never rewritten.
                SwitchValueEventArgs referenceInputEvent = (m_mapPressInputToOn || (m_mapPressInputToOnWhenCombinedStateOff && !m_combinedAndState)) && switchValueEventArgs.SwitchValue == SwitchEventType.Press ?
                                new SwitchValueEventArgs(SwitchEventType.PressAndReleaseAsOn, switchValueEventArgs.SurfaceId) : 
                                switchValueEventArgs;
                // Every helper gets the event, including ones that do not contribute to the
                // combined state.
                foreach (HelperControl helperControl in m_switchControls)
                {
                    helperControl.SendValueToFunction(referenceInputEvent);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
            }
        }
    }
}
