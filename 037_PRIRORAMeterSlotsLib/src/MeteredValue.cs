/*
 * Reduces the bound meter slots to one number. Each raw reading is converted by the chosen method,
 * has Offset subtracted, and is folded into a running minimum or maximum that starts at NullValue.
 * NaN readings become NullValue, so they cannot move the result. The constructor runs Reset while
 * NullValue is still 0, so Value remains 0 until Refresh or Reset runs after NullValue is set.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredValue
    {
        public enum MultiSlotCombinationMethod
        {
            Min,
            Max,
        }
        public enum SlotValueConversionMethod
        {
            None,
            LinearToDb,
            PowerToLoudness,
            NaturalLogToDb,
        }

        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }
        public double NullValue { get; set; }
        public double Offset { get; set; }

        public SlotValueConversionMethod ConversionMethod { get; set; }
        public MultiSlotCombinationMethod CombinationMethod { get; set; }

        public double Value { get; private set; }

        public MeteredValue()
        {
            Reset();
        }

        private double RawToUsableValue(double rawMeterSlotValue)
        {
            switch (ConversionMethod)
            {
                case SlotValueConversionMethod.LinearToDb:
                    // Amplitude to dB; for example, 0.1 gives -20.
                    return 20 * Math.Log10(rawMeterSlotValue);

                case SlotValueConversionMethod.PowerToLoudness:
                    // Power to a loudness value: 10 log10 of the power minus 0.691; for example,
                    // 1.0 gives -0.691.
                    return -0.691 + 10 * Math.Log10(rawMeterSlotValue);

                case SlotValueConversionMethod.NaturalLogToDb:
                    // Divides by ln 10 to turn a natural log into a base-10 log before scaling by
                    // 20; for example, ln 10 ≈ 2.3026 gives 20.
                    return 20 * rawMeterSlotValue / Math.Log(10);

                default:
                    // None, and any other value, returns the raw reading unchanged.
                    return rawMeterSlotValue;
            }
        }

        public void Refresh()
        {
            double currentValue = NullValue;
            var meterInfoLocal = MeterInfo;

            if (meterInfoLocal != null && meterInfoLocal.MeterEntries != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double rawMeterSlotValue = MeterSlots.GetRawMeterValue(entry);
                    double usableValue = double.IsNaN(rawMeterSlotValue) ? NullValue : RawToUsableValue(rawMeterSlotValue) - Offset;

                    // The starting value acts as a bound. For example, with Min and a NullValue of
                    // 0, readings of -3 and -12 give -12, while a positive reading never replaces
                    // 0.
                    if (CombinationMethod == MultiSlotCombinationMethod.Min && usableValue < currentValue)
                    {
                        currentValue = usableValue;
                    }
                    else if (CombinationMethod == MultiSlotCombinationMethod.Max && usableValue > currentValue)
                    {
                        currentValue = usableValue;
                    }
                }
            }
 
            Value = currentValue;
        }

        public void Reset()
        {
            Value = NullValue;
        }
    }
}
