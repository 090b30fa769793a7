/*
 * A processing block that mirrors three DSP-reported parameters: sample rate, clock source and
 * clock valid. For Prirora12 regularities, the constructor builds parameter numbers, asks
 * DspManagerStore for a generic function per parameter, stores each one and subscribes to its
 * change event; any failed lookup is traced as an error. A sample-rate change is converted to a
 * SampleRate enum, sent to a read-only display function and used to switch per-channel ADAT
 * source-valid LEDs. Clock source and clock valid changes are only traced. Other regularities get
 * no functions and no subscriptions.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.UtilsLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.TalbeVik;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib
{
   internal class DigitalAudioParamProcessingBlock : ProcessingBlock
   {
      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DigitalAudioParamProcessingBlock", SourceLevels.Information);

      /// <summary>
      /// These fields are set only through the out arguments of the DspManagerStore calls in the
      /// constructor; when a parameter number is null that call is skipped and the field stays
      /// null.
      /// </summary>
      private readonly ParameterIntGenericFunction m_reportedIntSampleRateFunction = null;
      private readonly ParameterSelectionGenericFunction<SyncSource> m_reportedClockSourceFunction = null;
      private readonly ParameterBoolGenericFunction m_reportedClockValidFunction = null;

      /// <summary>
      /// Created only when the sample-rate function was obtained; it starts at SampleRate.Unknown
      /// and SampleRateChanged pushes every later value through it.
      /// </summary>
      private readonly ReadonlyEnumAssignerFunction<SampleRate> m_reportedSampleRateAssignerFunction = null;

      private static readonly string[] s_sampleRateLegends = new string[] { "SRte", "SRate", "Sample Rate" };
      private static readonly string[] s_clockSourceLegends = new string[] { "CSrc", "Clock Source" };
      private static readonly string[] s_clockValidLegends = new string[] { "CVld", "Clock Valid" };
      private static readonly string[] s_sourceValidLegends = new string[] { "Vld", "Valid", "Source Valid" };

      /// <summary>
      /// One LED function per ADAT channel, keyed by regularity and regular. It is filled only when
      /// the sample-rate function was obtained, and left empty otherwise.
      /// </summary>
      private readonly Dictionary<RegularAndRegularity, ReadonlyLedAssignerFunction> m_adatSourceValidFunctions;
      /// <summary>
      /// Maps each ADAT channel regularity to a multiplier on the per-rate channel count;
      /// Prirora12AdatIn uses 1. It stays null for non-Prirora12 regularities.
      /// </summary>
      private readonly IReadOnlyDictionary<AssignerRegularity, int>                   m_adatChanRegularities;

      public DigitalAudioParamProcessingBlock(AssignerRegularity regularity, int regular) : base(regularity, regular, AutoSection.TestAndSetup)
      {
         m_adatSourceValidFunctions = new Dictionary<RegularAndRegularity, ReadonlyLedAssignerFunction>();

         DspItemNumber reportedIntSampleRateNumber = null;
         DspItemNumber reportedClockSourceNumber = null;
         DspItemNumber reportedClockValidNumber = null;


         // Only Prirora12 regularities have parameter numbers. Any other regularity leaves all
         // three null, so every lookup below fails and is traced.
         if (Regularity.IsPrirora12Regularity())
         {
            // PRIRORA12 Specific
            reportedIntSampleRateNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.SAMPLE_RATE);
            reportedClockSourceNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.CLOCK_SELECTION);
            reportedClockValidNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.CLOCK_VALID);

            m_adatChanRegularities = new Dictionary<AssignerRegularity, int>
            {
               { AssignerRegularity.Prirora12AdatIn, 1 },
            };
         }
         else
         {
            s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {Regularity}");
         }

         // The null check short-circuits, so with no parameter number the store is never asked and
         // the error below reports an empty number.
         if( (reportedIntSampleRateNumber != null) &&
             DspManagerStore.Instance.GetParameterIntGenericFunction(reportedIntSampleRateNumber, new FunctionId("ReportedIntSampleRate", regularity, regular), s_sampleRateLegends,
                                                                      GenericFunctionStorageClass.ProductData, OnConnectionDataFlow.RequestValueFromDsp, out m_reportedIntSampleRateFunction) )
         {
            StoreFunction(m_reportedIntSampleRateFunction);

            // The assignment inside the call both keeps the reference in the field and registers
            // the function with the block.
            StoreAssignerFunction(m_reportedSampleRateAssignerFunction = new ReadonlyEnumAssignerFunction<SampleRate>("ReportedSampleRate", regularity, regular, 0, SampleRate.Unknown, s_sampleRateLegends));

            if (m_adatChanRegularities != null)
            {
               foreach (var adatChanRegularity in m_adatChanRegularities.Keys)
               {
                  foreach (int regular1 in adatChanRegularity.AllRegulars())
                  {
                     m_adatSourceValidFunctions.Add(new RegularAndRegularity(adatChanRegularity, regular1),
                                                    new ReadonlyLedAssignerFunction("SourceValid", adatChanRegularity, regular1, 0, LedValueEventArgs.Off, s_sourceValidLegends));
                  }
               }
            }
            
            m_reportedIntSampleRateFunction.ParameterChanged += SampleRateChanged;
            // Called once directly so the display and the LEDs reflect the current DSP value at
            // once instead of waiting for the first change event.
            SampleRateChanged(this, EventArgs.Empty);
         }
         else
         {
            s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {reportedIntSampleRateNumber} on Path {Regularity} {Regular}");
         }

         if ( (reportedClockSourceNumber != null) &&
              DspManagerStore.Instance.GetParameterSelectionGenericFunction(reportedClockSourceNumber, new FunctionId("ClockSource", regularity, regular), s_clockSourceLegends, GenericFunctionStorageClass.ProductData, 
                                                                            OnConnectionDataFlow.RequestValueFromDsp, out m_reportedClockSourceFunction, Prirora12ClockSourceHelpers.ToSyncSource, Prirora12ClockSourceHelpers.ToPrirora12DspValue) )
         {
            StoreFunction(m_reportedClockSourceFunction);

            // Unlike sample rate, there is no initial call here, so the clock source is traced
            // only after its first change.
            m_reportedClockSourceFunction.ParameterChanged += ClockSourceChanged;
         }
         else
         {
            s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {reportedClockSourceNumber} on Path {Regularity} {Regular}");
         }

         if ((reportedClockValidNumber != null) &&
             DspManagerStore.Instance.GetParameterBoolGenericFunction(reportedClockValidNumber, new FunctionId("ClockValid", regularity, regular), BoolValueEventArgs.False, s_clockValidLegends,
                                                                      GenericFunctionStorageClass.ProductData, OnConnectionDataFlow.RequestValueFromDsp, out m_reportedClockValidFunction))
         {
            StoreFunction(m_reportedClockValidFunction);

            m_reportedClockValidFunction.ParameterChanged += ClockValidChanged;
         }
         else
         {
            s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {reportedClockValidNumber} on Path {Regularity} {Regular}");
         }
      }

      private void SampleRateChanged(object sender, EventArgs e)
      {
         var intSr = m_reportedIntSampleRateFunction.CurrentIntValue;
         // A rate integer the helper cannot map gives null, which becomes the default SampleRate
         // value rather than an exception.
         var enumSr = SampleRateHelper.ConvertToSampleRate(intSr).GetValueOrDefault();

         s_trace.TraceEvent(TraceEventType.Information, $"Reported SampleRate now {enumSr} ({intSr})");

         m_reportedSampleRateAssignerFunction.SendToDisplays(EnumValueEventArgs<SampleRate>.GetEnumValueEventArgs(enumSr));

         // Channel count for this rate as reported by AdatUtils; it caps how many LEDs per ADAT
         // regularity are lit below.
         var numAdatChannels = AdatUtils.NumAdatChannels(intSr);

         // Adat version
         foreach (var kvPair in m_adatSourceValidFunctions)
         {
            var adatChanRegularity = kvPair.Key.Regularity;
            var adatChanRegular = kvPair.Key.Regular;

            if (m_adatChanRegularities.TryGetValue(adatChanRegularity, out int numChannels))
            {
               var numEnabledChannels = numChannels * numAdatChannels;

               // A channel's offset is its regular minus the regularity's lowest regular. With a
               // multiplier of 1 and, say, 4 channels at this rate, offsets 0 to 3 light On and
               // offset 4 and above go Off.
               kvPair.Value.SendLedValueToDisplays((adatChanRegular - adatChanRegularity.Min() < numEnabledChannels) ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
            else
            {
               s_trace.TraceEvent(TraceEventType.Error, $"SampleRateChanged failed to find chan regularities entry for {adatChanRegularity}");
            }
         }
      }

      private void ClockSourceChanged(object sender, EventArgs e)
      {
         var clockSourceValue = m_reportedClockSourceFunction.CurrentEnumValue.EnumValue;

         s_trace.TraceEvent(TraceEventType.Information, $"Reported ClockSource now {clockSourceValue}");
      }

      private void ClockValidChanged(object sender, EventArgs e)
      {
         bool clockValidValue = m_reportedClockValidFunction.CurrentBoolValue.BoolValue;

         // An invalid clock is traced as a warning and a valid clock as information, so loss of
         // clock stands out in the trace.
         s_trace.TraceEvent(clockValidValue ? TraceEventType.Information : TraceEventType.Warning, "Reported ClockValid state now "+ (clockValidValue ? "Valid" : "Invalid"));
      }
   }
}
