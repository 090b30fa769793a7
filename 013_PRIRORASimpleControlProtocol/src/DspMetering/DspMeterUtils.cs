/*
 * Decodes a meter table message from the DSP into meter slots. WriteSignalAndOverloadValues reads
 * the table index and meter count from the header. It clamps the count to the data actually
 * present and to the destination's capacity. It then splits each 16-bit meter word into an
 * overload flag and a signal level from 0 to 1. DspMeterValuesCacheSlotSetter is a destination
 * that writes each update into a MeterValuesCache.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;


namespace PRIRORA.SimpleControlProtocol.DspMetering
{
   public static class DspMeterUtils

   {
      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspMeterUtils", SourceLevels.Information);
      /// <summary>
      /// Limits how often the error traces below are written, since meter messages arrive often.
      /// </summary>
      private static readonly IThrottles s_traceThrottler = new HotThrottler(0.2, 1000u, 0.5);

      /// <summary>
      /// Header layout: table index at byte 4, meter count at byte 6, meter words from byte 8, each
      /// 2 bytes, read in the host's byte order by BitConverter.
      /// </summary>
      private const int MeterTableHeaderLen = 8;
      private const int TableIndexOffset = 4;
      private const int NumberOfMetersOffset = 6;
      private const int MeterValueSize = 2;

      private const int SignalMask = 0x7fff;

      private const int MinExpectedDataLenBytes = 10;


      /// <summary>
      /// meterNumOffset shifts the table index into the destination's slot numbering; maxNumMeters
      /// bounds the table index plus the count.
      /// </summary>
      public static void WriteSignalAndOverloadValues(ISetsMeterSlot<double, double?, bool> meterValuesDestination, int meterNumOffset, int maxNumMeters, byte[] inputData)
      {
         if (inputData.Length < MinExpectedDataLenBytes)
         {
            if (!s_traceThrottler.ShouldThrottle())
            {
               s_trace.TraceEvent(TraceEventType.Error, $"WriteSignalAndOverloadValues: {meterValuesDestination.DiagName}: bad input data length {inputData.Length}");
            }
         }

         Int32 tableIndex = BitConverter.ToInt16(inputData, TableIndexOffset);
         Int32 numberOfMeters = BitConverter.ToInt16(inputData, NumberOfMetersOffset);
         Int32 dataLenOfMeters = inputData.Length - MeterTableHeaderLen;

         // sanity checks: 
         // 1. DSP says there should be "numberOfMeters" values in the vector, check the array len plausibility.
         // 2. Filter out -ve tableIndex
         // 3. Make sure meter destination doesn't overflow allowed buffer.

         if (numberOfMeters != dataLenOfMeters / MeterValueSize)
         {
            if (!s_traceThrottler.ShouldThrottle())
            {
               s_trace.TraceEvent(TraceEventType.Error, $"WriteSignalAndOverloadValues: {meterValuesDestination.DiagName}: Meter count {numberOfMeters} does not agree with array data len {inputData.Length} ");
            }
            // Example: a 14-byte buffer has 6 data bytes, so at most 3 meters are read even if the
            // header claims 5.
            numberOfMeters = Math.Min(numberOfMeters, dataLenOfMeters / MeterValueSize);
         }

         if (tableIndex < 0)
         {
            if (!s_traceThrottler.ShouldThrottle())
            {
               s_trace.TraceEvent(TraceEventType.Error, $"WriteSignalAndOverloadValues: {meterValuesDestination.DiagName}: Meter table index {tableIndex} isn't valid.");
            }
            numberOfMeters = 0;
         }

         // Example: maxNumMeters 10, tableIndex 8 and count 4 give 12, so the count drops to 2 and
         // only slots 8 and 9 (plus meterNumOffset) are written.
         if ((numberOfMeters + tableIndex) > maxNumMeters)
         {
            if (!s_traceThrottler.ShouldThrottle())
            {
               s_trace.TraceEvent(TraceEventType.Error, $"WriteSignalAndOverloadValues: {meterValuesDestination.DiagName}: Meter number {numberOfMeters}, table index {tableIndex} exceeds permitted maxNumMeters {maxNumMeters}");
            }
            numberOfMeters = maxNumMeters - tableIndex;
         }

         // Figure out where the first meter belongs in the cache
         int meterSlotOffset = meterNumOffset + tableIndex;
         for (int i = 0; i < numberOfMeters; i++)
         {
            int dataOffset = i * MeterValueSize;
            UInt16 meterWord = BitConverter.ToUInt16(inputData, MeterTableHeaderLen + dataOffset);
            // The top bit is the overload flag: 0xC000 gives overload true.
            bool overload = (meterWord >> 15) > 0;

            // the lower 15 bits give the signal level, normalised to the range 0..1
            double signal;
            // 0xC000 masked gives 0x4000, and 16384 / 32767 ≈ 0.5; a word of 0x7FFF gives 1.0.
            signal = ((double)(meterWord & SignalMask)) / SignalMask;
               
            // This message carries no peak value, so peak is passed as null.
            meterValuesDestination.UpdateMeter(meterSlotOffset, signal, null, overload);
            meterSlotOffset++;
         }


      }
   }

   /// <summary>
   /// Forwards each meter update straight to the cache.
   /// </summary>
   public class DspMeterValuesCacheSlotSetter : MeterValuesCacheSlotSetter<double, double?, bool>
   {
      public DspMeterValuesCacheSlotSetter(string diagName, MeterValuesCache cache, short meterType) : base(diagName, cache, meterType)
      {
      }

      public override void UpdateMeter(int slot, double signalValue, double? peakValue, bool overloadState)
      {
         UpdateMeterInCache(slot, signalValue, peakValue, overloadState);
      }

   }

}
