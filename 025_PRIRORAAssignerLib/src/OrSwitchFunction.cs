/*
 * Combines several switch functions into one LED that is On when any contributing switch is in its
 * wanted state. It routes switch input to the first, the last or all of them, depending on the
 * chosen behaviour. ControlDisplayed recomputes the OR on each helper LED update and records it in
 * m_outputState. Input can use that state to drop presses while the output is already On, and the
 * behaviour also decides whose input validity counts.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class OrSwitchFunction : CombineSwitchesFunction
    {
        public enum SwitchInputBehaviour
        {
            // Only the first switch in the list will recieve input switch events.
            InputToFirstFunction,
            // All switches in the list will recieve input switches.
            InputToAllFunctions,
            // Used by 041
            // Only the last switch in the list will receive input switch events.
            UseLast,
        }

        private readonly SwitchInputBehaviour m_inputBehaviour;
        /// <summary>
        /// When set, Press and PressAndReleaseAsOn are dropped while m_outputState is true; Release
        /// and other events still pass.
        /// </summary>
        private readonly bool m_onlyProcessPressAndOnIfOutputIsOff;
        /// <summary>
        /// Last combined result, written before it is sent to displays and read by Input.
        /// </summary>
        private bool m_outputState;

        //-------------------------------------------------------------------
        public OrSwitchFunction(string name,
                                AssignerRegularity regularity,
                                int regular,
                                int index,
                                string[] legends,
                                IReadOnlyList<FunctionId> functionIdsToCombine,
                                SwitchInputBehaviour inputBehaviour = SwitchInputBehaviour.InputToFirstFunction,
                                LedColourType baseColour = LedColourType.Mono,
                                bool outputAlwaysValid = false,
                                bool onlyProcessPressAndOnIfOutputIsOff = false,
                                bool[] desiredStates = null,
                                bool[] switchContributesToCombinedState = null) :
             base(name, regularity, regular, index, legends, functionIdsToCombine, outputAlwaysValid, baseColour, desiredStates, switchContributesToCombinedState)
        {
            // Both fields are set before DoInitialUpdate, whose ControlPrepared call reaches
            // CombinedInputValid, which reads m_inputBehaviour.
            m_inputBehaviour = inputBehaviour;
            m_onlyProcessPressAndOnIfOutputIsOff = onlyProcessPressAndOnIfOutputIsOff;
            DoInitialUpdate();
        }

        //-------------------------------------------------------------------
        protected override void ControlDisplayed()
        {
            if (m_initComplete)
            {
                // Starts false, so a list with no contributing switch gives Off; the first
                // matching switch sets it and ends the scan. Example: desiredStates {false, true}
                // with LEDs OnHigh and Off matches neither, so the output is Off.
                bool result = false;
                for (int controlIndex = 0; controlIndex < m_switchControls.Length; controlIndex++)
                {
                    if (SwitchContributesToCombinedState(controlIndex))
                    {
                        // A switch with no Prepare, invalid output or no LED display counts as not
                        // matching.
                        bool controlResult = false;
                        HelperControl currentControl = m_switchControls[controlIndex];
                        if (currentControl.PrepareData != null)
                        {
                            if (currentControl.PrepareData.OutputValid == OutputValidity.Valid && currentControl.DisplayData != null)
                            {
                                bool controlState = currentControl.DisplayData.LedStatus != LedStatus.Off;
                                controlResult = m_desiredStates == null ? controlState : controlState == m_desiredStates[controlIndex];
                            }
                        }

                        if (controlResult)
                        {
                            result = true;
                            break;
                        }
                    }
                }


                m_outputState = result;
                SendToDisplays(result ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        //-------------------------------------------------------------------
        protected override bool CombinedInputValid()
        {
            // When only the first (or, for UseLast, the last) function receives input, only its
            // input validity matters; an empty list counts as invalid.
            if (m_inputBehaviour == SwitchInputBehaviour.InputToFirstFunction || m_inputBehaviour == SwitchInputBehaviour.UseLast)
            {
                bool inputValid = false;
                if (m_switchControls.Length > 0)
                {
                    // Example: with three helpers and UseLast, only index 2 is checked; with
                    // InputToFirstFunction, only index 0.
                    HelperControl inputControl = m_switchControls[m_inputBehaviour == SwitchInputBehaviour.UseLast ? m_switchControls.Length - 1 : 0];
                    inputValid = inputControl.PrepareData != null && inputControl.PrepareData.InputValid == InputValidity.Valid;
                }

                return inputValid;
            }
            else
            {
                return base.CombinedInputValid();
            }
        }

        //-------------------------------------------------------------------
        protected internal override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
            if (switchValueEventArgs != null)
            {
                // Example: with the flag set and the output On, a Press is dropped but a Release
                // still reaches the functions; with the output Off, both pass.
                if (!m_onlyProcessPressAndOnIfOutputIsOff || (switchValueEventArgs.SwitchValue != SwitchEventType.Press && switchValueEventArgs.SwitchValue != SwitchEventType.PressAndReleaseAsOn) || !m_outputState)
                {
                    switch (m_inputBehaviour)
                    {
                        case SwitchInputBehaviour.InputToFirstFunction:
                            // With an empty list, no function gets the event.
                            if (m_switchControls.Length > 0)
                            {
                                m_switchControls[0].SendValueToFunction(switchValueEventArgs);
                            }
                            break;
                        case SwitchInputBehaviour.InputToAllFunctions:
                            foreach (HelperControl helperControl in m_switchControls)
                            {
                                helperControl.SendValueToFunction(switchValueEventArgs);
                            }
                            break;
                        case SwitchInputBehaviour.UseLast:
                            if (m_switchControls.Length > 0)
                            {
                                m_switchControls[m_switchControls.Length - 1].SendValueToFunction(switchValueEventArgs);
                            }
                            break;
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
            }
        }
    }
}
