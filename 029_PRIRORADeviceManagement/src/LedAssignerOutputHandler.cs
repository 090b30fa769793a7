using System;

using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Handles the LED output for a control assigner with a LED which displays the value directly(*), including displaying
    /// the control's colour in all cases and optionally display the value, test results or lock status.
    ///
    /// (* i.e. this isn't for LED rings or BAA switch states, which use LedRingDisplay and ToggleAssignerLedDisplay.)
    /// </summary>
    public class LedAssignerOutputHandler : IDisplayer
    {
        [Flags]
        public enum Flags
        {
            None = 0,
            DisableBacklight = 1,       // This option is no longer used to control the LED for tiles on Trauma/Basket, but is still used by RotaryRegularGrid
            IgnoreDisplayUpdates = 2,   // Don't change the display in response to assigner or saved assignment updates. This was used to leave LEDs showing status during calibration, but no longer              
        }

        /// <summary>
        /// Drives one tile LED from the assigner. Test mode and lock mode override the backlight
        /// and update flags, and the defaults come from the constructor flags.
        /// </summary>
        private readonly TileLed m_led;             // The control's LED
        private ValueEventArgs m_prevEventArgs;      // Cached for update on backlight colour change, inversion state change

        private OutputValidity m_outputValid = OutputValidity.Invalid;
        private InputValidity m_inputValid = InputValidity.Invalid;

        private LedColourType m_baseColour;

        private readonly bool m_defaultDisableBacklight;
        private readonly bool m_defaultIgnoreDisplayUpdates;

        private bool m_ignoreDisplayUpdates;
        private bool m_disableBacklight;

        private bool m_inTestMode;
        private bool m_inLockMode;

        // Flags.IgnoreDisplayUpdates - don't allow the display to be updated by assigner or saved assignment updates.
        // This naming is historical, but the feature was used when changing pots' gearing to overlay text onto the LED
        public LedAssignerOutputHandler(TileLed tileLed, Flags flags = Flags.None)
        {
            // Remember the default state for exiting test mode - we get this from the Flags parameter
            m_defaultDisableBacklight = m_disableBacklight = flags.HasFlag(Flags.DisableBacklight);
            m_defaultIgnoreDisplayUpdates = m_ignoreDisplayUpdates = flags.HasFlag(Flags.IgnoreDisplayUpdates);

            m_led = tileLed;
            // Subscribes to a static event and never unsubscribes, so the device manager keeps
            // this instance alive.
            tileLed.SetAssignerOutputHandler(this);

            // Find out about the change of backlight colour
            PriroraDeviceManager.BacklightColourChanged += BacklightColourUpdated;
        }

        /// <summary>
        /// If true, forces all LEDs to dark and prevents updates to their displays, overriding the default
        /// disablebacklight setting.
        /// </summary>
        public bool InLockMode
        {
            get
            {
                return m_inLockMode;
            }

            set
            {
                // Lock mode only forces the backlight off. The default value is restored when lock
                // mode is cleared, provided test mode is not active.
                m_inLockMode = value;
                m_disableBacklight = value || m_defaultDisableBacklight;

                if (m_prevEventArgs != null)
                {
                    HandleDisplay(m_prevEventArgs);  // Force an update
                }
            }
        }

        public bool InTestMode
        {
            get
            {
                return m_inTestMode;
            }

            set
            {
                // Tile Test functionality is entirely local to the Tile, and the test result is sent to
                // the SyncPanelHandlerOutputsTile as a regular turn command for it to display.
                m_inTestMode = value;
                // Leaving test mode restores the constructor defaults even if lock mode is still
                // set. That removes lock mode's backlight override until InLockMode is assigned
                // again.
                if (value)
                {
                    // In test mode we always disable the backlight for unambiguous results and setting our LEDs directly
                    m_disableBacklight = true;
                    m_ignoreDisplayUpdates = false;
                }
                else
                {
                    // Restore the disablebacklight and ignoreDisplayUpdates setting as per the constructor's Flags in non-test mode.
                    m_disableBacklight = m_defaultDisableBacklight;
                    m_ignoreDisplayUpdates = m_defaultIgnoreDisplayUpdates;
                }
            }
        }

        private void BacklightColourUpdated(object sender, EventArgs eventArgs)
        {
            // If we've got display updates we are interested in update the LED
            if (m_prevEventArgs != null)
            {
                HandleDisplay(m_prevEventArgs);
            }
        }

        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            HandlePrepare(e);
        }

        public void HandlePrepare(PrepareEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            var led = m_led;

            // Record basic info - note that we don't call LedRegister directly and instead communicate
            // the prepare settings into the TileLed (which might eventually be folded into TileLed for efficiency)
            m_outputValid = e.OutputValid;
            m_inputValid = e.InputValid;

            m_baseColour = e.BaseColour;

            // The playback command won't take effect until HandleDisplay is called
            if (m_inputValid != InputValidity.Valid || m_disableBacklight)
            {
                // Disable the backlight only and leave displays untouched
                led.LedStatus = LedStatus.Off;
                led.MainColour = LedColourType.SwitchControlled;
                led.DisplayAsBacklit = false;
            }
            else
            {
                led.DisplayAsBacklit = true;
                // Prepare being valid doesn't change the display settings (except the lock changes we already handled)
            }

            // Cleared so that later colour or mode changes do not redisplay a value from before
            // this prepare.
            m_prevEventArgs = null;
        }

        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? controlTouched, uint? msSinceControlInput)
        {
            HandleDisplay(e);
        }

        public void HandleDisplay(ValueEventArgs e)
        {
            var ledEventArgs = e as LedValueEventArgs;
            if (ledEventArgs == null)
            {
                return;
            }

            // Record the last args in case we toggle invert/switch colour/value inversion while static
            m_prevEventArgs = e;

            var led = m_led;

            // A value marked Off, or an invalid output, falls through to the backlight handling
            // below instead of being shown.
            if (m_outputValid == OutputValidity.Valid && ledEventArgs.LedStatus != LedStatus.Off)
            {
                // This is linked to the signal from a Destination or other value-showing LED, so we update the display if we are in the right mode.
                if (!m_ignoreDisplayUpdates)
                {
                    // A value and a base colour that are both SwitchControlled would leave no
                    // concrete colour, so the LED falls back to red.
                    LedColourType displayColour = (ledEventArgs.MainColour == LedColourType.SwitchControlled && m_baseColour == LedColourType.SwitchControlled) ? LedColourType.Red : LedColour.GetDisplayColour(ledEventArgs.MainColour, m_baseColour);

                    led.MainColour = displayColour;
                    led.DisplayAsBacklit = false;
                    led.AltColour = ledEventArgs.AltColour;
                    led.LedStatus = ledEventArgs.LedStatus;
                }
            }
            else
            {
                // Display isn't in a valid state - enable the output LED if we're allowed
                if (m_inputValid != InputValidity.Valid || m_disableBacklight)
                {
                    led.LedStatus = LedStatus.Off;
                    led.DisplayAsBacklit = false;
                }
                else
                {
                    led.DisplayAsBacklit = true;
                }
            }
        }
    }
}
