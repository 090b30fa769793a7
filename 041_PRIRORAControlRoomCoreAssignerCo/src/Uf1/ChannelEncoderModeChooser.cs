/*
 * Lets a user pick a channel encoder mode in two steps: scrolling moves a candidate through the
 * allowed modes and shows it on a read-only enum function, and pressing the switch commits that
 * candidate to the mode function that holds the active mode. The scroller and the switch run
 * through their own assigner functions, and this class links them with its two handlers. The
 * candidate position is kept as an integer index into the enum, cast back to a mode on each step.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    using AssignerLib;
    using ControlRoomCore.AssignerConfig.Functions;
    using NetworkTypes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UtilsLib;

    public class ChannelEncoderModeChooser
    {
        /// <summary>
        /// When validEntries is null every mode is allowed; otherwise initialMode must be one of
        /// the given entries.
        /// </summary>
        public ChannelEncoderModeChooser(string name, AssignerRegularity regularity, int layer,
            IReadOnlyList<ChannelEncoderMode> validEntries = null, ChannelEncoderMode initialMode = ChannelEncoderMode.Channel)
        {
            if (validEntries == null)
            {
                m_validEntries = Enum.GetValues(typeof(ChannelEncoderMode)).Cast<ChannelEncoderMode>().ToHashSet();
            }
            else
            {
                m_validEntries = validEntries.ToHashSet();
                PriroraAssert.Assert(validEntries.Contains(initialMode));
            }
            // Receives the caller's validEntries list as given, which is null when every mode is
            // allowed, rather than the hash set built above.
            m_currentActiveModeFunc = new ChannelEncoderModeFunction(new FunctionId(name, regularity, layer, 0),validEntries, initialMode);

            m_modesScrollerFunc = new EventScrollAssignerFunction(new FunctionId(name +".ListScroller", regularity, layer, 0), DisplayAs.ScrollingList, new[] { "CEMS", "Channel Modes Scroll" });
            m_modesScrollerFunc.Scrolled += ModesScrollerScrolled;

            // The starting scroll position is the initial mode's numeric value, so scrolling
            // starts from the mode that is active.
            m_currentlySelectedIndex = (int) initialMode;

            m_selectedModeListIndexFunc = new ReadonlyEnumAssignerFunction<ChannelEncoderMode>(name + ".CurListPos", regularity, layer, 0, initialMode);
            // Not kept in a field; it reaches this class only through its SwitchEventAction
            // callback.
            new ChooserModeSwitchFunction(name + ".Switch", regularity, layer, 0, new[] { "ENCS", "Channel Encoder Select" }, SwitchEventAction);
        }

        /******************************* private implementation **************************/

        private void SwitchEventAction(EventSwitchAssignerFunction sender, SwitchValueEventArgs arg)
        {
            if (sender is ChooserModeSwitchFunction choosModeSwitchFunction)
            {
                // Only a press or a toggle can commit a mode. Explicit On or Off events never do.
                if ((arg.SwitchValue == SwitchEventType.Pressed) || (arg.SwitchValue == SwitchEventType.Toggled))
                {
                    // IsOn has already been updated by the time this runs, so an off state here
                    // means the press just ended a choosing session. The candidate last shown on
                    // the read-only function becomes the active mode.
                    if (!choosModeSwitchFunction.IsOn)
                    {
                        // switched off so set new cem mode
                        if (m_selectedModeListIndexFunc.LastDisplayedValue is EnumValueEventArgs<ChannelEncoderMode> channelEncoderModeValue)
                            m_currentActiveModeFunc.SetValue(EnumValueEventArgs<ChannelEncoderMode>.GetEnumValueEventArgs(channelEncoderModeValue.EnumValue));
                    }
                }
            }
        }

        /// <summary>
        /// Each event moves exactly one allowed mode up or down, whatever the size of ScrollValue;
        /// a positive value moves up, and zero or a negative value moves down.
        /// </summary>
        private void ModesScrollerScrolled(object sender, ScrollValueEventArgs e)
        {
            bool selectionChanged = false;
            if (e.ScrollValue > 0)
            {
                // Skips modes that are not allowed. For example, with four modes where only 0 and
                // 2 are allowed and the index at 0, one scroll up tries 1, rejects it, then sends
                // 2.
                while (!selectionChanged)
                {
                    if (m_currentlySelectedIndex + 1 < Enum.GetNames(typeof(ChannelEncoderMode)).Length)
                    {
                        ++m_currentlySelectedIndex;
                        var cem = (ChannelEncoderMode)m_currentlySelectedIndex;

                        if (m_validEntries.Contains(cem))
                        {
                            m_selectedModeListIndexFunc.SendEnumValueToDisplays(cem);
                            selectionChanged = true;
                        }
                    }
                    else
                    {
                        // No allowed mode remains above, so the loop ends and nothing new is sent
                        // to the displays.
                        selectionChanged = true;
                    }
                }
            }
            else
            {
                while (!selectionChanged)
                {
                    if (m_currentlySelectedIndex - 1 >= 0)
                    {
                        --m_currentlySelectedIndex;
                        var cem = (ChannelEncoderMode)m_currentlySelectedIndex;

                        if (m_validEntries.Contains(cem))
                        {
                            m_selectedModeListIndexFunc.SendEnumValueToDisplays(cem);
                            selectionChanged = true;
                        }
                    }
                    else
                    {
                        selectionChanged = true;
                    }
                }
            }
        }

        private class ChooserModeSwitchFunction : EventSwitchAssignerFunction
        {
            /// <summary>
            /// Passes LedStatus.Flashing to the base class along with the caller's legends and
            /// callback.
            /// </summary>
            public ChooserModeSwitchFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
                : base(name, regularity, regular, index, legends, inputAction, LedStatus.Flashing)
            { }

            public bool IsOn { get; private set; }

            /// <summary>
            /// Tracks its own on state: Pressed flips it, On and Off set it. The LED is updated
            /// before base.Input runs.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs switchValueEvent)
                {
                    if (switchValueEvent.SwitchValue == SwitchEventType.Pressed)
                    {
                        IsOn = !IsOn;
                    }
                    else if (switchValueEvent.SwitchValue == SwitchEventType.On)
                    {
                        IsOn = true;
                    }
                    else if (switchValueEvent.SwitchValue == SwitchEventType.Off)
                    {
                        IsOn = false;
                    }
                    SendToDisplays(IsOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
                    base.Input(e);
                }
            }
        }

        private readonly ChannelEncoderModeFunction m_currentActiveModeFunc;
        private readonly EventScrollAssignerFunction m_modesScrollerFunc;
        private readonly ReadonlyEnumAssignerFunction<ChannelEncoderMode> m_selectedModeListIndexFunc;
        /// <summary>
        /// Set of allowed modes, checked on every scroll step.
        /// </summary>
        private readonly HashSet<ChannelEncoderMode> m_validEntries;
        /// <summary>
        /// Numeric value of the candidate mode, moved one step at a time by the scroll handler.
        /// </summary>
        private int m_currentlySelectedIndex;
    }
}
