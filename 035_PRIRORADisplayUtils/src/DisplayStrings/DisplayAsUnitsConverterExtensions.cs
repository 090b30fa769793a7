/*
 * Converts control values between their native function units and user-selected display units,
 * using a shared static sample rate, frame rate and speed of sound. GetDisplayValue multiplies by
 * a factor and GetFunctionValue divides by the same factor, both obtained from
 * FunctionToDisplayFactor, which dispatches on DisplayAs to a per-quantity factor helper. Time
 * shown as frequency is handled separately as a reciprocal routed through DisplayAs.Hz. The
 * setters update the shared state and raise ConversionChanged so values already shown can be
 * converted again.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DisplayAsUnitsConverterExtensions
    {
        public delegate bool DelaySamplesToDisplayFactorCallbackDelegate(DisplayUnits displayUnits, out double conversionFactor);
        public delegate void SubscribeToChangesDelegate(EventHandler changesEventHandler);

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DisplayAsUnitsConverterExtensions");

        /// <summary>
        /// These values are shared by every conversion until a setter replaces them. The
        /// delay-sample factors read them on each call, so a change applies to the next conversion.
        /// </summary>
        private static SampleRate      s_sampleRate = SampleRate.Rate48000;
        private static CFrameRate      s_frameRate = new CFrameRate(eFrameRate.FPS24df);
        private static double          s_speedOfSound = 343.21;
        /// <summary>
        /// Raised with a null sender after each setter, even when the new value equals the old one.
        /// </summary>
        public static event EventHandler ConversionChanged;

        public static void SetSampleRate(SampleRate sampleRate)
        {
            s_sampleRate = sampleRate;
            ConversionChanged?.Invoke( null, EventArgs.Empty );
        }

        public static void SetFrameRate(CFrameRate frameRate)
        {
            s_frameRate = frameRate;
            ConversionChanged?.Invoke( null, EventArgs.Empty );
        }

        public static void SetSpeedOfSound(double speedOfSound)
        {
            s_speedOfSound = speedOfSound;
            ConversionChanged?.Invoke( null, EventArgs.Empty );
        }

        /// <summary>
        /// With DisplayUnits.Default the value passes through unchanged and true is returned.
        /// Otherwise the value is scaled by the factor, or converted by a reciprocal for time shown
        /// as frequency. On failure the factor is 1, so the value comes back unchanged alongside
        /// false.
        /// </summary>
        public static bool GetDisplayValue(this DisplayAs displayAs, double functionValue, DisplayUnits displayUnits, out double displayValue)
        {
            bool success = true;
            displayValue = functionValue;
            if( displayUnits != DisplayUnits.Default )
            {
                double conversionFactor;
                if( ( displayAs == DisplayAs.Time || displayAs == DisplayAs.TimeDisplayedAsMillis )
                 && ( displayUnits == DisplayUnits.FrequencyHz || displayUnits == DisplayUnits.FrequencyCPM ) )
                {
                    // Time 20 gives 1000/20 = 50 Hz, and TimeDisplayedAsMillis 0.02 gives
                    // 1000/(0.02*1000) = 50 Hz; CPM then yields 50*60 = 3000. A zero time divides
                    // to double infinity rather than throwing.
                    double hzFunctionValue = 1000 / ( displayAs == DisplayAs.TimeDisplayedAsMillis ? functionValue * 1000 : functionValue );
                    success = GetDisplayValue( DisplayAs.Hz, hzFunctionValue, displayUnits, out displayValue );
                }
                else
                {
                    success = displayAs.FunctionToDisplayFactor(displayUnits, out conversionFactor);
                    displayValue = functionValue * conversionFactor;
                }
            }
            return success;
        }

        /// <summary>
        /// This is the inverse of GetDisplayValue, with the same pass-through for Default and the
        /// same reciprocal special case. A round trip through both therefore returns the starting
        /// value, up to rounding, when the factor lookup succeeds.
        /// </summary>
        public static bool GetFunctionValue(this DisplayAs displayAs, double displayValue, DisplayUnits displayUnits, out double functionValue)
        {
            bool success = true;
            functionValue = displayValue;
            if (displayUnits != DisplayUnits.Default)
            {
                double conversionFactor;
                if (
                    (displayAs == DisplayAs.Time || displayAs == DisplayAs.TimeDisplayedAsMillis)
                    && (displayUnits == DisplayUnits.FrequencyHz || displayUnits == DisplayUnits.FrequencyCPM)
                   )
                {
                    double hzFunctionValue;
                    // The display value is first brought back to Hz, then inverted. For example,
                    // 3000 CPM becomes 3000/60 = 50 Hz, then 1000/50 = 20 for Time, or 0.02 for
                    // TimeDisplayedAsMillis after the division by 1000.
                    success = DisplayAs.Hz.GetFunctionValue(displayValue, displayUnits, out hzFunctionValue);
                    functionValue = 1000/hzFunctionValue;
                    if (displayAs == DisplayAs.TimeDisplayedAsMillis)
                    {
                        functionValue = functionValue/1000;
                    }
                }
                else
                {
                    success = displayAs.FunctionToDisplayFactor(displayUnits, out conversionFactor);
                    functionValue = displayValue / (double)conversionFactor;
                }
            }
            return success;
        }

        /// <summary>
        /// Gives the multiplier from function units to display units and whether the pair is
        /// supported. TimeDisplayedAsMillis and FrequencyDisplayedAsk reuse the plain time and
        /// frequency factors scaled by 1000, and FreqFilter is left at 1 for callers to handle.
        /// </summary>
        private static bool FunctionToDisplayFactor(this DisplayAs displayAs, DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success;

            if( displayUnits == DisplayUnits.Default )
            {
                conversionFactor = 1;
                success = true;
            }
            else
            {
                switch(displayAs)
                {
                    case DisplayAs.DelaySamples:
                        success = DelaySamplesToDisplayFactor(displayUnits, out conversionFactor);
                        break;
                    case DisplayAs.Time:
                    case DisplayAs.TimeDisplayedAsMillis:
                        success = TimeMsToDisplayFactor(displayUnits, out conversionFactor);
                        // Scaling by 1000 means a TimeDisplayedAsMillis value of 1.5 shown in
                        // TimeSeconds gives 1.5 * (1/1000) * 1000 = 1.5.
                        if (displayAs == DisplayAs.TimeDisplayedAsMillis)
                        {
                            conversionFactor = conversionFactor*1000;
                        }
                        break;
                    case DisplayAs.Hz:
                    case DisplayAs.FrequencyDisplayedAsk:
                        success = FrequencyToDisplayFactor(displayUnits, out conversionFactor);
                        // For FrequencyDisplayedAsk, a value of 2 shown in FrequencyHz gives 2 * 1
                        // * 1000 = 2000.
                        if (displayAs == DisplayAs.FrequencyDisplayedAsk)
                        {
                            conversionFactor = conversionFactor*1000;
                        }
                        break;
                    case DisplayAs.FreqFilter:
                        // No special code for converting this. /1000 handled in calling classes along
                        // with applying base function->display transformations.
                        success = true;
                        conversionFactor = 1;
                        break;
                    default:
                        // Unsupported DisplayAs values are logged and reported as a failure with a
                        // neutral factor of 1.
                        s_trace.TraceEvent(TraceEventType.Error, SeverityCategories.None, "Don't know how to convert from {0}", displayAs);
                        conversionFactor = 1;
                        success = false;
                        break;
                }
            }
            return success;
        }

        private static bool DelaySamplesToDisplayFactor(DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success = true;
            // This is seconds per sample, and the time and distance factors below are all
            // multiples of it.
            double fractionalTimePeriodOfSampleInSeconds = 1/SampleRateHelper.Rate(s_sampleRate);

            switch( displayUnits )
            {
                case DisplayUnits.TimeSeconds:
                    {
                        conversionFactor = fractionalTimePeriodOfSampleInSeconds;
                    }
                    break;
                case DisplayUnits.TimeMilliseconds:
                    {
                        conversionFactor = 1000*fractionalTimePeriodOfSampleInSeconds;
                    }
                    break;
                // Samples times seconds per sample times frames per second gives frames, using the
                // shared frame rate.
                case DisplayUnits.TimeTimecode:
                    {
                        double framesPerSecond = s_frameRate.AsDouble();
                        conversionFactor = fractionalTimePeriodOfSampleInSeconds*framesPerSecond;
                    }
                    break;
                default:
                    {
                        // Distance
                        double timePeriodOfSampleInSeconds = fractionalTimePeriodOfSampleInSeconds*s_speedOfSound;
                        // The variable holds the distance sound travels in one sample period, in
                        // metres. With a period of 1/48000 s and 343.21 m/s it is about 0.00715 m,
                        // giving about 0.715 cm, 0.0235 ft or 0.2815 in per sample. Any time unit
                        // not matched above, such as TimeMinutes, ends in this inner switch's
                        // error case.
                        switch( displayUnits )
                        {
                            case DisplayUnits.DistanceMeters:
                                {
                                    conversionFactor = timePeriodOfSampleInSeconds;
                                }
                                break;
                            case DisplayUnits.DistanceCentimeters:
                                {
                                    conversionFactor = 100 * timePeriodOfSampleInSeconds;
                                }
                                break;
                            case DisplayUnits.DistanceFeet:
                                {
                                    double feetPerMeter = 3.280839895;
                                    double timePeriodOfSampleInFeet = timePeriodOfSampleInSeconds*feetPerMeter;
                                    conversionFactor = timePeriodOfSampleInFeet;
                                }
                                break;
                            // The factor gives total inches per sample, which is feet per sample
                            // times 12.
                            case DisplayUnits.DistanceFeetAndInches:
                                {
                                    double feetPerMeter = 3.280839895;
                                    double inchesPerFoot = 12;
                                    double timePeriodOfSampleInFeet = timePeriodOfSampleInSeconds*feetPerMeter;
                                    conversionFactor = timePeriodOfSampleInFeet*inchesPerFoot;
                                }
                                break;
                            default:
                                {
                                    s_trace.TraceEvent(TraceEventType.Error, SeverityCategories.None, "DelaySamplesToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                                    success = false;
                                    conversionFactor = 1;
                                }
                                break;
                        }
                    }
                    break;
            }

            return success;
        }

        /// <summary>
        /// Factors are from milliseconds, so 90000 ms gives 90000/60000 = 1.5 minutes or 90
        /// seconds. Only seconds and minutes are supported.
        /// </summary>
        private static bool TimeMsToDisplayFactor(DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success = true;

            switch( displayUnits )
            {
                case DisplayUnits.TimeSeconds:
                    {
                        double secondsPerMillisecond = 1/(double)1000;
                        conversionFactor = secondsPerMillisecond;
                    }
                    break;
                case DisplayUnits.TimeMinutes:
                    {
                        double minutesPerMillisecond = 1/(double)60000;
                        conversionFactor = minutesPerMillisecond;
                    }
                    break;
                default:
                    {
                        s_trace.TraceEvent(TraceEventType.Error, SeverityCategories.None, "TimeMsToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                        success = false;
                        conversionFactor = 1;
                    }
                    break;
            }

            return success;
        }

        private static bool FrequencyToDisplayFactor(DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success = true;

            switch( displayUnits )
            {
                case DisplayUnits.FrequencyHz:
                    {
                        conversionFactor = 1;
                    }
                    break;
                // Cycles per minute are Hz times 60, so 2 Hz displays as 120.
                case DisplayUnits.FrequencyCPM:
                    {
                        double cpmPerHz = 60;
                        conversionFactor = cpmPerHz;
                    }
                    break;
                default:
                    {
                        s_trace.TraceEvent(TraceEventType.Error, SeverityCategories.None, "FrequencyToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                        success = false;
                        conversionFactor = 1;
                    }
                    break;
            }

            return success;
        }

    }
}
