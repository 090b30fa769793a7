/*
 * Turns typed text into a real control value for a prepared control. RealParseString first lets a
 * format-specific parser read pan labels, ratios, frequency units or keywords. It then tries
 * infinity text when a travel limit is very large, and last falls back to stripping the text down
 * to digits, dots and minus signs. The resulting display value is converted by the display
 * format's function and clamped to the travel range. Pan parsing follows the global single-value
 * pan option, and frequency parsing follows the constant-units option.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    internal static class RealValueEventArgsParseHelper
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RealValueEventArgsParseHelper));

        /// <summary>
        /// Returns true only when a value was parsed and lands inside the travel range. A value
        /// clamped to TravelMin or TravelMax still sets realValueEventArgs but returns false, so
        /// callers should check the out value as well as the result.
        /// </summary>
        internal static bool RealParseString(
            this string realValueString, RealPrepareEventArgs prepareEventArgs, out RealValueEventArgs realValueEventArgs)
        {
            realValueEventArgs = null;
            var parseSuccess = false;
            // Stays null when no format-specific rule set a value, which sends the text to the
            // generic numeric parse below.
            double? displayVal = null;
            // Only ParseFreq changes this, so unit-scaled frequency input is multiplied after the
            // generic parse.
            var valueMultiplier = 1.0;
            switch (prepareEventArgs.DisplayAs)
            {
                case DisplayAs.PluginPan:
                    if (ParsePluginPan(realValueString, prepareEventArgs, out displayVal) == false)
                    {
                        return false;
                    }

                    break;
                // Fall through on purpose
                case DisplayAs.CenterPan:
                case DisplayAs.LeftRightPan:
                    // Left/right pan runs from -1 to 1 with 'C' as the zero label. The front/rear
                    // and Z pans below run from 0 to 1 and have no zero label.
                    if (ParsePan(realValueString, out displayVal, -1, 1, 'L', 'R', 'C') == false)
                    {
                        return false;
                    }
                    break;
                case DisplayAs.FrontRearPan:
                    if (ParsePan(realValueString, out displayVal, 0.0, 1.0, 'F', 'R') == false)
                    {
                        return false;
                    }
                    break;
                case DisplayAs.ZPan:
                    if (ParsePan(realValueString, out displayVal, 0, 1.0, 'B', 'T') == false)
                    {
                        return false;
                    }
                    break;
                case DisplayAs.PercentRatio:
                    if (ParsePercentRatio(realValueString, out displayVal) == false)
                    {
                        return false;
                    }
                    break;
                case DisplayAs.Ratio:
                    if (ParseRatio(ref realValueString, prepareEventArgs, out displayVal) == false)
                    {
                        return false;
                    }
                    break;
                case DisplayAs.Parametric:
                case DisplayAs.Freq:
                    if (ParseFreq(realValueString, prepareEventArgs, out displayVal, ref valueMultiplier) == false)
                    {
                        return false;
                    }
                    break;
                // The three keyword formats each catch one word, ignoring case. Any other text
                // goes on to numeric parsing.
                case DisplayAs.Level:
                    if (string.Compare(realValueString, "Off", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayVal = -10000;
                    }
                    break;
                case DisplayAs.Ms:
                    if (string.Compare(realValueString, "Infinity", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayVal = int.MaxValue;
                    }
                    break;
                case DisplayAs.Nanoseconds:
                    if (string.Compare(realValueString, "None", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayVal = 1;
                    }
                    break;
            }

            // Infinity text is tried only when a travel limit lies beyond ±1e11. If that limit is
            // itself finite, a matched infinity becomes ±1e12 rather than the infinite value.
            if (displayVal.HasValue == false)
            {
                if (prepareEventArgs.TravelMax > 1e11)
                {
                    displayVal = CheckForSpecialDoubleVal(double.PositiveInfinity, realValueString);
                    if (displayVal.HasValue && !double.IsPositiveInfinity(prepareEventArgs.TravelMax))
                    {
                        displayVal = 1e12;
                    }
                }

                if (displayVal.HasValue == false && prepareEventArgs.TravelMin < -1e11)
                {
                    displayVal = CheckForSpecialDoubleVal(double.NegativeInfinity, realValueString);
                    if (displayVal.HasValue && !double.IsNegativeInfinity(prepareEventArgs.TravelMin))
                    {
                        displayVal = -1e12;
                    }
                }
            }

            if (displayVal.HasValue == false)
            {
                // Keeps only digits, dots and minus signs, so "-3.5 dB" becomes "-3.5". The
                // multiplier then scales it: e.g. "2k" on a Freq control is read as 2, multiplied
                // by 1000, giving 2000.
                var cleanedString = Regex.Replace(realValueString, "[^.0-9-]", string.Empty);
                if (double.TryParse(cleanedString, out var parsedVal))
                {
                    displayVal = parsedVal * valueMultiplier;
                }
                else
                {
                    s_trace.TraceEvent(
                        TraceEventType.Warning, 0, "RealParseString could not parse a valid real value from string '{0}'",
                        realValueString);
                    return false;
                }
            }

            s_trace.TraceEvent(
                TraceEventType.Verbose, 0, "RealParseString has valid display value of {0}", displayVal.Value);

            // GetFunctionValue maps the display value into the control's function value using the
            // display units. If it fails, the out args stay null and false is returned.
            if (prepareEventArgs.DisplayAs.GetFunctionValue(displayVal.Value, prepareEventArgs.DisplayUnits, out var functionValue))
            {
                // Out-of-range results are clamped but leave parseSuccess false; e.g. with
                // TravelMax 10, an input that maps to 12 yields args of 10 and a false return.
                if (functionValue < prepareEventArgs.TravelMin)
                {
                    functionValue = prepareEventArgs.TravelMin;
                }
                else if (functionValue > prepareEventArgs.TravelMax)
                {
                    functionValue = prepareEventArgs.TravelMax;
                }
                else
                {
                    parseSuccess = true;
                }

                realValueEventArgs = new RealValueEventArgs(functionValue);
            }

            return parseSuccess;
        }

        /// <summary>
        /// Compares the start of the text, ignoring case, with the current culture's string for the
        /// given infinity, so trailing characters after it are allowed.
        /// </summary>
        private static double? CheckForSpecialDoubleVal(double specialValue, string valueString)
        {
            var specialValStr = specialValue.ToString(CultureInfo.CurrentCulture);
            if (valueString.StartsWith(specialValStr, StringComparison.InvariantCultureIgnoreCase))
            {
                return specialValue;
            }

            return null;
        }

        /// <summary>
        /// Returns false only when the text equals the keyword but no allowed endstop has travel
        /// beyond its scaled limit. The min endstop is checked before the max. When the text
        /// differs from the keyword, it returns true with a null value and the caller parses
        /// normally.
        /// </summary>
        private static bool CheckForSpecialEndstopValue(
            RealPrepareEventArgs realPrepareArgs, string valueString, string endstopValueString,
            bool appliesAtMinEndstop, bool appliesAtMaxEndstop, out double? newDisplayVal)
        {
            newDisplayVal = null;
            if (string.Compare(valueString, endstopValueString, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (appliesAtMinEndstop && realPrepareArgs.TravelMin < realPrepareArgs.ScaledMin)
                {
                    newDisplayVal = realPrepareArgs.TravelMin;
                }
                else if (appliesAtMaxEndstop && realPrepareArgs.TravelMax > realPrepareArgs.ScaledMax)
                {
                    newDisplayVal = realPrepareArgs.TravelMax;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses between the single-value format (a lone label or a signed number) and the
        /// two-value format (a slash-separated pair) from a global option.
        /// </summary>
        private static bool ParsePan(
            string panValueString, out double? newDisplayVal, double minValue, double maxValue,
            char minValueLabel, char maxValueLabel, char? zeroValueLabel = null)
        {
            return Options.Options.SingleValueTextPanDisplay
                ? ParseSingleValuePan(
                    panValueString, out newDisplayVal, minValue, maxValue, minValueLabel, maxValueLabel, zeroValueLabel)
                : ParseDoubleValuePan(panValueString, out newDisplayVal, minValue, maxValue, minValueLabel, maxValueLabel);
        }

        /// <summary>
        /// Reads a percentage p and maps it linearly, so that p = 0 gives maxValue and p = 100
        /// gives minValue. The joined labels, such as "L&gt;&lt;R", mean p = 50, the midpoint.
        /// </summary>
        private static bool ParseDoubleValuePan(string panValueString, out double? newDisplayVal, double minValue, double maxValue, char minValueLabel, char maxValueLabel)
        {
            newDisplayVal = null;
            double percentage;
            if (string.Compare(panValueString, minValueLabel + "><" + maxValueLabel, StringComparison.OrdinalIgnoreCase) == 0)
            {
                percentage = 50;
            }
            else
            {
                // With a slash, only the part before it is read. Without one, text containing the
                // max label counts from the other end; e.g. "R20" on the -1..1 pan gives p = 80
                // and the value 1 + (-2 × 0.8) = -0.6.
                var slashPosition = panValueString.IndexOf('/');
                var noSlashOrInvalid = slashPosition == -1;

                var isRightValue = slashPosition == -1 && panValueString.ToUpper(CultureInfo.InvariantCulture).Contains(char.ToUpper(maxValueLabel, CultureInfo.InvariantCulture).ToString());

                string cleanDouble;
                if (noSlashOrInvalid)
                {
                    // Minus signs are dropped here, so p is never negative. Text with no digits
                    // makes double.Parse throw FormatException, and the method returns false.
                    cleanDouble = Regex.Replace(panValueString, "[^.0-9]", string.Empty);
                }
                else
                {
                    var firstString = panValueString.Substring(0, slashPosition);
                    cleanDouble = Regex.Replace(firstString, "[^.0-9]", string.Empty);
                }

                try
                {
                    percentage = double.Parse(cleanDouble, CultureInfo.CurrentCulture);
                    if (isRightValue)
                    {
                        percentage = 100 - percentage;
                    }
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            newDisplayVal = maxValue + ((minValue - maxValue) * (percentage / 100));
            return true;
        }

        /// <summary>
        /// A bare label gives minValue, maxValue, or 0 for the zero label. Otherwise a signed
        /// number is scaled so that displayValueForMaxValue (100) maps to maxValue; e.g. "L40" on
        /// -1..1 gives -40 / 100 × 1 = -0.4.
        /// </summary>
        private static bool ParseSingleValuePan(string panValueString, out double? newDisplayVal, double minValue, double maxValue, char minValueLabel, char maxValueLabel, char? zeroValueLabel = null, double displayValueForMaxValue = 100)
        {
            newDisplayVal = null;
            if (string.Compare(panValueString, minValueLabel.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                newDisplayVal = minValue;
            }
            else if (string.Compare(panValueString, maxValueLabel.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                newDisplayVal = maxValue;
            }
            else if (zeroValueLabel.HasValue && string.Compare(panValueString, zeroValueLabel.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                newDisplayVal = 0;
            }
            else
            {
                var cleanDouble = Regex.Replace(panValueString, "[^.+\\-0-9]", string.Empty);

                try
                {
                    var parsedVal = double.Parse(cleanDouble, CultureInfo.CurrentCulture);
                    // The min label acts as a sign only when the range has a negative minimum. For
                    // the 0..1 pans a label letter leaves the sign unchanged.
                    if (minValue < 0 && panValueString.ToUpper(CultureInfo.InvariantCulture).Contains(char.ToUpper(minValueLabel, CultureInfo.InvariantCulture).ToString()))
                    {
                        parsedVal = -Math.Abs(parsedVal);
                    }

                    newDisplayVal = parsedVal / displayValueForMaxValue * maxValue;
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A lone L, C or R gives TravelMin, 0 or TravelMax. Anything else is read as a signed
        /// number and used directly as the display value. Empty text, or prepare args that are not
        /// real, fail.
        /// </summary>
        private static bool ParsePluginPan(
            string pluginPanValueString, PrepareEventArgs prepareEventArgs, out double? newDisplayVal)
        {
            newDisplayVal = null;
            if (string.IsNullOrEmpty(pluginPanValueString))
            {
                return false;
            }

            if (!(prepareEventArgs is RealPrepareEventArgs real))
            {
                return false;
            }

            if (string.Equals(pluginPanValueString, "L", StringComparison.OrdinalIgnoreCase))
            {
                newDisplayVal = real.TravelMin;
            }
            else if (string.Equals(pluginPanValueString, "C", StringComparison.OrdinalIgnoreCase))
            {
                newDisplayVal = 0;
            }
            else if (string.Equals(pluginPanValueString, "R", StringComparison.OrdinalIgnoreCase))
            {
                newDisplayVal = real.TravelMax;
            }
            else
            {
                try
                {
                    var cleanDouble = Regex.Replace(pluginPanValueString, "[^.+\\-0-9]", string.Empty);
                    newDisplayVal = double.Parse(cleanDouble, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads "a:b" as the percentage b makes of a + b; e.g. "3:1" gives 100 × 1 / 4 = 25. Text
        /// without a colon returns true with no value, so the generic numeric parse handles it.
        /// </summary>
        private static bool ParsePercentRatio(string ratioValueString, out double? newDisplayVal)
        {
            newDisplayVal = null;
            var colonPosition = ratioValueString.IndexOf(':');
            if (colonPosition == -1)
            {
                return true;
            }

            var first = ratioValueString.Substring(0, colonPosition);
            var second = ratioValueString.Remove(0, colonPosition + 1);
            try
            {
                var firstNum = double.Parse(first, CultureInfo.CurrentCulture);
                var secondNum = double.Parse(second, CultureInfo.CurrentCulture);

                newDisplayVal = 100 * secondNum / (firstNum + secondNum);
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops everything from the colon on, so "4:1" is read as "4". The shortened text is
        /// passed back through ref, so the generic parse in RealParseString sees it. The
        /// infinite-ratio keyword applies at the max endstop only.
        /// </summary>
        private static bool ParseRatio(ref string ratioValueString, RealPrepareEventArgs prepareEventArgs, out double? newDisplayVal)
        {
            var colonPosition = ratioValueString.IndexOf(':');
            if (colonPosition >= 0)
            {
                ratioValueString = ratioValueString.Substring(0, colonPosition);
            }

            if (CheckForSpecialEndstopValue(
                    prepareEventArgs, ratioValueString, DisplayStringConstants.InfiniteRatioString, false, true, out newDisplayVal) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The off keyword may apply at either endstop. Otherwise a multiplier is chosen for the
        /// generic parse: text containing "k" means thousands, text containing "hz" means units,
        /// and a bare number follows the constant-units option.
        /// </summary>
        private static bool ParseFreq(string freqValueString, RealPrepareEventArgs prepareEventArgs, out double? newDisplayVal, ref double parsedValueMultiplier)
        {
            if (CheckForSpecialEndstopValue(
                    prepareEventArgs, freqValueString, DisplayStringConstants.FreqOffString, true, true, out newDisplayVal) == false)
            {
                return false;
            }

            if (newDisplayVal.HasValue == false)
            {
                double newMultiplier;
                if (freqValueString.ToLower(CultureInfo.CurrentCulture).Contains("k"))
                {
                    newMultiplier = 1000;
                }
                else if (freqValueString.ToLower(CultureInfo.CurrentCulture).Contains("hz"))
                {
                    newMultiplier = 1;
                }
                else
                {
                    if (Options.Options.ConstantUnitsFrequencyDisplay)
                    {
                        newMultiplier = prepareEventArgs.DisplayAs == DisplayAs.Parametric ? 1000 : 1;
                    }
                    else
                    {
                        newMultiplier = 1;
                    }
                }

                // For Parametric the multiplier is divided by 1000. So "2k" gives 2 × 1 = 2,
                // "500Hz" gives 500 × 0.001 = 0.5, and a bare "3" gives 3 with the option on or
                // 0.003 with it off.
                parsedValueMultiplier = prepareEventArgs.DisplayAs == DisplayAs.Parametric ? newMultiplier / 1000 : newMultiplier;
            }

            return true;
        }
    }
}
