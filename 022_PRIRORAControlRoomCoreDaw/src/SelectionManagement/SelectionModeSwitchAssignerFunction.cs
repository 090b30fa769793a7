/*
 * Represents one selection key as an LED-displayed assigner function that tracks its pressed state
 * from switch input and times each press. When the state flips, WasHeldBeforeRelease is set first
 * and then IsCurrentlyPressedChanged fires, so listeners can read both. LED state and input/output
 * validity are set from outside, from the current selection mode and the allowed modes, using the
 * key-to-mode rules in SelectionKeysToModeEx.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
    public class SelectionModeSwitchAssignerFunction : AssignerFunction
    {
        private bool m_isCurrentlyPressed;

        /// <summary>
        /// A release more than this many milliseconds after the press counts as a hold.
        /// </summary>
        private const int SwitchHoldMs = 500;

        public event EventHandler IsCurrentlyPressedChanged;

        /// <summary>
        /// Tick count at the press; null while released.
        /// </summary>
        private int? m_pressedTickCount;

        /// <summary>
        /// Modes this key can trigger, fixed at construction from its key id.
        /// </summary>
        private readonly HashSet<SelectionMode> m_triggerableSelectionModes;

        public SelectionModeSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedColourType baseColour, SelectKeyId keyId)
            : base(name, regularity, regular, index, DisplayAs.Led, LedValueEventArgs.Off,
                InputValidity.InputConnected, OutputValidity.OutputConnected, DisplayUnits.Not)
        {
            KeyId = keyId;
            m_triggerableSelectionModes = new HashSet<SelectionMode>(SelectionKeysToModeEx.SelectionModesTriggeredByKey(keyId));

            SetBaseColour(baseColour);
        }

        public SelectKeyId KeyId { get; }

        public bool IsCurrentlyPressed
        {
            get => m_isCurrentlyPressed;
            private set
            {
                // A repeated value neither restarts the timer nor fires the event.
                if (value != m_isCurrentlyPressed)
                {
                    m_isCurrentlyPressed = value;

                    if (m_isCurrentlyPressed)
                    {
                        m_pressedTickCount = Environment.TickCount;
                        WasHeldBeforeRelease = false;
                    }
                    else
                    {
                        int? startingTickCount = m_pressedTickCount;
                        m_pressedTickCount = null;
                        // Example: pressed at tick 1000, released at 1600 gives 600 > 500, so
                        // held; released at 1400 gives 400, so not held.
                        WasHeldBeforeRelease =
                            startingTickCount != null &&
                            Environment.TickCount - startingTickCount > SwitchHoldMs;
                    }

                    IsCurrentlyPressedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool WasHeldBeforeRelease { get; private set; }

        public void SetLedStateFromSelectionMode(SelectionMode mode)
        {
            ValueEventArgs toDraw;
            // The latching check comes first, so a mode this key can reach both ways shows steady
            // On rather than fast flash.
            if (SelectionKeysToModeEx.SelectionModeCanBeTriggeredByLatchingSelectionKey(KeyId, mode))
            {
                toDraw = LedValueEventArgs.On;
            }
            else if (SelectionKeysToModeEx.SelectionModeCanBeTriggeredByPressedSelectionKey(KeyId, mode))
            {
                toDraw = LedValueEventArgs.FastFlash;
            }
            else
            {
                toDraw = LedValueEventArgs.Off;
            }

            SendToDisplays(toDraw);
        }

        public void SetInputOutputValidityFromAllowableModes(IEnumerable<SelectionMode> allowableModes)
        {
            // The key stays connected if any mode it triggers is allowed; for a key that triggers
            // only Record, allowed modes of just Normal disconnect both input and output.
            var anyOverlap = m_triggerableSelectionModes.Overlaps(allowableModes);
            SetInputValidity(anyOverlap ? InputValidity.InputConnected : InputValidity.InputDisconnected);
            SetOutputValidity(anyOverlap ? OutputValidity.OutputConnected : OutputValidity.OutputDisconnected, true);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Non-switch input is ignored; On and a tile's Press count as pressed, any other switch
            // value as a release.
            if (e is SwitchValueEventArgs se)
            {
                IsCurrentlyPressed = se.SwitchValue == SwitchEventType.On || se.SwitchValue == SwitchEventType.Press;
            }
        }

        public override string ToString()
        {
            return $"FunctionID:{Id} pressed:{IsCurrentlyPressed}";
        }
    }
}
