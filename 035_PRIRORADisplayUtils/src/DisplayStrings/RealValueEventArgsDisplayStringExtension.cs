/*
 * Turns a real-valued parameter event into display text, with the format chosen by the DisplayAs
 * kind and the requested DisplayUnits carried in the prepare args. RealDisplayString first picks
 * the raw value: the RealValue, or the EffectiveValue of a DisplayRealValueEventArgs unless text
 * suitable for input is wanted. It then asks DisplayAs.GetDisplayValue for a unit-converted copy
 * and dispatches to a helper formatter; some kinds format the raw value and others the converted
 * one. Most helpers share StandardDisplayString for rounding and suffixes, and several read option
 * flags imported statically from Options, so the same value can render differently when those
 * options change. Conversion failures and unknown units are reported through one shared trace
 * source.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using Options;
using PRIRORA.Severity;
using static Options.Options;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    /// <summary>
    /// Holds no per-call state; its only field is the trace source, so output depends only on the
    /// arguments, the option flags and the unit conversion.
    /// </summary>
    public static class RealValueEventArgsDisplayStringExtension
    {
        /// <summary>
        /// Shown as the whole text whenever GetDisplayValue reports that the value cannot be
        /// converted to the requested units.
        /// </summary>
        public const string ErrorString = "????";

        /// <summary>
        /// Forwards the handler to the converter's static ConversionChanged event, because a change
        /// in unit conversion changes the text produced for an unchanged value and callers need to
        /// re-render.
        /// </summary>
        public static void RegisterDisplayStringChangedCallback(EventHandler onDisplayStringChanged)
        {
            DisplayAsUnitsConverterExtensions.ConversionChanged += onDisplayStringChanged;
        }

        /// <summary>
        /// desiredMaxChars and desiredMaxCharsExcludingUnits are folded into one limit that only
        /// the pan kinds use. displaySuitableForInputDesired forces the stored RealValue to be
        /// shown instead of an effective value.
        /// </summary>
        public static ValueDisplayText RealDisplayString(this RealValueEventArgs realValueEventArgs,
                                                        RealPrepareEventArgs prepareEventArgs,
                                                        int? desiredMaxChars = null,
                                                        int? desiredMaxCharsExcludingUnits = null,
                                                        bool displaySuitableForInputDesired = false)
        {
            ValueDisplayText valueDisplayText;

            // Folds the two optional limits into one count for text without units; the pan kinds
            // are the only ones that consume it.
            int? desiredMaxCharsWhenNoUnits = ValueDisplayStringGenerator.GetDesiredMaxCharsWhenNoUnits(desiredMaxChars, desiredMaxCharsExcludingUnits);

            DisplayAs displayAs = prepareEventArgs.DisplayAs;
            DisplayUnits requestedUnits = prepareEventArgs.DisplayUnits;

            // Uses RealValue when input-ready text is wanted or when the args are not
            // DisplayRealValueEventArgs. The pattern variable is read only in the last branch,
            // which is reached only when the type test succeeded.
            double actualRealValueEventArgsValue = displaySuitableForInputDesired 
                                                   || !(realValueEventArgs is DisplayRealValueEventArgs displayRealValueEventArgs) 
                                                   ? realValueEventArgs.RealValue 
                                                   : displayRealValueEventArgs.EffectiveValue;

            // The conversion runs for every kind, so a failure yields ErrorString even for kinds
            // that would format the raw value. Only Time, Delay, NoteOrSample, MidiChannel,
            // MicProximity, Position3D and the default case use displayValue.
            if (!displayAs.GetDisplayValue(actualRealValueEventArgsValue, requestedUnits, out double displayValue))
            {
                valueDisplayText = new ValueDisplayText(ErrorString);
                // The trace records the kind and the units that failed, not the value itself.
                s_trace.TraceEvent(TraceEventType.Error, 0, "RealDisplayString() failed to convert {0} into {1}", displayAs, requestedUnits);
            }
            else
            {
                switch (displayAs)
                {
                    // Raw values below -85 read "Off". For example, -86 gives "Off", while -85 is
                    // not below the limit and is formatted with one or two decimals, depending on
                    // SingleDecimalPlaceGainDisplay.
                    case DisplayAs.AmplitudedBRelativeToFullScale:
                        valueDisplayText = actualRealValueEventArgsValue < -85
                                                          ? new ValueDisplayText("Off")
                                                          : StandardDisplayString(actualRealValueEventArgsValue, "dB", SingleDecimalPlaceGainDisplay ? 1 : 2);
                        break;
                    case DisplayAs.AmplitudedB:
                    case DisplayAs.LogAmplitudeRatio:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "dB");
                        break;
                    case DisplayAs.AmplitudedBRelativeTo0dBu:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "dBu");
                        break;
                    case DisplayAs.AmplitudedBSPL:
                        // dBSPL always shows one decimal, whatever the plugin-matching option
                        // says, because it bypasses StandardDisplayString.
                        valueDisplayText = new ValueDisplayText(actualRealValueEventArgsValue.ToString("F1", CultureInfo.CurrentCulture))
                        {
                            UnitsSuffix = "dBSPL",
                            Units = "dBSPL"
                        };
                        break;
                    case DisplayAs.AmplitudedBFS:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "dBFS");
                        break;
                    case DisplayAs.Frequency:
                    case DisplayAs.FrequencyWithControlValue:
                        // The range check compares the raw value against ScaledMin and ScaledMax.
                        // Anything outside that inclusive range shows FreqOffString instead of a
                        // number.
                        valueDisplayText = actualRealValueEventArgsValue < prepareEventArgs.ScaledMin
                                           || actualRealValueEventArgsValue > prepareEventArgs.ScaledMax
                                                   ? new ValueDisplayText(DisplayStringConstants.FreqOffString)
                                                   : FrequencyDisplayString(actualRealValueEventArgsValue, prepareEventArgs.TravelMax, displayAs);
                        break;
                    case DisplayAs.Time:
                    case DisplayAs.TimeWithControlValue:
                        // Time formats the converted value, and the final true lets
                        // pseudo-infinity values map to real infinity before formatting.
                        valueDisplayText = TimeDisplayString(displayValue, requestedUnits, displayAs, true);
                        break;
                    case DisplayAs.Percent:
                        valueDisplayText = PercentDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.PercentRatio:
                        valueDisplayText = PercentRatioDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.SquareAndMono:
                    case DisplayAs.SquareAndMonoWithControlValue:
                    case DisplayAs.SquareAndMonoWithControlValueWidthLump:
                        valueDisplayText = PercentDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.WaveformPan:
                        valueDisplayText = PercentDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.TwoChannelPan:
                    case DisplayAs.JoystickPan:
                        // Pan and joystick run from -1 to 1 with a centre label. Balance and width
                        // run from 0 to 1 with no zero label, so their 0 shows the min-side
                        // letter.
                        valueDisplayText = PanDisplayString(actualRealValueEventArgsValue, -1, 1, 'L', 'R', 'C', desiredMaxCharsWhenNoUnits);
                        break;
                    case DisplayAs.TwoChannelBalance:
                        valueDisplayText = PanDisplayString(actualRealValueEventArgsValue, 0, 1, 'F', 'R', null, desiredMaxCharsWhenNoUnits);
                        break;
                    case DisplayAs.WidthPan:
                        valueDisplayText = PanDisplayString(actualRealValueEventArgsValue, 0, 1, 'B', 'T', null, desiredMaxCharsWhenNoUnits);
                        break;
                    case DisplayAs.VelocityOscillationSpeedAsMetersPerSec:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "m/s", null, true);
                        break;
                    case DisplayAs.Delay:
                        valueDisplayText = DelayDisplayString(displayValue, requestedUnits, true);
                        break;
                    case DisplayAs.NoteOrSample:
                    case DisplayAs.MidiChannel:
                        // Rounds the converted value to an int with Convert.ToInt32, which rounds
                        // halves to even: 2.5 shows "2" and 3.5 shows "4".
                        valueDisplayText = IntDisplayString(displayValue);
                        break;
                    case DisplayAs.MicGain:
                        // The "0.###" format keeps at most three decimals and drops trailing
                        // zeros, so 2.50 shows "2.5" and 3 shows "3".
                        valueDisplayText = new ValueDisplayText(actualRealValueEventArgsValue.ToString("0.###", CultureInfo.CurrentCulture))
                        {
                            UnitsSuffix = "mV/Pa",
                            Units = "mV/Pa"
                        };
                        break;
                    case DisplayAs.Position3D:
                        valueDisplayText = StandardDisplayString(displayValue, "", null, true);
                        break;
                    case DisplayAs.SpeakerNumber:
                    case DisplayAs.NotDisplayed:
                        // Both kinds produce empty text, units and suffix, so nothing is shown for
                        // them.
                        valueDisplayText = new ValueDisplayText(string.Empty)
                        {
                            Units = string.Empty,
                            UnitsSuffix = string.Empty
                        };
                        break;
                    case DisplayAs.Speed:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "stn");
                        break;
                    case DisplayAs.VelocityBPM:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "BPM", null, true);
                        break;
                    case DisplayAs.Loudness:
                        valueDisplayText = LoudnessDisplayString(actualRealValueEventArgsValue, requestedUnits);
                        break;
                    case DisplayAs.PluginAttackDecaySeconds:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "ms/20dB");
                        break;
                    case DisplayAs.TruePeakDBFS:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "dBTP");
                        break;
                    case DisplayAs.SpeakerArrayPolarPattern3DLength:
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, "m", null, true);
                        break;
                    case DisplayAs.AutoPanStepsInCycle:
                        valueDisplayText = AutoPanStepsDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.MicProximity:
                        // Rounds the converted value half-to-even, so anything from 0.5 up to 1.5
                        // reads "None". This case returns directly instead of breaking.
                        int wholeValue = Convert.ToInt32(displayValue);

                        return new ValueDisplayText(wholeValue == 1 ? "None" : wholeValue.ToString(CultureInfo.CurrentCulture));
                    case DisplayAs.Azimuth:
                        valueDisplayText = AngleDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.Elevation:
                        valueDisplayText = AngleDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.DiegeticDecibelDisplay:
                        valueDisplayText = PercentDisplayString(actualRealValueEventArgsValue);
                        break;
                    case DisplayAs.Interval:
                        // Interval rounds the raw value to an integer and suffixes "Fr".
                        valueDisplayText = IntDisplayString(actualRealValueEventArgsValue, "Fr");
                        break;
                    case DisplayAs.SigFigValue:
                        // The suffix starts with a space, and the value always shows exactly two
                        // decimals.
                        valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, " x", 2);
                        break;
                    case DisplayAs.PluginCompressionRatio:
                        // Above ScaledMax the ratio reads as the infinite-ratio string with ":1".
                        if (actualRealValueEventArgsValue > prepareEventArgs.ScaledMax)
                        {
                            valueDisplayText = new ValueDisplayText(DisplayStringConstants.InfiniteRatioString)
                            {
                                UnitsSuffix = ":1",
                                Units = ":1"
                            };
                        }
                        else
                        {
                            // With plugin matching on, the value gets one decimal below 20 and
                            // none from 20 up. Otherwise it gets two decimals below 10 and one
                            // from 10 up. For example, 4.5 gives "4.50" and 12 gives "12.0" with
                            // the option off.
                            int numDecimalPlaces = PluginMatchingTextValueDisplay
                                                       ? actualRealValueEventArgsValue < 20 ? 1 : 0
                                                       : actualRealValueEventArgsValue < 10
                                                           ? 2
                                                           : 1;
                            valueDisplayText = StandardDisplayString(actualRealValueEventArgsValue, ":1", numDecimalPlaces);
                        }
                        break;
                    case DisplayAs.DisplayLeftRightTwoChannelPan:
                        // Needs the whole prepare args because the L and R ends are the travel
                        // limits, not fixed numbers.
                        valueDisplayText = PluginPanLeftRightDisplayString(actualRealValueEventArgsValue, prepareEventArgs);
                        break;
                    default:
                        // Unlisted kinds show the converted value with default decimals and no
                        // suffix.
                        valueDisplayText = StandardDisplayString(displayValue);
                        break;
                }
            }

            return valueDisplayText;
        }

        /// <summary>
        /// Displays a pan value as L, C, R or a signed whole number.
        /// </summary>
        private static ValueDisplayText PluginPanLeftRightDisplayString(double displayValue, RealPrepareEventArgs prepareEventArgs)
        {
            // Each test is an exact floating-point equality, so only a value exactly at TravelMin
            // or TravelMax gets a letter. They are tested in order: min, zero, max.
            string result;
            if (displayValue == prepareEventArgs.TravelMin)
            {
                result = "L";
            }
            else if (displayValue == 0)
            {
                result = "C";
            }
            else if (displayValue == prepareEventArgs.TravelMax)
            {
                result = "R";
            }
            else
            {
                // The cast truncates toward zero, so 12.7 gives "+12" and -12.7 gives "-12". A
                // value such as 0.5 gives "+0", and -0.5 gives "0".
                result = (displayValue > 0 ? "+" : "")
                         + ((int)displayValue); 
            }

            return new ValueDisplayText(result);
        }

        /// <summary>
        /// Mapping pseudo-infinity first lets an infinite value format as the culture's infinity
        /// symbol instead of a huge number. With numDecimalPlaces null, the count is 1 under plugin
        /// matching and 2 otherwise.
        /// </summary>
        internal static ValueDisplayText StandardDisplayString(double value, string unitsSuffix = "", int? numDecimalPlaces = null, bool displayPseudoInfinity = false)
        {
            if (displayPseudoInfinity)
                value = RealValueConstants.MapPseudoInfinityToInfinity(value);

            int numDecimalPlacesToUse = numDecimalPlaces ?? (PluginMatchingTextValueDisplay ? 1 : 2);
            // Math.Round uses its default midpoint mode, which rounds halves to even, so 0.125 at
            // two places becomes 0.12, not 0.13.
            value = Math.Round(value, numDecimalPlacesToUse);
            // For example, -0.001 at two places rounds to -0, which "F2" would print as "-0.00".
            // Adding 0 yields +0 under IEEE arithmetic, so it prints "0.00".
            value += 0; // Turns a -0 into 0.
            // Units and UnitsSuffix are both set to the suffix, so callers reading either one see
            // the same unit.
            return new ValueDisplayText(value.ToString(($"F{numDecimalPlacesToUse}"), CultureInfo.CurrentCulture))
            {
                UnitsSuffix = unitsSuffix,
                Units = unitsSuffix
            };
        }

        internal static ValueDisplayText IntDisplayString(double value, string unitsSuffix = "", bool addSpaceSeparator = true)
        {
            // Convert.ToInt32 rounds halves to even and throws OverflowException for NaN or values
            // outside the int range.
            return new ValueDisplayText(Convert.ToInt32(value).ToString(CultureInfo.CurrentCulture))
            {
                UnitsSuffix = unitsSuffix,
                Units = unitsSuffix,
                SeparateUnitsWithSpace = addSpaceSeparator
            };
        }

        /// <summary>
        /// Uses StandardDisplayString's default decimal count, so percentages follow the
        /// plugin-matching option.
        /// </summary>
        public static ValueDisplayText PercentDisplayString(double percentValue)
        {
            return StandardDisplayString(percentValue, "%");
        }

        /// <summary>
        /// Angles share the same default decimal rule as percentages, with a degree sign as the
        /// suffix.
        /// </summary>
        public static ValueDisplayText AngleDisplayString(double degreesValue)
        {
            return StandardDisplayString(degreesValue, "°");
        }

        private static ValueDisplayText PercentRatioDisplayString(double percentValue)
        {
            // The rounded value is the right-hand part and its complement to 100 is the left-hand
            // part, so 30 shows "70:30". Values above 100 give a negative left part, for example
            // 120 shows "-20:120".
            int first = Convert.ToInt32(percentValue);
            int second = 100 - first;
            return new ValueDisplayText(new StringBuilder().Append(second)
                                                           .Append(":")
                                                           .Append(first)
                                                           .ToString());
        }

        private static ValueDisplayText PanDisplayString(double panValue, double minValue, double maxValue, char minValueLabel, char maxValueLabel, char? zeroValueLabel = null, int? desiredMaxChars = null)
        {
            // SingleValueTextPanDisplay picks the form. desiredMaxChars reaches only the two-value
            // form, and zeroValueLabel only the single-value form.
            return SingleValueTextPanDisplay
                       ? SingleValuePanDisplayString(panValue, minValue, maxValue, minValueLabel, maxValueLabel, zeroValueLabel)
                       : DoubleValuePanDisplayString(panValue, minValue, maxValue, minValueLabel, maxValueLabel, desiredMaxChars);
        }

        private static ValueDisplayText DoubleValuePanDisplayString(
            double panValue,
            double minValue,
            double maxValue,
            char minValueLabel,
            char maxValueLabel,
            int? desiredMaxChars)
        {
            // Maps the pan linearly onto 0..100 as the max-side share. For -1..1, a pan of 0.5
            // gives 100*1.5/2 = 75, so second is 75 and first is 25. If minValue equals maxValue,
            // the quotient is not finite and Convert.ToInt32 throws.
            int second = Convert.ToInt32(100 * (panValue - minValue) / (maxValue - minValue));
            int first = 100 - second;
            string s;
            // The full form needs up to seven characters ("L100/0R"), so under seven only the
            // larger side is shown. With first at 25, the text is "75R"; at 60 it is "L60"; at
            // exactly 50 it is "L><R".
            if (desiredMaxChars != null && desiredMaxChars.Value < 7)
            {
                if (first > 50)
                {
                    s = new StringBuilder().Append(minValueLabel)
                                           .Append(first)
                                           .ToString();
                }
                else if (first < 50)
                {
                    s = new StringBuilder().Append(second)
                                           .Append(maxValueLabel)
                                           .ToString();
                }
                else
                {
                    s = minValueLabel + "><" + maxValueLabel;
                }
            }
            else
            {
                // Shows both shares with their letters, for example "L25/75R".
                s = new StringBuilder().Append(minValueLabel)
                                       .Append(first)
                                       .Append("/")
                                       .Append(second)
                                       .Append(maxValueLabel)
                                       .ToString();
            }

            return new ValueDisplayText(s);
        }

        private static ValueDisplayText SingleValuePanDisplayString(
            double panValue,
            double minValue,
            double maxValue,
            char minValueLabel,
            char maxValueLabel,
            char? zeroValueLabel = null,
            double displayValueForMaxValue = 100)
        {
            // The multiplier scales maxValue to displayValueForMaxValue, 100 by default. For -1..1
            // it is 100, so -1 maps to -100, 0.25 to 25 and 1 to 100.
            double multiplier = displayValueForMaxValue / maxValue;
            string displayValueString;

            int value = Convert.ToInt32(multiplier * panValue);
            int valueAtMinimum = Convert.ToInt32(multiplier * minValue);
            int valueAtMaximum = Convert.ToInt32(multiplier * maxValue);

            // The min and max labels are tested before the zero label. For a 0..1 range, 0 equals
            // valueAtMinimum and shows the min letter, so the zero label can only appear when zero
            // lies strictly inside the range. Interior values get an explicit "+" when positive,
            // for example "+25".
            if (value == valueAtMinimum)
                displayValueString = minValueLabel.ToString();
            else if (value == valueAtMaximum)
                displayValueString = maxValueLabel.ToString();
            else if (zeroValueLabel != null && value == 0)
                displayValueString = zeroValueLabel.Value.ToString();
            else
                displayValueString = (value > 0 ? "+" : "") + value;

            return new ValueDisplayText(displayValueString);
        }

        private static ValueDisplayText FrequencyDisplayString(double frequencyValue, double travelMax, DisplayAs displayAs)
        {
            // The control-value kind holds thousandths, so both the value and TravelMax are
            // multiplied by 1000. This puts the kHz test and the decimal choice on the same Hz
            // scale.
            double frequency = displayAs == DisplayAs.FrequencyWithControlValue ? frequencyValue * 1000 : frequencyValue;
            double maxFrequency = displayAs == DisplayAs.FrequencyWithControlValue ? travelMax * 1000 : travelMax;
            ValueDisplayText displayText;

            // With ConstantUnitsFrequencyDisplay on, the kind alone picks the unit: the
            // control-value kind is always kHz and plain Frequency is always Hz, even above 1000.
            // With it off, anything from 1000 up is kHz, so 2500 shows "2.50" kHz.
            if (ConstantUnitsFrequencyDisplay ? displayAs == DisplayAs.FrequencyWithControlValue : frequency >= 1000)
            {
                displayText = new ValueDisplayText((frequency / 1000).ToString("F2", CultureInfo.CurrentCulture))
                {
                    UnitsSuffix = "kHz"
                };
            }
            else
            {
                // Hz decimals depend on the top of the travel, not on the value: two places up to
                // 10, one up to 100, none beyond. Plugin matching forces one place. For example,
                // 440 with a 20000 maximum shows "440".
                string numDecimalPlacesFormatString = PluginMatchingTextValueDisplay
                                                           ? "F1"
                                                           : maxFrequency <= 10
                                                               ? "F2"
                                                               : maxFrequency <= 100
                                                                   ? "F1"
                                                                   : "F0";
                displayText = new ValueDisplayText(frequency.ToString(numDecimalPlacesFormatString, CultureInfo.CurrentCulture))
                {
                    UnitsSuffix = "Hz"
                };
            }

            // Both branches set only UnitsSuffix, so Units is copied from it here once.
            displayText.Units = displayText.UnitsSuffix;

            return displayText;
        }

        private static ValueDisplayText DelayDisplayString(double valueInRequestedUnits, DisplayUnits requestedDisplayUnits, bool displayPseudoInfinity)
        {
            // Pseudo-infinity is mapped before the unit switch, so every unit branch sees the
            // mapped value.
            if (displayPseudoInfinity)
                valueInRequestedUnits = RealValueConstants.MapPseudoInfinityToInfinity(valueInRequestedUnits);

            ValueDisplayText displayText;

            switch (requestedDisplayUnits)
            {
                case DisplayUnits.Samples:
                    // Samples are rounded half-to-even to a whole number and carry no suffix.
                    displayText = new ValueDisplayText(Convert.ToInt32(valueInRequestedUnits).ToString(CultureInfo.CurrentCulture));
                    break;
                case DisplayUnits.Seconds:
                    // Seconds show four decimals and milliseconds three. The length units and
                    // frames show two.
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F4", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "s"
                    };
                    break;
                case DisplayUnits.MilliSeconds:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F3", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "ms"
                    };
                    break;
                case DisplayUnits.Frames:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F2", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "Fr"
                    };
                    break;
                case DisplayUnits.Meters:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F2", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "m"
                    };
                    break;
                case DisplayUnits.Centimeters:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F2", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "cm"
                    };
                    break;
                case DisplayUnits.Feet:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F2", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "ft"
                    };
                    break;
                case DisplayUnits.Inches:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F2", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "in"
                    };
                    break;
                default:
                    // Unknown units are traced and shown with the culture's default "F" precision.
                    // No suffix is set, so Units below receives whatever UnitsSuffix holds by
                    // default.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "DelayDisplayString(): Don't know how to display as {0}", requestedDisplayUnits);
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F", CultureInfo.CurrentCulture));
                    break;
            }

            displayText.Units = displayText.UnitsSuffix;
            return displayText;
        }

        private static ValueDisplayText TimeDisplayString(double valueInRequestedUnits, DisplayUnits requestedDisplayUnits, DisplayAs displayAs, bool displayPseudoInfinity)
        {
            if (displayPseudoInfinity)
                valueInRequestedUnits = RealValueConstants.MapPseudoInfinityToInfinity(valueInRequestedUnits);
            ValueDisplayText displayText;

            switch (requestedDisplayUnits)
            {
                case DisplayUnits.MilliSeconds:
                    // In milliseconds, the control-value kind uses the "s" suffix. Under plugin
                    // matching it shows two decimals below 1 and one from 1 up; otherwise a null
                    // count lets StandardDisplayString choose. The plain Time kind uses "ms" with
                    // default decimals.
                    if (displayAs == DisplayAs.TimeWithControlValue)
                    {
                        displayText = StandardDisplayString(valueInRequestedUnits, "s",
                                                            PluginMatchingTextValueDisplay ? (int?)(valueInRequestedUnits < 1 ? 2 : 1) : (int?)null);
                    }
                    else
                    {
                        displayText = StandardDisplayString(valueInRequestedUnits, "ms");
                    }
                    break;
                case DisplayUnits.Bpm:
                    // BPM and minutes set SeparateUnitsWithSpace, and both round to whole numbers
                    // like seconds. Hz keeps three decimals.
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F0", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "BPM",
                        SeparateUnitsWithSpace = true
                    };
                    break;
                case DisplayUnits.Hz:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F3", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "Hz"
                    };
                    break;
                case DisplayUnits.Seconds:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F0", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "s"
                    };
                    break;
                case DisplayUnits.Minutes:
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F0", CultureInfo.CurrentCulture))
                    {
                        UnitsSuffix = "min",
                        SeparateUnitsWithSpace = true
                    };
                    break;
                default:
                    // Unknown units are traced and formatted with the default "F" precision and no
                    // suffix.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TimeDisplayString(): Don't know how to display as {0}", requestedDisplayUnits);
                    displayText = new ValueDisplayText(valueInRequestedUnits.ToString("F", CultureInfo.CurrentCulture));
                    break;
            }

            displayText.Units = displayText.UnitsSuffix;
            return displayText;
        }

        private static ValueDisplayText LoudnessDisplayString(double value, DisplayUnits requestedDisplayUnits)
        {
            // Each of the four loudness units maps to its suffix text. Any other unit drops
            // through to a plain number with an empty suffix.
            switch (requestedDisplayUnits)
            {
                case DisplayUnits.LkfsReplacementForLufsDeprecated:
                    return StandardDisplayString(value, "LKFS");
                case DisplayUnits.LufsReplacementForLkfsDeprecated:
                    return StandardDisplayString(value, "LUFS");
                case DisplayUnits.LkDeprecatedLkPlusTenLufs:
                    return StandardDisplayString(value, "LK");
                case DisplayUnits.LkPlusTenLufsReplacementForLkDeprecated:
                    return StandardDisplayString(value, "LU");
            }

            return StandardDisplayString(value, "");
        }
        
        private static ValueDisplayText AutoPanStepsDisplayString(double value)
        {
            // The infinity test uses the truncated value while the text uses "F0" rounding, so 3.7
            // is tested as 3 but shown as "4".
            if (!FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)value))
                return new ValueDisplayText(value.ToString("F0", CultureInfo.CurrentCulture));
            else
                return new ValueDisplayText("Infinity");
        }

        /// <summary>
        /// A single trace source is shared by every method here for conversion failures and unknown
        /// units.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealValueEventArgsDisplayHelper");
    }
}
