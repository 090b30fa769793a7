/*
 * Adapts two GainListAddresser objects, one for inputs and one for outputs, to
 * GainMatrixGainApplier. Slot lookups for a source or dest leg pass straight to the matching
 * addresser. Slot ranges are derived from each addresser's first slot and slot count.
 */
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds;

internal class GainAddresserGainMatrixGainApplier : GainMatrixGainApplier
{
    public GainListAddresser InputGainTableAddresser { get; }
    public GainListAddresser OutputGainTableAddresser { get; }

    public GainAddresserGainMatrixGainApplier(GainListAddresser inputGainTableAddresser, GainListAddresser outputGainTableAddresser)
    {
        InputGainTableAddresser = inputGainTableAddresser;
        OutputGainTableAddresser = outputGainTableAddresser;
    }

    protected override int? GetInputSlot(AssignerRegularity sourceRegularity, int sourceRegular, int sourceLegOffset)
    {
        // A null slot from the addresser is returned unchanged.
        return InputGainTableAddresser.GetAddressSlot(sourceRegularity, sourceRegular, sourceLegOffset);
    }

    protected override int? GetOutputSlot(AssignerRegularity destRegularity, int destRegular, int destLegOffset)
    {
        return OutputGainTableAddresser.GetAddressSlot(destRegularity, destRegular, destLegOffset);
    }

    public override void GetInputSlotRange(out int minInputSlot, out int maxInputSlot)
    {
        minInputSlot = InputGainTableAddresser.FirstSlot;
        // The range is inclusive: a FirstSlot of 16 with 8 slots gives 16 to 23; the output range
        // below is computed the same way.
        maxInputSlot = minInputSlot + InputGainTableAddresser.TotalNumSlots - 1;
    }

    public override void GetOutputSlotRange(out int minOutputSlot, out int maxOutputSlot)
    {
        minOutputSlot = OutputGainTableAddresser.FirstSlot;
        maxOutputSlot = minOutputSlot + OutputGainTableAddresser.TotalNumSlots - 1;
    }
}
