/*
 * Maps audio legs (a regularity, a regular number and a leg offset) onto input and output slots of
 * a gain matrix layer, and writes crosspoint gains into that layer. Subclasses supply the lookup
 * from a leg to a slot and the inclusive slot ranges. The base class turns single crosspoint
 * writes and whole-input or whole-output overrides into MaskingGainLayer.SetGain calls. An input
 * override walks every output slot for one input, and an output override walks every input slot
 * for one output; each slot gets either its listed gain or a shared default. Legs that resolve to
 * no slot are traced as errors and skipped, not thrown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
  /// <summary>
  /// The layer passed to each method is expected to span the slot ranges this applier reports;
  /// MixerGainApplier builds its layers from exactly these ranges.
  /// </summary>
  internal abstract class GainMatrixGainApplier
  {
    /// <summary>
    /// Immutable key naming one leg: the regularity, the regular number within it, and the leg
    /// offset within that regular. Subclasses resolve it to a slot.
    /// </summary>
    public class LegIdentifier
    {
      public AssignerRegularity Regularity { get; }
      public int Regular { get; }
      public int LegOffset { get; }

      public LegIdentifier(AssignerRegularity regularity, int regular, int legOffset)
      {
        Regularity = regularity;
        Regular = regular;
        LegOffset = legOffset;
      }

      public override string ToString()
      {
        return $"{Regularity} {Regular}, offset {LegOffset}";
      }
    }

    /// <summary>
    /// Pairs a leg with an optional gain. A null Gain is passed to SetGain unchanged, which the
    /// clear paths and the monitor solo path rely on.
    /// </summary>
    public class LegIdentifierAndGain
    {
      public LegIdentifier LegIdentifier { get; }
      public double? Gain { get; }

      public LegIdentifierAndGain(LegIdentifier legIdentifier, double? gain)
      {
        LegIdentifier = legIdentifier;
        Gain = gain;
      }

      public LegIdentifierAndGain(AssignerRegularity regularity, int regular, int legOffset, double? gain) :
          this(new LegIdentifier(regularity, regular, legOffset), gain)
      {
      }

      /// <summary>
      /// Prints the gain with six decimals, for example "…, gain: 0.500000", or prints "null" when
      /// there is no value.
      /// </summary>
      public override string ToString()
      {
        return string.Format(CultureInfo.InvariantCulture, "{0}, gain: {1}", LegIdentifier,
          Gain.HasValue ? string.Format("{0:F6}", Gain) : "null");
      }
    }

    /// <summary>
    /// Shared by all subclasses; it receives errors for unresolved legs and verbose per-crosspoint
    /// traces.
    /// </summary>
    private static readonly SeverityTraceSource s_trace =
        new SeverityTraceSource("GainMatrixGainApplier", SourceLevels.Information);


    /// <summary>
    /// Return null when the leg has no slot. Every caller treats null as a traced error and writes
    /// nothing for that leg.
    /// </summary>
    protected abstract int? GetInputSlot(AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset);
    protected abstract int? GetOutputSlot(AssignerRegularity destRegularity, int destRegular, int destLegOffset);

    /// <summary>
    /// Bounds are inclusive: the override loops run from min to max with &lt;=, so a range of 0..3
    /// covers four slots.
    /// </summary>
    public abstract void GetInputSlotRange(out int minInputSlot, out int maxInputSlot);
    public abstract void GetOutputSlotRange(out int minOutputSlot, out int maxOutputSlot);

    /// <summary>
    /// Writes one gain at (output, input). The input slot is checked first, so when both legs fail
    /// only the input error is traced. Nothing is written unless both legs resolve.
    /// </summary>
    public void ApplyCrosspointGain(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer, AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset, 
        AssignerRegularity destRegularity, int destRegular, int destLegOffset, double gain)
    {
      int? inputSlot = GetInputSlot(sourceRegularity, sourceRegular, sourceLegOffset);
      int? outputSlot = GetOutputSlot(destRegularity, destRegular, destLegOffset);
      if (!inputSlot.HasValue)
      {
        s_trace.TraceEvent(TraceEventType.Error, $"ApplyMatrixCrosspointGain: Failed to find input slot for {sourceRegularity}, {sourceRegular}, offset {sourceLegOffset}");
        return;
      }
      if (!outputSlot.HasValue)
      {
        s_trace.TraceEvent(TraceEventType.Error, $"ApplyMatrixCrosspointGain: Failed to find output slot for {destRegularity}, {destRegular}, {destLegOffset}");
        return;
      }

      // The message is built inside a lambda, so its formatting cost arises only if the trace call
      // evaluates it.
      s_trace.TraceVerboseIfEnabled(() =>
        $"ApplyMatrixCrosspointGain source {sourceRegularity} {sourceRegular}, offset {sourceLegOffset}, dest {destRegularity} {destRegular}, offset {destLegOffset}:\n  applying gain {gain:F8} to layer {gainMatrixLayer.LayerName} input {inputSlot}, output {outputSlot}.");

      // SetGain takes the output slot first and the input slot second.
      gainMatrixLayer.SetGain(outputSlot.Value, inputSlot.Value, gain);
    }

    // destsAndGains should be null to clear.
    private void SetOrClearCrosspointOverrideForInput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        IReadOnlyList<LegIdentifierAndGain> destsAndGains, double? gainForOtherDests)
    {
      // The range is read before the input lookup. If the input leg has no slot, the method
      // returns without touching any crosspoint.
      int minOutputSlot;
      int maxOutputSlot;
      GetOutputSlotRange(out minOutputSlot, out maxOutputSlot);

      int? inputSlot = GetInputSlot(sourceRegularity, sourceRegular, sourceLegOffset);
      if (!inputSlot.HasValue)
      {
        s_trace.TraceEvent(TraceEventType.Error, $"SetOrClearCrosspointOverrideForInput: Failed to find input slot for {sourceRegularity}, {sourceRegular}, offset {sourceLegOffset}");
        return;
      }

      // Build a map from output slot to specified gain.
      Dictionary<int, double?> outputSlotsToGains = new Dictionary<int, double?>();
      // With null destsAndGains the map stays empty, so every output slot in the range falls
      // through to gainForOtherDests.
      if (destsAndGains != null)
      {
        foreach (var legInfo in destsAndGains)
        {
          int? outputSlot = GetOutputSlot(legInfo.LegIdentifier);
          if (!outputSlot.HasValue)
          {
            s_trace.TraceEvent(TraceEventType.Error, $"SetOrClearCrosspointOverrideForInput: Failed to find output slot for {legInfo.LegIdentifier}");
            continue;
          }

          // Dictionary.Add throws ArgumentException if two listed legs resolve to the same output
          // slot, so a destination must not be listed twice.
          outputSlotsToGains.Add(outputSlot.Value, legInfo.Gain);
        }
      }
      
      // Example: with outputs 0..3, one listed leg at slot 2 with gain 0.5, and gainForOtherDests
      // 0.0, this writes 0.0, 0.0, 0.5 and 0.0 for this input.
      for (int outputSlot = minOutputSlot; outputSlot <= maxOutputSlot; ++outputSlot)
      {
        double? matchedGain;
        if (!outputSlotsToGains.TryGetValue(outputSlot, out matchedGain))
        {
          // Assume that every output slot that was specified gets the specified gain, and the rest get gainForOtherDests.
          matchedGain = gainForOtherDests;
        }

        s_trace.TraceVerboseIfEnabled(() =>
        {
          string gainStr = matchedGain.HasValue ? matchedGain.Value.ToString(CultureInfo.InvariantCulture) : "Null";
          return $"SetOrClearCrosspointOverrideForInput source {sourceRegularity} {sourceRegular}, offset {sourceLegOffset}: applying gain {gainStr} to layer {gainMatrixLayer.LayerName}  input {inputSlot}, output {outputSlot}.";
        });

        // A null matchedGain is written as null; the clear overload makes every output slot for
        // this input null this way.
        gainMatrixLayer.SetGain(outputSlot, inputSlot.Value, matchedGain);
      }
    }

    /// <summary>
    /// All overloads route into the same private method. gainForOtherDests defaults to 0.0, so
    /// unlisted destinations are written as zero gain unless the caller passes another value or
    /// null.
    /// </summary>
    public void SetCrosspointOverrideForInput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        IReadOnlyList<LegIdentifierAndGain> destsAndGains, double? gainForOtherDests = 0.0)
    {
      SetOrClearCrosspointOverrideForInput(gainMatrixLayer, sourceRegularity, sourceRegular, sourceLegOffset, destsAndGains, gainForOtherDests);
    }

    public void SetCrosspointOverrideForInput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        LegIdentifierAndGain destAndGain, double? gainForOtherDests = 0.0)
    {
      SetOrClearCrosspointOverrideForInput(gainMatrixLayer, sourceRegularity, sourceRegular, sourceLegOffset, 
          new [] {destAndGain}, gainForOtherDests);
    }

    /// <summary>
    /// Passes no list, so the single gain, which may be null, is written to every output slot for
    /// this input.
    /// </summary>
    public void SetCrosspointOverrideForInput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        double? gainForAllDests)
    {
      SetOrClearCrosspointOverrideForInput(gainMatrixLayer, sourceRegularity, sourceRegular, sourceLegOffset, null, gainForAllDests);
    }

    /// <summary>
    /// Routes the input solely to one destination: that output slot gets 1.0 and every other output
    /// slot gets 0.0.
    /// </summary>
    public void SetCrosspointOverrideForInput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        LegIdentifier onlyFeedDest)
    {
      SetOrClearCrosspointOverrideForInput(gainMatrixLayer,
          sourceRegularity, sourceRegular, sourceLegOffset,
          new LegIdentifierAndGain[] {new LegIdentifierAndGain(onlyFeedDest, 1.0)}, 0.0);
    }

    /// <summary>
    /// Writes null to every output slot for the input, overwriting whatever the overloads above
    /// wrote there.
    /// </summary>
    public void ClearCrosspointOverrideForInput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset)
    {
      SetOrClearCrosspointOverrideForInput(gainMatrixLayer, sourceRegularity, sourceRegular, sourceLegOffset, null, null);
    }

    // sourcesAndGains should be null to clear.
    private void SetOrClearCrosspointOverrideForOutput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset,
        IReadOnlyList<LegIdentifierAndGain> sourcesAndGains, double? gainForOtherSources)
    {
      // Mirrors the input-side method with input and output swapped: one output slot against every
      // input slot in the input range.
      int minInputSlot;
      int maxInputSlot;
      GetInputSlotRange(out minInputSlot, out maxInputSlot);

      int? outputSlot = GetOutputSlot(destRegularity, destRegular, destLegOffset);
      if (!outputSlot.HasValue)
      {
        s_trace.TraceEvent(TraceEventType.Error, $"SetOrClearCrosspointOverrideForOutput: Failed to find input slot for {destRegularity}, {destRegular}, offset {destLegOffset}");
        return;
      }

      // Build a map from input slot to specified gain.
      Dictionary<int, double?> inputSlotsToGains = new Dictionary<int, double?>();
      // Null sourcesAndGains leaves the map empty, so gainForOtherSources lands on every input
      // slot. As on the input side, duplicate source slots make Add throw.
      if (sourcesAndGains != null)
      {
        foreach (var legInfo in sourcesAndGains)
        {
          int? inputSlot = GetInputSlot(legInfo.LegIdentifier);
          if (!inputSlot.HasValue)
          {
            s_trace.TraceEvent(TraceEventType.Error, $"SetOrClearCrosspointOverrideForOutput: Failed to find output slot for {legInfo.LegIdentifier}");
            continue;
          }

          inputSlotsToGains.Add(inputSlot.Value, legInfo.Gain);
        }
      }

      // Example: with inputs 0..2, sources at slots 0 and 2 with null gain, and
      // gainForOtherSources 0.0, this writes null, 0.0, null for this output.
      // ApplyCrosspointMonitorSolo uses this pattern while solo is active.
      for (int inputSlot = minInputSlot; inputSlot <= maxInputSlot; ++inputSlot)
      {
        double? matchedGain;
        if (!inputSlotsToGains.TryGetValue(inputSlot, out matchedGain))
        {
          // Assume that every input slot that was specified gets the specified gain, and the rest get gainForOtherSources.
          matchedGain = gainForOtherSources;
        }

        s_trace.TraceVerboseIfEnabled(() =>
        {
          string gainStr = matchedGain.HasValue ? matchedGain.Value.ToString(CultureInfo.InvariantCulture) : "Null";
          return $"SetOrClearCrosspointOverrideForOutput dest {destRegularity} {destRegular}, offset {destLegOffset}: applying gain {gainStr} to layer {gainMatrixLayer.LayerName} input {inputSlot}, output {outputSlot}.";
        });

        // Uses the same argument order as the input side: output slot first, then input slot.
        gainMatrixLayer.SetGain(outputSlot.Value, inputSlot, matchedGain);
      }
    }

    /// <summary>
    /// Defaults unlisted sources to 0.0 gain, as the input-side overload does for destinations.
    /// </summary>
    public void SetCrosspointOverrideForOutput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset,
        IReadOnlyList<LegIdentifierAndGain> sourcesAndGains, double? gainForOtherSources = 0.0)
    {
      SetOrClearCrosspointOverrideForOutput(gainMatrixLayer, destRegularity, destRegular, destLegOffset, sourcesAndGains, gainForOtherSources);
    }

    public void SetCrosspointOverrideForOutput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset,
        LegIdentifierAndGain sourceAndGain, double? gainForOtherSources = 0.0)
    {
      SetOrClearCrosspointOverrideForOutput(gainMatrixLayer,
          destRegularity, destRegular, destLegOffset,
          new [] {sourceAndGain}, gainForOtherSources);
    }

    public void SetCrosspointOverrideForOutput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset,
        double? gainForAllSources)
    {
      SetOrClearCrosspointOverrideForOutput(gainMatrixLayer, destRegularity, destRegular, destLegOffset, null, gainForAllSources);
    }

    /// <summary>
    /// Feeds this output from one source only: 1.0 from that input slot and 0.0 from every other.
    /// </summary>
    public void SetCrosspointOverrideForOutput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset,
        LegIdentifier onlyFeedFromSource)
    {
      SetOrClearCrosspointOverrideForOutput(gainMatrixLayer,
          destRegularity, destRegular, destLegOffset,
          new LegIdentifierAndGain[] {new LegIdentifierAndGain(onlyFeedFromSource, 1.0)}, 0.0);
    }

    /// <summary>
    /// Writes null to every input slot for this output.
    /// </summary>
    public void ClearCrosspointOverrideForOutput(TalbeVik.GainMatrix.MaskingGainLayer gainMatrixLayer,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset)
    {
      SetOrClearCrosspointOverrideForOutput(gainMatrixLayer, destRegularity, destRegular, destLegOffset, null, null);
    }

    /// <summary>
    /// Convenience lookups that unpack a LegIdentifier into the abstract per-field overloads.
    /// </summary>
    private int? GetInputSlot(LegIdentifier sourceLegIdentifier)
    {
      return GetInputSlot(sourceLegIdentifier.Regularity, sourceLegIdentifier.Regular, sourceLegIdentifier.LegOffset);
    }

    private int? GetOutputSlot(LegIdentifier destLegIdentifier)
    {
      return GetOutputSlot(destLegIdentifier.Regularity, destLegIdentifier.Regular, destLegIdentifier.LegOffset);
    }
  }
}
