using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// The meter slot of one side of a DAW strip's meter.
    /// </summary>
    public class MeterSlotInfo
    {
        public MeterSlotInfo(int slotIndex)
        {
            SlotIndex = slotIndex;
        }

        public int SlotIndex { get; }
    }

    /// <summary>
    /// A DAW strip's stereo meter: what the DAW sends for each side is kept in the strip's two
    /// meter slots, and the meter controls read the slots. The slots are numbered by port and
    /// strip, left then right: strip 1 of port 1 has slots 0 and 1.
    /// </summary>
    public abstract class MeterDawAssignerFunction : DawAssignerFunction
    {
        private static readonly DawControlMessage[] s_meterMessages =
        {
            DawControlMessage.MeterLeftLevel,
            DawControlMessage.MeterRightLevel,
            DawControlMessage.MeterLeftPeakLevel,
            DawControlMessage.MeterRightPeakLevel,
            DawControlMessage.MeterLeftOverload,
            DawControlMessage.MeterRightOverload,
        };

        /// <summary>
        /// The one DAW meter type, as the DAW meter slots are registered with it.
        /// </summary>
        private const short DawMeterType = 0;

        private static readonly MeterSourceFormattingInfo s_leftMeterSourceFormattingInfo = new("L", FormatComponentType.FormatAsValue, -1.0, 0.0, 0.0);
        private static readonly MeterSourceFormattingInfo s_rightMeterSourceFormattingInfo = new("R", FormatComponentType.FormatAsValue, 1.0, 0.0, 0.0);

        public MeterDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends)
            : base(functionId, DisplayAs.DisplayAsMeter, legends, NoValueEventArgs, s_meterMessages, inputValid: InputValidity.Invalid)
        {
            int leftSlot = 2 * ((Port - AssignerRegularity.PerDawControlMidiPort.Min()) * Sizes.NumDawChannelsPerMidiPort + PortChan);
            LeftMeterSlotInfo = new MeterSlotInfo(leftSlot);
            RightMeterSlotInfo = new MeterSlotInfo(leftSlot + 1);
        }

        public MeterSlotInfo LeftMeterSlotInfo { get; }

        public MeterSlotInfo RightMeterSlotInfo { get; }

        protected internal override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        /// The meter's sources are the strip's two DAW meter slots, left then right. They hold the
        /// DAW's segment counts, which the meter controls convert themselves, and they fall as the
        /// DAW's meters fall (MCU's meter handler lets them fall for the DAW), so the controls show
        /// them without ballistics of their own.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if (PrepareData is not MeterPrepareEventArgs prepareData)
            {
                prepareData = new MeterPrepareEventArgs();
                PrepareData = prepareData;
            }

            prepareData.BallisticsAlreadyApplied = true;
            prepareData.SourceInfoList = new List<MeterPrepareEventArgs.SourceInfo>
            {
                new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain.Daw, DawMeterType, LeftMeterSlotInfo.SlotIndex), s_leftMeterSourceFormattingInfo),
                new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain.Daw, DawMeterType, RightMeterSlotInfo.SlotIndex), s_rightMeterSourceFormattingInfo),
            };

            base.CollatePrepareData();
        }
    }
}
