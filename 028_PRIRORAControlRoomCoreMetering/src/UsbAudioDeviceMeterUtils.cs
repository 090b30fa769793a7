/*
 * Decodes a USB audio meter response (an 8-byte header followed by 16-bit meter words) into a
 * MeterValuesCache, and maps a meter domain and type to a GUI meter group.
 * WriteSignalAndOverloadValues checks the length, clamps the meter count against the array data,
 * the table index and the caller's maximum, reads peak-hold and overload durations from
 * MeterSettings, then writes each meter's level and overload flag. Errors are traced only when the
 * shared throttler allows it.
 */
using System;
using System.Linq;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Utilities for processing USB Audio Input device meter data
    /// </summary>
    public static class UsbAudioDeviceMeterUtils
    {
        static readonly SeverityTraceSource s_trace;
        /// <summary>
        /// A single throttler is shared by every call and meter type, so one busy stream of bad
        /// packets can suppress error traces for the others.
        /// </summary>
        static readonly IThrottles s_traceThrottler;

        // the 8-byte (4 short) header of the meter response has an offset of
        // the meter table for the requested meter type, and a count of the number
        // of meters being returned
        const int MeterTableHeaderLen = 8;
        /// <summary>
        /// Byte offsets inside the header: the table index sits at bytes 4 and 5, the meter count
        /// at bytes 6 and 7, each read as a signed 16-bit value.
        /// </summary>
        const int TableIndexOffset = 4;
        const int NumberOfMetersOffset = 6;
        const int MeterValueSize = 2;

        //mask to remove the meter overload bit
        const int SignalMask = Int16.MaxValue;

        //8 bytes min for meter header + minimum of 1 meter value (2bytes)
        const int MinExpectedDataLenBytes = 10;

        static UsbAudioDeviceMeterUtils() {
            s_trace = new SeverityTraceSource("UsbDeviceMeterUtils",
                System.Diagnostics.SourceLevels.Warning);
            s_traceThrottler = new HotThrottler(0.2, 1000, 0.5);
        }

        public static void WriteSignalAndOverloadValues(
            MeterValuesCache destinationCache, short meterType, int meterNumOffset, int maxNumMeters, 
            byte[] inputData) {
          
            // Anything under 10 bytes holds no complete meter word, so nothing is written; a null
            // array is logged with length 0.
            if (inputData == null || inputData.Length < MinExpectedDataLenBytes) {
                if (!s_traceThrottler.ShouldThrottle()) { 
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 
                        $"WriteSignalAndOverloadValues: Type {meterType}: bad input data length {inputData?.Length ?? 0}"); 
                }
                return;
            }

            int tableIndex = BitConverter.ToInt16(inputData, TableIndexOffset);
            int numMetersFromHw = BitConverter.ToInt16(inputData, NumberOfMetersOffset);
            // For example, an 18-byte packet leaves 10 bytes of meter data, which is 5 meters.
            int arrayDataLength = inputData.Length - MeterTableHeaderLen;
            int numMetersFromArrayData = arrayDataLength / MeterValueSize;

            // prefer actual amount in array data as numMeters, in case one doesn't match
            if (numMetersFromHw != numMetersFromArrayData) {
                if (!s_traceThrottler.ShouldThrottle()) { 
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        $"WriteSignalAndOverloadValues: Type {meterType}: Meter count {numMetersFromHw} does not agree with array data len {inputData.Length} ");
                }
                // Taking the smaller count keeps reads inside the array: a header claiming 8
                // meters with only 5 words present writes 5.
                numMetersFromHw = Math.Min(numMetersFromHw, numMetersFromArrayData);
            }

            if (tableIndex < 0) { 
                if (!s_traceThrottler.ShouldThrottle()) {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        $"WriteSignalAndOverloadValues: Type {meterType}: Meter table index {tableIndex} isn't valid.");
                }
                // A negative table index writes no meters at all.
                numMetersFromHw = 0;
            }

            if (numMetersFromHw + tableIndex > maxNumMeters) { 
                if (!s_traceThrottler.ShouldThrottle()) {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        $"WriteSignalAndOverloadValues: Type {meterType}: Meter number {numMetersFromHw}, " +
                        $"table index {tableIndex} exceeds permitted maxNumMeters {maxNumMeters}");
                }

                // For example, with a maximum of 16, table index 12 and 6 meters, 18 exceeds 16 so
                // only 4 meters are written; a table index above the maximum gives a negative
                // count and the loop does nothing.
                numMetersFromHw = maxNumMeters - tableIndex;
            }

            double peakValueDurationInSeconds = Singleton<MeterSettings>.Instance
                .GetPeakHoldDurationForDomainAndType(destinationCache.Domain, meterType);
            double overloadDurationInSeconds = Singleton<MeterSettings>.Instance
                .GetOverloadDurationForDomainAndType(destinationCache.Domain, meterType);

            // The packet's first meter lands at the caller's offset plus the table index, and
            // later meters follow consecutively.
            int meterNum = meterNumOffset;
            meterNum += tableIndex;
            for (int i = 0; i < numMetersFromHw; i++) {
                int inputDataOffset = i * MeterValueSize;
                ushort rawValue = BitConverter.ToUInt16(inputData, MeterTableHeaderLen + inputDataOffset);
                // Bit 15 is the overload flag and the low 15 bits the level scaled to 0..1: 0xFFFF
                // gives overload at 1.0, 0x8000 overload at 0.0, 0x7FFF no overload at 1.0.
                bool overload = (rawValue >> 15) > 0;
                double meterValue = (rawValue & SignalMask) / (double)SignalMask;

                destinationCache.UpdateMeter(meterType, meterNum, meterValue, null, overload, 
                    peakValueDurationInSeconds, overloadDurationInSeconds);
               
                meterNum++;
            }
        }

        public static GuiMeterGroup GuiMeterGroupFromMeterDomainAndMeterType(MeterDomain domain, short meterType) {
            if (domain == MeterDomain.UsbAudioDevice) {
                if (meterType == 0)
                    return GuiMeterGroup.GMG_Prirora12UsbAudioDevice;
                
                // Only meter type 0 in the UsbAudioDevice domain maps to a group; any other type
                // or domain asserts and returns the group value 0.
                PriroraAssert.Assert(false, "Unknown USB Audio meter type " + meterType.ToString());
                return 0;
            }
            
            PriroraAssert.Assert(false, "Bad meter domain " + domain.ToString());
            return 0;
        }
    }
}
