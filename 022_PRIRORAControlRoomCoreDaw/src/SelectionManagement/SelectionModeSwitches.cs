/*
 * Tracks the selection mode switches on one layer and turns key presses into a selection mode. The
 * constructor builds Normal, Record and Auto switch functions for each port in the layer. Pressed
 * keys are kept as a bit mask. Holding keys gives a temporary mode, while tapping and releasing a
 * single key latches one. The temporary mode overrides the latched mode whenever it is set, and
 * the result goes out through ModeAssignerControl. Switch LEDs are updated only when that control
 * reports a display change back. Its prepare event sets which modes are allowed, and HUI mode,
 * layer option and per-port plugin state together set the Normal switch's background colour.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
    public class SelectionModeSwitches
    {
        /// <summary>
        /// Bit mask of the SelectKeyId values whose switches are down, kept in step by
        /// SwitchFunctionOnIsCurrentlyPressedChanged.
        /// </summary>
        private readonly int m_layerIndex;
        private readonly IEnumerable<int> m_portRangeInLayer;
        private SelectKeyId m_currentPressedKeys;
        /// <summary>
        /// Mode set by a tap-release; it is used whenever no temporary mode is active.
        /// </summary>
        private SelectionMode m_latchedSelectionMode;
        /// <summary>
        /// Mode that applies while keys are held; null means the latched mode applies.
        /// </summary>
        private SelectionMode? m_tempSelectionMode;

        public SelectionModeSwitches(int layerIndex)
        {
            m_layerIndex = layerIndex;
            m_portRangeInLayer = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(m_layerIndex);

            ModeAssignerControl = new EventAssignerControl("SelectionSwitchesSelectionModeControl", AssignerRegularity.SingleNonRelative, m_layerIndex, 0);
            ModeAssignerControl.DisplayChanged += ModeAssignerControlOnDisplayChanged;
            ModeAssignerControl.PrepareChanged += ModeAssignerControlOnPrepareChanged;

            // Each port gets its own three switch functions, all sharing one press handler, so
            // presses on any port of the layer feed the same m_currentPressedKeys mask.
            foreach (int portIndex in m_portRangeInLayer)
            {
                var normalModeSwitchFunction = new SelectionModeSwitchAssignerFunction("NormalModeSwitch", AssignerRegularity.Dynamic16BitType, portIndex, 0, LedColourType.Red, SelectKeyId.Normal);
                normalModeSwitchFunction.IsCurrentlyPressedChanged += SwitchFunctionOnIsCurrentlyPressedChanged;
                SwitchFunctions.Add(normalModeSwitchFunction);

                var recordModeSwitchFunction = new SelectionModeSwitchAssignerFunction("RecordModeSwitch", AssignerRegularity.Dynamic16BitType, portIndex, 0, LedColourType.Green, SelectKeyId.Record);
                recordModeSwitchFunction.IsCurrentlyPressedChanged += SwitchFunctionOnIsCurrentlyPressedChanged;
                SwitchFunctions.Add(recordModeSwitchFunction);

                var autoModeSwitchFunction = new SelectionModeSwitchAssignerFunction("AutoModeSwitch", AssignerRegularity.Dynamic16BitType, portIndex, 0, LedColourType.Red, SelectKeyId.Auto);
                autoModeSwitchFunction.IsCurrentlyPressedChanged += SwitchFunctionOnIsCurrentlyPressedChanged;
                SwitchFunctions.Add(autoModeSwitchFunction);

                // This control is kept only by its event subscription; its Regular is the port
                // number used as the key in m_portIsPluginController.
                EventAssignerControl portIsPluginControlOnPortIndex = new EventAssignerControl("SelectionSwitchesPortIsPluginControl", AssignerRegularity.Dynamic16BitType, portIndex, 0);
                portIsPluginControlOnPortIndex.DisplayChanged += PortIsPluginControlDisplayChanged;
            }
        }

        private void PortIsPluginControlDisplayChanged(object sender, ValueEventArgs e)
        {
            var assignableControl = sender as EventAssignerControl;
            if (assignableControl != null)
            {
                var ledEvent = e as LedValueEventArgs;
                if (ledEvent != null)
                {
                    // A flashing LED on this control marks the port as a plugin controller; any
                    // other LED status clears the flag.
                    var portIsPluginController = ledEvent.LedStatus == LedStatus.Flash;
                    m_portIsPluginController[assignableControl.Regular] = portIsPluginController;
                    UpdateSwitchColours();
                }
            }
        }

        private EventAssignerControl ModeAssignerControl { get; }

        public void SetHuiModeSwitchColours(SelectionModeManager.HuiMode huiMode)
        {
            m_currentHuiMode = huiMode;
            UpdateSwitchColours();
        }

        public void SetLayerOptionSwitchColours(LayerOption layerOption)
        {
            m_currentLayerOption = layerOption;
            UpdateSwitchColours();
        }

        /// <summary>
        /// Sets only the Normal switch's base colour on each port. For HUI-based layers the colour
        /// comes from the HUI mode, and for other layers it is always Red.
        /// </summary>
        private void UpdateSwitchColours()
        {
            // Declared outside the loop, so when the HUI mode is null a port gets the colour left
            // by the previous port, or Off for the first port.
            LedColourType backgroundColour = LedColourType.Off;
            foreach (int port in m_portRangeInLayer)
            {
                if (m_currentLayerOption.IsHuiBased())
                {
                    switch (m_currentHuiMode)
                    {
                        case null:
                            break;
                        case SelectionModeManager.HuiMode.SendsPan:
                            backgroundColour = LedColourType.Red;
                            break;
                        case SelectionModeManager.HuiMode.ChannelView:
                            backgroundColour = LedColourType.RedGreen;
                            break;
                        case SelectionModeManager.HuiMode.Plugin:
                            // Ports never reported by PortIsPluginControlDisplayChanged have no
                            // dictionary entry and fall back to Red.
                            backgroundColour = m_portIsPluginController.TryGetValue(port, out bool isPluginController) && isPluginController ? LedColourType.Orange : LedColourType.Red;
                            break;
                        default: throw new InvalidOperationException("Bad SelectionModeManager.HuiMode value");
                    }
                }
                else
                {
                    backgroundColour = LedColourType.Red;
                }

                var normalFunction = SwitchFunctions.FirstOrDefault(fn => fn.KeyId == SelectKeyId.Normal && fn.Regular == port);
                normalFunction?.SetBaseColour(backgroundColour, true);
            }
        }

        /// <summary>
        /// Changes the mask only when the key's bit actually flips, so a repeated press or release
        /// notification does not evaluate the keys again.
        /// </summary>
        private void SwitchFunctionOnIsCurrentlyPressedChanged(object sender, EventArgs e)
        {
            var switchFunction = sender as SelectionModeSwitchAssignerFunction;
            if (switchFunction != null)
            {
                if (switchFunction.IsCurrentlyPressed)
                {
                    if ((m_currentPressedKeys & switchFunction.KeyId) != switchFunction.KeyId)
                    {
                        m_currentPressedKeys |= switchFunction.KeyId;
                        EvaluateKeyPress();
                    }
                }
                else
                {
                    if ((m_currentPressedKeys & switchFunction.KeyId) == switchFunction.KeyId)
                    {
                        m_currentPressedKeys &= ~switchFunction.KeyId;
                        EvaluateKeyRelease(switchFunction.KeyId, switchFunction.WasHeldBeforeRelease);
                    }
                }
            }
        }

        /// <summary>
        /// The whole mask of held keys is looked up, so a combination of held keys can map to a
        /// different mode than either key alone; a disallowed or unmapped combination leaves the
        /// modes unchanged.
        /// </summary>
        private void EvaluateKeyPress()
        {
            SelectionMode? keyDownCandidate = GetPressSelectionModeForKeyIds(m_currentPressedKeys);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(EvaluateKeyPress)} called in layer {m_layerIndex} with temp press mode {keyDownCandidate}");
            if (keyDownCandidate != null)
                SetTempMode(keyDownCandidate.Value);
        }

        private void EvaluateKeyRelease(SelectKeyId keyId, bool keyHeld)
        {
            var activeKeys = m_currentPressedKeys;
            // Adds the released key back to the mask to recover the combination held just before
            // release. For example, releasing Record while Normal is still down gives active =
            // Normal and reference = Normal | Record.
            var keyReference = activeKeys | keyId;

            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(EvaluateKeyRelease)} called in layer {m_layerIndex} pressed keys {activeKeys} previously pressed keys {keyReference}");
            var keyDownCandidate = GetPressSelectionModeForKeyIds(m_currentPressedKeys);

            // If the keys still held map to a mode, that mode stays temporary. Otherwise, a tap
            // whose previous combination names a single latching mode latches that mode; in every
            // other case the temporary mode is cleared.
            if (keyDownCandidate != null)
            {
                SetTempMode(keyDownCandidate.Value);
            }
            else
            {
                var latchingCandidate = GetLatchingSelectionModeForKeyIds(keyReference);
                if (!keyHeld && latchingCandidate != null)
                {
                    // The temporary mode is cleared directly, not through ClearTempMode, so that
                    // SetLatchedMode sends just one update.
                    m_tempSelectionMode = null;
                    SetLatchedMode(latchingCandidate.Value);
                }
                else
                {
                    ClearTempMode();
                }
            }
        }

        /// <summary>
        /// Returns null when the key mask has no press mode, or when the last prepare did not allow
        /// that mode.
        /// </summary>
        private SelectionMode? GetPressSelectionModeForKeyIds(SelectKeyId ids)
        {
            SelectionMode? candidate = ids.PressSelectionModeFromSelectionKeys();
            if (candidate == null || !SelectionModeIsAllowed(candidate.Value))
                return null;
            return candidate;
        }

        /// <summary>
        /// Uses the same allowed-modes filter as the press lookup, but with the single latching
        /// mapping.
        /// </summary>
        private SelectionMode? GetLatchingSelectionModeForKeyIds(SelectKeyId ids)
        {
            SelectionMode? candidate = ids.SingleLatchingSelectionModeFromSelectionKeys();
            if ((candidate == null) || (!SelectionModeIsAllowed(candidate.Value)))
                return null;
            return candidate;
        }

        private void SetTempMode(SelectionMode newMode)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(SetTempMode)} called with {newMode} on layer {m_layerIndex}");
            m_tempSelectionMode = newMode;
            UpdateSelectionMode();
        }

        private void ClearTempMode()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(ClearTempMode)} called on layer {m_layerIndex}");
            m_tempSelectionMode = null;
            UpdateSelectionMode();
        }

        private void SetLatchedMode(SelectionMode newMode)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(SetLatchedMode)} called with {newMode} on layer {m_layerIndex}");
            m_latchedSelectionMode = newMode;
            UpdateSelectionMode();
        }

        /// <summary>
        /// Sends the effective mode, which is the temporary mode if set and the latched mode
        /// otherwise.
        /// </summary>
        private void UpdateSelectionMode()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(UpdateSelectionMode)} called for {m_layerIndex}");

            SelectionMode topOfStack = m_tempSelectionMode ?? m_latchedSelectionMode;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(UpdateSelectionMode)} got top of stack {topOfStack} on layer {m_layerIndex}");
            ModeAssignerControl.Send(EnumValueEventArgs<SelectionMode>.GetEnumValueEventArgs(topOfStack));
        }


        /// <summary>
        /// Called from ModeAssignerControlOnDisplayChanged, so the LEDs follow the value displayed
        /// back, not the value sent.
        /// </summary>
        private void UpdateFunctionsLedStates(SelectionMode mode)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(UpdateFunctionsLedStates)} called with mode {mode} ");
            SwitchFunctions.ForEach(fn =>
            {
                fn.SetLedStateFromSelectionMode(mode);
            });
        }

        private void ModeAssignerControlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            var modeUpdate = e as EnumValueEventArgs<SelectionMode>;
            if (modeUpdate != null)
            {
                UpdateFunctionsLedStates(modeUpdate.EnumValue);
            }
        }

        /// <summary>
        /// Keeps the valid enum entries for SelectionModeIsAllowed and passes them to every switch
        /// function so each can set its own input and output validity.
        /// </summary>
        private void ModeAssignerControlOnPrepareChanged(object sender, PrepareEventArgs e)
        {
            var selectionModePrepArgs = e as EnumPrepareEventArgs<SelectionMode>;
            if (selectionModePrepArgs != null)
            {
                m_allowedModes = selectionModePrepArgs.ValidEnumEntries;
                SwitchFunctions.ForEach(fn=>
                {
                    fn.SetInputOutputValidityFromAllowableModes(m_allowedModes);
                });
            }
        }
        /// <summary>
        /// Before any prepare event has arrived, m_allowedModes is null and every mode counts as
        /// allowed.
        /// </summary>
        private bool SelectionModeIsAllowed(SelectionMode mode) =>
            m_allowedModes?.Contains(mode) ?? true;

        private List<SelectionModeSwitchAssignerFunction> SwitchFunctions { get; } = new List<SelectionModeSwitchAssignerFunction>();

        private IReadOnlyList<SelectionMode> m_allowedModes;
        private SelectionModeManager.HuiMode? m_currentHuiMode = null;
        private LayerOption m_currentLayerOption = LayerOption.None;
        /// <summary>
        /// Keyed by port number; an entry is written only when a port's plugin-control display
        /// changes.
        /// </summary>
        private readonly Dictionary<int, bool> m_portIsPluginController = new Dictionary<int, bool>();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectionModeSwitches), SourceLevels.Warning);
    }
}
