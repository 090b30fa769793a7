/*
 * An enum centre-section function that selects the loopback source and sends it to the DSP. It
 * offers only the listed LoopbackSource values, starts at DefaultPrirora12, is shown as mono with
 * the loopback legends and stores its choice in centre-section file storage. The constructor finds
 * the loopback-source selection coefficients for the Prirora12 regularity. UpdateHardware converts
 * the current value to a Prirora12 DSP value and sends it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;

internal class LoopbackSourceFunction : EnumGenericFunction<LoopbackSource>
{
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LoopbackSourceFunction));

    private static readonly string[] s_legends =
        ["Loopback Source", "MON LB"];
    /// <summary>
    /// The initial value, DefaultPrirora12, is also the first entry in the list of valid sources.
    /// </summary>
    private static readonly EnumValueEventArgs<LoopbackSource> s_initVal = EnumValueEventArgs<LoopbackSource>.GetEnumValueEventArgs(LoopbackSource.DefaultPrirora12);

    /// <summary>
    /// Only these values can be chosen; adding a source here also needs a mapping in
    /// ToPrirora12DspValue or UpdateHardware will log an error.
    /// </summary>
    private static readonly IReadOnlyList<LoopbackSource> s_validLoopbackSources = new List<LoopbackSource>()
    {
        LoopbackSource.DefaultPrirora12,
        LoopbackSource.RoomMonitorsEnd,
        LoopbackSource.MonitorLineInputs,
        LoopbackSource.MonitorFeedLineInputsPreFader,
        LoopbackSource.MonitorFeedEngineeringInputsPreFader,
        LoopbackSource.ExternalInputsDefaultPrirora12
    };

    private readonly IReadOnlyList<SelectionDspCoefficient> m_loopbackSourceDspCoefficients;

    public LoopbackSourceFunction(string name, AssignerRegularity regularity, int regular, int index) : base(s_initVal, s_validLoopbackSources, false)
    {
        SetFunctions(
            new EnumGenericAssignerFunction<LoopbackSource>(name, regularity, regular, index, s_legends, this, DisplayAs.Mono),
            new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.CentreSection), new NoGenericGrouping(this));

        DspItemNumber? itemNumber = null;
        if (regularity.IsPrirora12Regularity())
        {
            itemNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.LOOPBACK_SOURCE);
        }
        else
        {
            s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
        }

        // With a regularity other than Prirora12, itemNumber stays null and the store lookup is
        // skipped, so the coefficient list stays null and UpdateHardware sends nothing.
        if (itemNumber == null
            || !Singleton<DspManagerStore>.Instance.GetSelectionDspCoefficients(itemNumber, regularity, regular, out m_loopbackSourceDspCoefficients))
        {
            s_trace.TraceEvent(TraceEventType.Error, $"Failed to find Loopback Source coefficients for {itemNumber} (regularity {regularity}, regular {regular})");
        }
    }

    protected override void UpdateHardware()
    {
        LoopbackSource loopbackSource = CurrentEnumValue.EnumValue;

        s_trace.TraceEvent(TraceEventType.Verbose, "Setting Loopback Source to {0}", loopbackSource);

        // Conversion yields null for a source that has no Prirora12 value; then nothing is sent,
        // so this call leaves the hardware setting unchanged, and an error is logged.
        ushort? prirora12DspValue = loopbackSource.ToPrirora12DspValue();

        if (prirora12DspValue != null)
        {
            // After a failed coefficient lookup the list is null and this send is a no-op.
            m_loopbackSourceDspCoefficients?.SendCoefficient(prirora12DspValue.Value);
        }
        else
        {
            s_trace.TraceEvent(TraceEventType.Error, $"{this} Failed to convert {loopbackSource} to firmware value");
        }
    }
}
