/*
 * Singleton that owns the gain matrix layers for the Prirora12 mixer and talkback paths and routes
 * crosspoint requests to them. The constructor builds two slot appliers from gain table
 * addressers, and from their slot ranges it builds two layer chains. The first chain runs
 * crosspoint gains into monitor solo, direct input, virtual AFL buses, coefficient flattening and
 * a mixer coefficient layer. The second is a separate talkback send chain ending in a talkback
 * coefficient layer. Each public method checks that the regularities belong to the Prirora12 path,
 * picks the applier and the target layer, and hands the write to GainMatrixGainApplier;
 * unsupported regularities are traced and ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.GainMatrix;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
  internal class MixerGainApplier : UtilsLib.Singleton<MixerGainApplier>
  {
    private static readonly SeverityTraceSource s_trace =
        new SeverityTraceSource("MixerGainApplier", SourceLevels.Information);


    /// <summary>
    /// Both appliers are GainAddresserGainMatrixGainApplier instances. This one maps mixer input
    /// and output legs; the next maps talkback source and destination legs.
    /// </summary>
    private readonly GainMatrixGainApplier m_prirora12GainMatrixGainApplier;
    private readonly GainMatrixGainApplier m_prirora12TalkbackSendGainApplier;

    /// <summary>
    /// The first three layers are entry points into one chain, and callers write into whichever
    /// layer holds the kind of gain they set. The talkback layer heads its own chain.
    /// </summary>
    private readonly MaskingGainLayer m_prirora12CrosspointGainLayer;
    private readonly MaskingGainLayer m_prirora12MonitorSoloLayer;
    private readonly MaskingGainLayer m_prirora12DirectInputLayer;
    private readonly MaskingGainLayer m_prirora12TalkbackSendGainLayer;


    public MixerGainApplier()
    {
      var gainMatrixGainApplier = new GainAddresserGainMatrixGainApplier(
          Prirora12MixerInputGainTableAddresser.Instance, Prirora12MixerOutputGainTableAddresser.Instance);
      m_prirora12GainMatrixGainApplier = gainMatrixGainApplier;

      // The mixer applier's ranges size every masking and virtual bus layer of the mixer chain, so
      // its slot numbers are valid at each of those stages.
      int minInputSlot, maxInputSlot, minOutputSlot, maxOutputSlot;
      m_prirora12GainMatrixGainApplier.GetInputSlotRange(out minInputSlot, out maxInputSlot);
      m_prirora12GainMatrixGainApplier.GetOutputSlotRange(out minOutputSlot, out maxOutputSlot);
      m_prirora12CrosspointGainLayer = new MaskingGainLayer("CrosspointGains",
          minOutputSlot, maxOutputSlot, minInputSlot, maxInputSlot);


      // Monitor solo - Muted, MALT to monitor
      m_prirora12CrosspointGainLayer.SetNextLayer(
          m_prirora12MonitorSoloLayer = new MaskingGainLayer("MonitorSolo",
          minOutputSlot, maxOutputSlot, minInputSlot, maxInputSlot), true);


      // Direct input - muted, muted
      m_prirora12MonitorSoloLayer.SetNextLayer(
          m_prirora12DirectInputLayer = new MaskingGainLayer("DirectInput",
          minOutputSlot, maxOutputSlot, minInputSlot, maxInputSlot), true);

      // Direct input to AFLs - muted, muted
      var percentOfAFLSlots = gainMatrixGainApplier.OutputGainTableAddresser.NumSlotsAfterAndIncludingRegularity(
          AssignerRegularity.MALT);

      // Takes the value the output addresser returns for slots at and after the MALT regularity.
      var prirora12VirtualBusLayer = new VirtualBusApplyingLayer("VirtualAFLs",
          minOutputSlot, maxOutputSlot, minInputSlot, maxInputSlot, percentOfAFLSlots);

      // Concatenate direct input and virtual AFL buses
      m_prirora12DirectInputLayer.SetNextLayer(prirora12VirtualBusLayer, true);

      // Chain virtual bus processing
      GainMatrixLayer prirora12LastLayer = prirora12VirtualBusLayer;
      // Sized from the virtual bus layer's output bounds (MinOutputX..MaxOutputX and
      // MinOutputY..MaxOutputY), not from the raw slot ranges, so it matches what that layer
      // emits.
      var flatteningLayer =
          new MatrixFlatteningLayer("CoefficientFlattening",
              MatrixFlatteningLayer.FlatteningOrientation.TopDownThenLeftRight,
              prirora12LastLayer.MinOutputX, prirora12LastLayer.MaxOutputX,
              prirora12LastLayer.MinOutputY, prirora12LastLayer.MaxOutputY);
      // prirora12LastLayer is advanced after each link so that the next layer attaches to the
      // current tail.
      prirora12LastLayer.SetNextLayer(flatteningLayer, true);
      prirora12LastLayer = flatteningLayer;

      // Concatenate coefficient multiplication (only one layer of type Prirora12MixerCrosspointCoefficientGainMatrixLayer to be created)
      prirora12LastLayer.SetNextLayer(new Prirora12MixerCrosspointCoefficientGainMatrixLayer(1), true);


      // The talkback chain uses its own addressers and ranges. The range variables are reused, so
      // the mixer values are overwritten here once the mixer chain is complete.
      m_prirora12TalkbackSendGainApplier = new GainAddresserGainMatrixGainApplier(
          Prirora12TalkbackSourceGainAddresser.Instance, Prirora12TalkbackDestGainAddresser.Instance);
      m_prirora12TalkbackSendGainApplier.GetInputSlotRange(out minInputSlot, out maxInputSlot);
      m_prirora12TalkbackSendGainApplier.GetOutputSlotRange(out minOutputSlot, out maxOutputSlot);
      m_prirora12TalkbackSendGainLayer = new MaskingGainLayer("TalkbackSendGains",
          minOutputSlot, maxOutputSlot, minInputSlot, maxInputSlot);
      m_prirora12TalkbackSendGainLayer.SetNextLayer(new Prirora12TalkbackSendCoefficientGainMatrixLayer(1), true);
    }

    /// <summary>
    /// Talkback sources go to the talkback send layer and everything else goes to the crosspoint
    /// layer. Both branches require the source and destination to be Prirora12 path regularities.
    /// </summary>
    public void ApplyCrosspointGain(AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset, double gain)
    {
      if (sourceRegularity == AssignerRegularity.TalkbackSource)
      {
        s_trace.TraceVerboseIfEnabled(() =>
          $"Writing Talkback gain {gain} for {sourceRegularity} {sourceRegular} offset {sourceLegOffset} to {destRegularity} {destRegular} offset {destLegOffset}.");

        GainMatrixGainApplier applier = null;
        MaskingGainLayer gainMatrixLayer = null;

        if (Prirora12PathConfig.IsPrirora12PathRegularity(sourceRegularity) && Prirora12PathConfig.IsPrirora12PathRegularity(destRegularity))
        {
          applier = m_prirora12TalkbackSendGainApplier;
          gainMatrixLayer = m_prirora12TalkbackSendGainLayer;
        }
        else
        {
          s_trace.TraceEvent(TraceEventType.Error, $"ApplyCrosspointGain given unsupported talkback regularities source: {sourceRegularity} dest: {destRegularity}");
        }

        // applier stays null for unsupported regularities, so after the error is traced the
        // null-conditional call skips the write.
        applier?.ApplyCrosspointGain(gainMatrixLayer, 
          sourceRegularity, sourceRegular, sourceLegOffset, 
          destRegularity, destRegular, destLegOffset, gain);
      }
      else
      {
        s_trace.TraceVerboseIfEnabled(() =>
          $"ApplyCrosspointGain source {sourceRegularity} {sourceRegular}, offset {sourceLegOffset}, dest {destRegularity} {destRegular}, offset {destLegOffset}:\n  applying gain {gain:F8} via gain matrix.");

        GainMatrixGainApplier applier = null;
        MaskingGainLayer gainMatrixLayer = null;

        if (Prirora12PathConfig.IsPrirora12PathRegularity(sourceRegularity) && Prirora12PathConfig.IsPrirora12PathRegularity(destRegularity))
        {
          applier = m_prirora12GainMatrixGainApplier;
          gainMatrixLayer = m_prirora12CrosspointGainLayer;
        }
        else
        {
          s_trace.TraceEvent(TraceEventType.Error, $"ApplyCrosspointGain given unsupported regularities source: {sourceRegularity} dest: {destRegularity}");
        }

        applier?.ApplyCrosspointGain(gainMatrixLayer, 
          sourceRegularity, sourceRegular, sourceLegOffset, 
          destRegularity, destRegular, destLegOffset, gain);
      }
    }

    /// <summary>
    /// Uses the direct input layer: the source input feeds only the given destination at 1.0 and
    /// every other output at 0.0.
    /// </summary>
    public void ActivateCrosspointDirectInputBypass(AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset,
        AssignerRegularity destRegularity, int destRegular, int destLegOffset)
    {
      s_trace.TraceVerboseIfEnabled(() =>
        $"ActivateCrosspointDirectInputBypass source {sourceRegularity} {sourceRegular}, offset {sourceLegOffset}, dest {destRegularity} {destRegular}, offset {destLegOffset}.");

      GainMatrixGainApplier applier = null;
      MaskingGainLayer gainMatrixLayer = null;

      if (Prirora12PathConfig.IsPrirora12PathRegularity(sourceRegularity) && Prirora12PathConfig.IsPrirora12PathRegularity(destRegularity))
      {
        applier = m_prirora12GainMatrixGainApplier;
        gainMatrixLayer = m_prirora12DirectInputLayer;
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, $"ActivateCrosspointDirectInputBypass given unsupported regularities source: {sourceRegularity} dest: {destRegularity}");
      }

      applier?.SetCrosspointOverrideForInput(gainMatrixLayer, 
        sourceRegularity, sourceRegular, sourceLegOffset, 
        new GainMatrixGainApplier.LegIdentifier(destRegularity, destRegular, destLegOffset));
    }

    /// <summary>
    /// Only the source is checked, because clearing writes null to every output slot for that input
    /// and needs no destination.
    /// </summary>
    public void ClearCrosspointDirectInputBypass(AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset)
    {
      s_trace.TraceVerboseIfEnabled(() =>
        $"ClearCrosspointDirectInputBypass source {sourceRegularity} {sourceRegular}, offset {sourceLegOffset}.");

      GainMatrixGainApplier applier = null;
      MaskingGainLayer gainMatrixLayer = null;

      if (Prirora12PathConfig.IsPrirora12PathRegularity(sourceRegularity))
      {
        applier = m_prirora12GainMatrixGainApplier;
        gainMatrixLayer = m_prirora12DirectInputLayer;
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, $"ActivateCrosspointDirectInputBypass given unsupported regularity: {sourceRegularity}");
      }

      applier?.ClearCrosspointOverrideForInput(gainMatrixLayer, sourceRegularity, sourceRegular, sourceLegOffset);
    }

    /// <summary>
    /// Applies solo to the monitor solo layer one destination at a time: each monitor destination
    /// gets the listed solo sources at one gain and every other input at another.
    /// </summary>
    public void ApplyCrosspointMonitorSolo(
        IReadOnlyList<GainMatrixGainApplier.LegIdentifier> soloSourceLegIdentifiers,
        IReadOnlyList<GainMatrixGainApplier.LegIdentifier> monitorDestBusLegIdentifiers,
        bool soloActive)
    {
      // Source non-soloed inputs to specified gains.
      double? gainForSoloedInputs = soloActive ? null : 0.0;
      // With soloActive true, listed sources get null and all other inputs get 0.0 on each monitor
      // destination; soloActive swaps the two values.
      double? gainForNonSoloedInputs = soloActive ? 0.0 : null;

      // Built once and shared by every destination, so each monitor output receives the same
      // source pattern.
      List<GainMatrixGainApplier.LegIdentifierAndGain> legIdAndGains =
          new List<GainMatrixGainApplier.LegIdentifierAndGain>(soloSourceLegIdentifiers.Count);

      foreach (var legIdentifier in soloSourceLegIdentifiers)
      {
        legIdAndGains.Add(new GainMatrixGainApplier.LegIdentifierAndGain(legIdentifier, gainForSoloedInputs));
      }

      s_trace.TraceVerboseIfEnabled(() =>
          "ApplyCrosspointMonitorSolo: Solo sources:\n"
          + legIdAndGains.AsString(separateLines: true) + "\n"
          + "Non-solo source gain: " + (gainForNonSoloedInputs.HasValue ? $"{gainForNonSoloedInputs:F6}" : "null") + "\n"
          + "Monitor dests:\n" + monitorDestBusLegIdentifiers.AsString(separateLines: true)
      );

      // A destination with an unsupported regularity is traced and skipped; the remaining
      // destinations are still processed.
      foreach (var destLegIdentifer in monitorDestBusLegIdentifiers)
      {
        GainMatrixGainApplier applier = null;
        MaskingGainLayer gainMatrixLayer = null;

        if (Prirora12PathConfig.IsPrirora12PathRegularity(destLegIdentifer.Regularity))
        {
          applier = m_prirora12GainMatrixGainApplier;
          gainMatrixLayer = m_prirora12MonitorSoloLayer;
        }
        else
        {
          s_trace.TraceEvent(TraceEventType.Error, $"ApplyCrosspointMonitorSolo given unsupported regularity: {destLegIdentifer.Regularity}");
        }

        // A source listed twice, or two listed sources sharing one slot, makes the applier's
        // dictionary Add throw.
        applier?.SetCrosspointOverrideForOutput(gainMatrixLayer, destLegIdentifer.Regularity, destLegIdentifer.Regular, destLegIdentifer.LegOffset,
          legIdAndGains, gainForNonSoloedInputs);
      }
    }
  }
}
