/*
 * A boolean centre-section function whose value is sent to the mixer-disable DSP coefficients. The
 * constructor sets it up as a switch with the I/O legends, stores its state in centre-section file
 * storage and gives it no grouping. It then looks up the coefficient list for the Prirora12
 * regularity. UpdateHardware sends the current value to that list whenever the base class calls
 * it.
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

internal class IOModeFunction : BoolGenericFunction
{
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(IOModeFunction));

    private readonly IReadOnlyList<BoolDspCoefficient> m_mixerDisableDspCoefficients;

    private static readonly string[] s_legends = ["I/O", "I/O Mode"];
    /// <summary>
    /// The switch starts off false until a stored or assigned value replaces it.
    /// </summary>
    private static readonly BoolValueEventArgs s_initVal = BoolValueEventArgs.False;

    public IOModeFunction(string name, AssignerRegularity regularity, int regular, int index) : base(s_initVal, false)
    {
        SetFunctions(
            new SwitchGenericAssignerFunction(name, regularity, regular, index, s_legends, this),
            new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.CentreSection), new NoGenericGrouping(this));

        DspItemNumber? itemNumber = null;
        // Only the Prirora12 regularity has a known coefficient address; any other regularity
        // leaves the coefficient list null.
        if (regularity.IsPrirora12Regularity())
        {
            itemNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.DISABLE_MIXER);
        }
        else
        {
            s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
        }

        // A failure on either side leaves m_mixerDisableDspCoefficients null; the function still
        // acts as a stored switch, but UpdateHardware then sends nothing because of the
        // null-conditional call.
        if (itemNumber == null ||
            !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(itemNumber, regularity, regular, out m_mixerDisableDspCoefficients))
        {
            s_trace.TraceEvent(TraceEventType.Error, $"Failed to find Mixer Disable coefficients for {itemNumber} (regularity {regularity}, regular {regular})");
        }
    }

    protected override void UpdateHardware()
    {
        bool enable = CurrentBoolValue.BoolValue;
        s_trace.TraceEvent(TraceEventType.Verbose, "Setting Mixer Disable State to {0}", enable);
        m_mixerDisableDspCoefficients?.SendCoefficient(enable);
    }
}
