using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TelviLor.AssignerControls
{
    /// <summary>
    /// Shows a value on a ring of LEDs. Each LED value is a fraction 0 to 1 that is mapped to one
    /// of the supported brightness steps and then scaled by every registered dimmer.
    /// </summary>
    public class LedRingDisplay : IDisplayer
    {
        // Used only to log warnings from the object instead of raising errors
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LedRingDisplay), SourceLevels.Information);

        private readonly IReadOnlyList<ILed> m_leds;
        /// <summary>
        /// Brightness steps in percent, lowest first. The default has two steps, so each LED is
        /// either fully off or fully on.
        /// </summary>
        private readonly double[] m_supportedLedBrightnessPercentages;

        private readonly object m_dataLock = new object();
        private ILaw m_law;
        private BarValueDisplayMode m_barValueDisplayMode;
        private IReadOnlyList<double> m_ledValues;
        /// <summary>
        /// Array of zeros with one entry per LED. It is shown when the output is invalid and is the
        /// starting value, so m_ledValues is never null.
        /// </summary>
        private readonly IReadOnlyList<double> m_allLedsOffLedValues;

        private PrepareEventArgs m_lastPrepareArgs;

        // Allow LedDimmers to affect us
        private readonly List<ILedDimmer> m_ledDimmers = new List<ILedDimmer>();

        /// <summary>
        /// The number of LEDs is fixed here. Every later values array must have the same count, or
        /// UpdateLeds logs an error and leaves the LEDs unchanged.
        /// </summary>
        public LedRingDisplay(IReadOnlyList<ILed> leds, double[] supportedLedBrightnessPercentages = null)
        {
            m_leds = leds;
            m_supportedLedBrightnessPercentages = supportedLedBrightnessPercentages ?? new[] { 0.0, 100.0 };

            m_allLedsOffLedValues = new double[leds.Count];
            m_ledValues = m_allLedsOffLedValues;
        }

        /// <summary>
        /// Dimmers stay registered and subscribed for the object's lifetime. The effective factor
        /// is the product of all their fractions, so two dimmers at 0.5 give 0.25.
        /// </summary>
        public void RegisterLedDimmer(ILedDimmer ledDimmer)
        {
            lock (m_ledDimmers)
            {
                m_ledDimmers.Add(ledDimmer);
            }
            ledDimmer.BrightnessFractionChanged += LedDimmerBrightnessFractionChanged;
        }

        /// <summary>
        /// Fires on the dimmer's thread. It reuses the last stored values without taking
        /// m_dataLock.
        /// </summary>
        private void LedDimmerBrightnessFractionChanged(object sender, EventArgs e)
        {
            // Redisplay the LEDs with the current LED values to take into account the revised brightness factor
            // Call a version which doesn't take into account any saved regularity / index
            UpdateLeds();
        }

        /// <summary>
        /// Mode and law are written under m_dataLock so RequestDisplayValue always sees a matching
        /// pair. An invalid output forces AllOff with no law.
        /// </summary>
        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            lock (m_dataLock)
            {
                if (e.OutputValid != OutputValidity.Valid)
                {
                    // Do this in preparation for saving LED values in Display(), and to allow LED dimming until we save a ledValues array
                    m_barValueDisplayMode = BarValueDisplayMode.AllOff;
                    m_law = null;
                }
                else
                {
                    m_barValueDisplayMode = BarValueDisplayModeHelpers.GetBarValueDisplayMode(e);

                    // Make a law so we can convert between the control displays real value and a control fraction
                    // NOTE If the RealValueDisplayMode changes after a Prepare you'll need to update the Law
                    m_law = LawBuilder.MakeMeALaw(e);
                }

                m_lastPrepareArgs = e;
            }

            // Runs outside the lock. It turns the LEDs off when the output is invalid and always
            // applies the base colour.
            PrepareLeds(e);
        }

        /// <summary>
        /// A fresh zeroed array is built on every call. Any failed or unsupported path therefore
        /// displays all LEDs off rather than keeping stale values.
        /// </summary>
        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? controlTouched, uint? msSinceControlInput)
        {
            // Store the LED values so that we can update them with IncomingLedScalar events
            var ledValues = new double[m_leds.Count];

            lock (m_dataLock)
            {
                switch (m_barValueDisplayMode)
                {
                    case BarValueDisplayMode.AllOff:
                        // Do nothing, trigger the UpdateLeds below
                        break;

                    case BarValueDisplayMode.DawLedBitfield:
                        var dawLedRingValueEventArgs = e as DawLedRingValueEventArgs;
                        if (dawLedRingValueEventArgs != null)
                        {
                            // Set LED values directly from a bit set to on or off
                            var individualLedStates = dawLedRingValueEventArgs.GetIndividualLedStates();

                            // A bitfield with a different length is rejected as a whole instead of
                            // being truncated or padded.
                            if (ledValues.Length == individualLedStates.Count)
                            {
                                for (int i = 0; i < ledValues.Length; i++)
                                {
                                    ledValues[i] = individualLedStates[i] ? 1.0 : 0.0;
                                }
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Error, "Can't display DawLedRingValueEventArgs with {0} LEDs on display with {1} LEDs", individualLedStates.Count, ledValues.Length);
                            }
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "Can't display {0} on bitfield mode display", e.GetType());
                        }
                        break;

                    default:
                        double? controlPositionFractionNullable = null;

                        var realValueEventArgs = e as RealValueEventArgs;
                        if (realValueEventArgs != null)
                        {
                            if (m_law == null)
                            {
                                // This will happen if we haven't saved the Law either in Prepare(), because the output was invalid at the time.
                                s_trace.TraceEvent(TraceEventType.Error, "Can't display RealValueEventArgs in display mode {0} without a Law", m_barValueDisplayMode);
                            }
                            else
                            {
                                // Calculate the control (e.g. assignment pot) position fraction corresponding to the real value
                                controlPositionFractionNullable = m_law.FunctionToControl(realValueEventArgs.RealValue);
                            }
                        }

                        if (controlPositionFractionNullable.HasValue)
                        {
                            GetLedValuesFromControlPosition(controlPositionFractionNullable.Value, m_barValueDisplayMode, ledValues);
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "Failed to find a Control Position for {0} in display mode {1}", e, m_barValueDisplayMode);
                        }
                        break;
                }

                // Save the new LED values and then update using the most recent brightness adjustment
                UpdateLeds(ledValues);
            }
        }

        private void GetLedValuesFromControlPosition(double controlPositionFraction, BarValueDisplayMode displayMode, double[] ledValues)
        {
            var numLeds = ledValues.Length;

            switch (displayMode)
            {
                // Lights exactly one LED. The width is slightly more than 1/numLeds, so a fraction
                // of exactly 1.0 still falls inside the last slot. For example, with 11 LEDs, 1.0
                // < 11 × (1.000001/11) holds.
                case BarValueDisplayMode.DawLedSingleLed:
                    // Display the earlier of the LEDs which would be lit halfway between the two
                    // Note this is zero-based ledIndex
                    double ledIndexWidth = 1.000001 / numLeds;     // A manual fudge to avoid rounding issues

                    for (int ledIndex = 0; ledIndex < numLeds; ledIndex++)
                    {
                        ledValues[ledIndex] = controlPositionFraction >= ledIndex * ledIndexWidth && controlPositionFraction < (ledIndex + 1) * ledIndexWidth ? 1.0 : 0.0;
                    }
                    break;

                // Both centre LEDs stay lit, and the bar grows on one side only. With 11 LEDs,
                // indices 5 and 5 are the centre (the same LED) and each side has 5 LEDs. A
                // fraction of 0.75 gives sidedBarFraction 0.5, which fills 2.5 LEDs above the
                // centre.
                case BarValueDisplayMode.DawLedPanBar:
                    // The LEDs from the centre to the current position are full, on the side of the current position only
                    double sidedBarFraction = Math.Abs((controlPositionFraction - 0.5) * 2);
                    bool barOnUpperSide = controlPositionFraction > 0.5;
                    // Every LED that is not written stays at 0 from the caller's zeroed array.
                    // Because of that, the opposite side is dark.
                    var sidedLedBarValues = GetLedBarValues((numLeds - 1) / 2, sidedBarFraction);

                    ledValues[(numLeds - 1) / 2] = 1;
                    ledValues[numLeds / 2] = 1;
                    for (int i = 0; i < sidedLedBarValues.Length; i++)
                    {
                        int sidedLedIndex = barOnUpperSide ? (numLeds / 2) + (i + 1) : ((numLeds - 1) / 2) - (i + 1);
                        ledValues[sidedLedIndex] = sidedLedBarValues[i];
                    }
                    break;

                // LED 0 is always lit as a status LED, and the remaining numLeds - 1 LEDs form the
                // bar.
                case BarValueDisplayMode.DawLedIncreasingBar:
                    // The All LEDs between the current position and the first LED are full
                    double[] ledBarValues = GetLedBarValues(numLeds - 1, controlPositionFraction);

                    ledValues[0] = 1.0; // The status LED

                    for (var i = 0; i < ledBarValues.Length; i++)
                    {
                        ledValues[i + 1] = ledBarValues[i];
                    }
                    break;

                // A mirror of the increasing bar. The last LED is the status LED, and the bar is
                // filled from the top downwards by 1 - fraction.
                case BarValueDisplayMode.DawLedDecreasingBar:
                    // The All LEDs between the current position and the first LED are full
                    double[] decreasingBarValues = GetLedBarValues(numLeds - 1, 1.0 - controlPositionFraction);

                    ledValues[numLeds - 1] = 1.0; // The status LED

                    for (var i = 0; i < decreasingBarValues.Length; i++)
                    {
                        ledValues[i] = decreasingBarValues[decreasingBarValues.Length - 1 - i];
                    }
                    break;

                // PanBarFillsWholeRing uses the raw fraction, so 0 shows only the centre and 1
                // fills both sides. StatusLedsOn uses distance from 0.5, so the bar spreads
                // symmetrically outwards.
                case BarValueDisplayMode.DawLedPanBarFillsWholeRing:
                case BarValueDisplayMode.DawLedStatusLedsOn:
                    // The LEDs from the current position to the centre are full
                    double effectiveBarFraction = (displayMode == BarValueDisplayMode.DawLedPanBarFillsWholeRing) ? controlPositionFraction : Math.Abs((controlPositionFraction - 0.5) * 2);
                    var panLedBarValues = GetLedBarValues((numLeds - 1) / 2, effectiveBarFraction);

                    ledValues[(numLeds - 1) / 2] = 1;
                    ledValues[numLeds / 2] = 1;
                    for (int i = 0; i < panLedBarValues.Length; i++)
                    {
                        double panLedBarValue = panLedBarValues[i];
                        ledValues[(numLeds / 2) + (i + 1)] = panLedBarValue;
                        ledValues[((numLeds - 1) / 2) - (i + 1)] = panLedBarValue;
                    }
                    break;

                default:
                    s_trace.TraceEvent(TraceEventType.Error, "GetLedValuesFromControlPosition doesn't support display mode {0}", displayMode);
                    break;
            }
        }

        /// <summary>
        /// Returns numLeds values in which full LEDs are 1 and the LED at the bar's end holds the
        /// leftover fraction. With 4 LEDs and fraction 0.6, the width is 0.25, so the result is 1,
        /// 1, 0.4, 0. When numLeds is 0 the width is infinite, and the method returns an empty
        /// array.
        /// </summary>
        private static double[] GetLedBarValues(int numLeds, double barFraction)
        {
            var ledValues = new double[numLeds];
            var singleLedBarWidth = 1.0 / numLeds;

            // Turn on all LEDs up to the current position
            var ledIndex = 0;
            while (barFraction >= (ledIndex + 1) * singleLedBarWidth)
            {
                ledValues[ledIndex] = 1;
                ledIndex++;
            }

            // Guards the exact-full case, where ledIndex reaches numLeds and there is no partial
            // LED to set.
            if (ledIndex < numLeds)
            {
                // Turn on the LED at the current position fractionally
                ledValues[ledIndex] = (barFraction / singleLedBarWidth) % 1;
            }

            return ledValues;
        }

        private void PrepareLeds(PrepareEventArgs e)
        {
            if (e.OutputValid != OutputValidity.Valid)
            {
                // Turn off all the LEDs
                UpdateLeds(m_allLedsOffLedValues);
            }

            foreach (var led in m_leds)
            {
                led.MainColour = e.BaseColour;
            }
            // DisplayAsBacklit has already been set (if needed) by the DawControlStyle
        }

        // Force a display which takes into most recent continuous display values (LedScalars) and otherwise uses the latest LED values
        private void UpdateLeds(IReadOnlyList<double> ledValues = null)
        {
            if (ledValues != null)
            {
                // Store the updated ones for the next call to use
                m_ledValues = ledValues;
            }
            else
            {
                ledValues = m_ledValues;
            }

            // Factor in any autobrightness, which will cause most LEDs to go darker
            double brightnessAdjustmentFactor = 1.0;
            lock (m_ledDimmers)
            {
                foreach (ILedDimmer ledDimmer in m_ledDimmers)
                {
                    brightnessAdjustmentFactor *= ledDimmer.BrightnessFraction;
                }
            }

            if (ledValues.Count == m_leds.Count)
            {
                // Copy the script LEDs array to the real ones
                for (int ledIndex = 0; ledIndex < m_leds.Count; ledIndex++)
                {
                    UpdateLed(m_leds[ledIndex], ledValues[ledIndex], brightnessAdjustmentFactor);
                }

                // Verbose debug for the script LEDs and adjusted. Don't format the strings unless we're listening
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "Setting LED values to:\n{0}\nBrightnessAdjustmentFactor = {1}", ledValues.AsString(separator: " "), brightnessAdjustmentFactor);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "UpdateLeds: Invalid number of LED values specified: Got {0}, expected {1}.", ledValues.Count, m_leds.Count);
            }
        }

        private void UpdateLed(ILed led, double ledValue, double brightnessAdjustmentFactor)
        {
            // Out-of-range values are logged and then clamped rather than rejected.
            if (ledValue < 0 || ledValue > 1)
            {
                s_trace.TraceEvent(TraceEventType.Error, "UpdateLed given invalid ledValue {0}", ledValue);
                ledValue = ledValue.RangeLimit(0, 1);
            }

            // The value is in the range 0 to 1 but we have a limited number of brightness values available,
            var brightnessPercentages = m_supportedLedBrightnessPercentages;
            var numBrightnesses = brightnessPercentages.Length;
            // Splits 0 to 1 into equal bands, one per brightness step. With 2 steps, values below
            // 0.5 use step 0 and values from 0.5 up use step 1. Min keeps 1.0 inside the array.
            var brightnessIndex = (int)Math.Min(ledValue * numBrightnesses, numBrightnesses - 1);
            var brightnessPercentage = brightnessPercentages[brightnessIndex] * brightnessAdjustmentFactor;
            led.MainBrightnessPercentage = (float)brightnessPercentage;
            // Status follows the dimmed percentage, so a dimmer fraction of 0 also turns the LED
            // off.
            led.LedStatus = brightnessPercentage > 0 ? LedStatus.Steady : LedStatus.Off;
        }
    }
}
