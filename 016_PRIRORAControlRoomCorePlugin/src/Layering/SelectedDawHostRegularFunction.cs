using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering {
    /// <summary>
    /// Represents an Assigner function that is intended for the user to select which DawHost is active (which plugins
    /// will be viewed) on a CRPM encoder. Scrolling moves the highlighted DawHost; pressing the button actioning
    /// "PressToSelectDawHost" toggles the selection mode of this <see cref="SelectedDawHostRegularFunction"/>, and
    /// leaving that mode selects the highlighted DawHost if it is active.
    /// </summary>
    public class SelectedDawHostRegularFunction : DisableableAssignerFunction {

        /// <summary>
        /// Host indices are 1-based, so initialValue must lie in 1..maxValue or the LED lookup
        /// below goes out of range.
        /// </summary>
        public SelectedDawHostRegularFunction(
            string name,
            AssignerRegularity regularity, int regular, int index,
            int initialValue,
            int maxValue,
            LedColourType baseColour = LedColourType.NotSet,
            string[] legends = null)
            : base(name, regularity, regular, index,
                  DisplayAs.Scroll, new IntValueEventArgs(initialValue),
                  InputValidity.Accept, OutputValidity.OriginatingDisplayOnly,
                  DisplayUnits.NotSet, baseColour) {

            m_currentSelectedDawHostIndex = initialValue;
            m_currentlyHighlightedDawHostIndex = initialValue;
            m_dawHostSelectionMode = new ReadonlyLedAssignerFunction("DawHostModeSelectMode", AssignerRegularity.Index00, 0, 0, LedStatus.Off, null);

            // The index button actions the switching
            var selectSwitchFunction = new EventTriggerSwitchAssignerFunction("PressToSelectDawHost",
                                                                              AssignerRegularity.Index00, 0, 0,
                                                                              null, TrySelectDawHost);
            

            // Add the highlighted DAW Host functions...
            m_highlightedDawHostFunctions = new List<ReadonlyLedAssignerFunction>(maxValue);
            // One highlight LED per host, on regular i + 1, so list slot i belongs to host i + 1.
            for (int i = 0; i < maxValue; i++) {
                m_highlightedDawHostFunctions.Add(new ReadonlyLedAssignerFunction("HighlightedDawHost", 
                                                  AssignerRegularity.AllRegulars, i + 1, 0,
                                                  LedStatus.Off, null, LedColourType.NotSet));
            }
            // Lights the LED of the starting host; an initialValue of 0 would index -1 and throw.
            m_highlightedDawHostFunctions[initialValue -1].SendLedValueToDisplays(LedValueEventArgs.On);

            if (legends != null) {
                AddLegends(legends);
            }

        }

        /// <summary>
        /// Copies the list so later changes by the caller do not alter the set of selectable hosts.
        /// Until this is called the set is null and confirming a selection would throw.
        /// </summary>
        public void UpdateActiveDawHostRegulars(IReadOnlyList<int> value) {
            this.m_activeDawHosts = new(value);
        }

        /// <summary>
        /// Only scroll input is handled; other input types fall through unchanged.
        /// </summary>
        protected internal override void Input(ValueEventArgs e) {

                switch (e) {
                    case ScrollValueEventArgs scroll:
                        // Clamped to 1..Count; with 3 LEDs at host 2, a scroll of +5 gives 7 and
                        // is clamped to 3, and a scroll of -4 gives -2 and is clamped to 1.
                        var newHighlightedDawHostIndex = m_currentlyHighlightedDawHostIndex + scroll.ScrollValue;
                        if (newHighlightedDawHostIndex > m_highlightedDawHostFunctions.Count) {   // We use the count as opposed to the maxHostIndex so that if a DAW can't do the max hosts supported, we set our upper limit to the supported number
                                                                                                  // This will only happen with Pro Tools (DAWP-1302) and we want logitonix to be blissfully unaware
                            newHighlightedDawHostIndex = (int)(m_highlightedDawHostFunctions.Count);
                        } else if (newHighlightedDawHostIndex < 1) {
                            newHighlightedDawHostIndex = 1;             // Lower bound.
                        }

                        // LEDs are only touched when the clamped index moves, so scrolling against
                        // a limit sends nothing.
                        if (newHighlightedDawHostIndex != m_currentlyHighlightedDawHostIndex) {

                            // The old LED is turned off before the new one is lit, so only one
                            // highlight shows at a time.
                            m_highlightedDawHostFunctions[m_currentlyHighlightedDawHostIndex - 1].SendLedValueToDisplays(LedValueEventArgs.Off);
                            m_highlightedDawHostFunctions[newHighlightedDawHostIndex - 1].SendLedValueToDisplays(LedValueEventArgs.On);

                            m_currentlyHighlightedDawHostIndex = newHighlightedDawHostIndex;
                        }
                        break;
                }
        }


        /// <summary>
        /// Each press toggles the mode: the first press enters selection, the second confirms. The
        /// mode LED doubles as the stored mode state.
        /// </summary>
        private void TrySelectDawHost() {
            if (m_dawHostSelectionMode.LastDisplayedValue.Equals(LedValueEventArgs.On)) {

                // It's indexed on 1, not zero. We can use the current selection index 
                if (m_activeDawHosts.Contains(m_currentlyHighlightedDawHostIndex)) {
                    // Only a host in the active list is committed; SendValue also records it as
                    // the selected host.
                    SendValue(m_currentlyHighlightedDawHostIndex);
                } else {
                    // An inactive host is rejected: its highlight is cleared and the highlight
                    // returns to the last committed host.
                    m_highlightedDawHostFunctions[m_currentlyHighlightedDawHostIndex - 1].SendLedValueToDisplays(LedValueEventArgs.Off);
                    if (m_activeDawHosts.Count == 0) {
                        // Hey, it's safe enough, no one is highlighted. Just show the first one (one based index)
                        m_highlightedDawHostFunctions[0].SendLedValueToDisplays(LedValueEventArgs.On);
                    } else {
                        // Go back to the previously selected DAW Host.
                        m_highlightedDawHostFunctions[m_currentSelectedDawHostIndex - 1].SendLedValueToDisplays(LedValueEventArgs.On);
                    }
                    // The highlight index is reset to the committed host even when the first LED
                    // was lit instead, so with no active hosts LED 1 can be on while the index
                    // points elsewhere.
                    m_currentlyHighlightedDawHostIndex = m_currentSelectedDawHostIndex;
                }

                // Leaving selection mode happens whether or not the highlighted host was accepted.
                m_dawHostSelectionMode.SendLedValueToDisplays(LedValueEventArgs.Off);
            } else {
                m_dawHostSelectionMode.SendLedValueToDisplays(LedValueEventArgs.On);
            }
        }

        /// <summary>
        /// Makes sure the prepare data is scroll-shaped before the base class collates it, so
        /// displays treat this as an encoder.
        /// </summary>
        protected override void CollatePrepareData() {
            if (PrepareData as ScrollPrepareEventArgs == null) {
                PrepareData = new ScrollPrepareEventArgs();
            }

            base.CollatePrepareData();
        }

        /// <summary>
        /// Send the new DAW host index to all displays.
        /// </summary>
        /// <param name="newValue">The DAW host index to send</param>
        public void SendValue(int newValue) {
            // No protection here - we're just strictly doing this to override the Ability to send
            // (since the required ability isn't hittable). However, it's up to
            // the caller to only allow calling this function when we have the need to
            // send this out.
            if (newValue > 0 && newValue <= 3) {
                // Values outside 1..3 are dropped silently, with neither the stored selection nor
                // the displays changed.
                m_currentSelectedDawHostIndex = newValue;
                SendToDisplays(new IntValueEventArgs(newValue));
            }
        }

        // Index of hosts are 1 based, (1 - 3).
        private int m_currentSelectedDawHostIndex;                  // This is the *actual*, stored, daw host to display the data of.
        private int m_currentlyHighlightedDawHostIndex;              // This is what we temporarily store whilst selecting.

        // This list contains a list of valid host indices that we're allowed
        // to switch to.
        private List<int> m_activeDawHosts;
        
        private readonly List<ReadonlyLedAssignerFunction> m_highlightedDawHostFunctions;
        private readonly ReadonlyLedAssignerFunction m_dawHostSelectionMode;
    }
}
