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
    /// A DAW strip's stereo meter: the level, peak and overload the DAW sends for each side are
    /// shown together. The strip's two meter slots are numbered by port and strip, left then
    /// right: strip 1 of port 1 has slots 0 and 1.
    /// </summary>
    public class MeterDawAssignerFunction : DawAssignerFunction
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

        private static readonly DawStereoMeterValueEventArgs s_silentMeter = new DawStereoMeterValueEventArgs(0, 0, false, 0, 0, false);

        private readonly object m_metersLock = new object();
        private int m_leftLevel, m_rightLevel, m_leftPeak, m_rightPeak;
        private bool m_leftOverload, m_rightOverload;

        public MeterDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends)
            : base(functionId, DisplayAs.DisplayAsMeter, legends, s_silentMeter, s_meterMessages, inputValid: InputValidity.Invalid)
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

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            DawStereoMeterValueEventArgs meter;
            lock (m_metersLock)
            {
                int level = (valueToProcess as IntDawControlValue)?.Value ?? 0;
                bool overload = (valueToProcess as BoolDawControlValue)?.Value ?? false;
                switch (dawControlMessage)
                {
                    case DawControlMessage.MeterLeftLevel: m_leftLevel = level; break;
                    case DawControlMessage.MeterRightLevel: m_rightLevel = level; break;
                    case DawControlMessage.MeterLeftPeakLevel: m_leftPeak = level; break;
                    case DawControlMessage.MeterRightPeakLevel: m_rightPeak = level; break;
                    case DawControlMessage.MeterLeftOverload: m_leftOverload = overload; break;
                    case DawControlMessage.MeterRightOverload: m_rightOverload = overload; break;
                }
                meter = new DawStereoMeterValueEventArgs(m_leftLevel, m_leftPeak, m_leftOverload, m_rightLevel, m_rightPeak, m_rightOverload);
            }
            SendToDisplays(meter);
        }

        public override void ResetToDefaultValue()
        {
            lock (m_metersLock)
            {
                m_leftLevel = m_rightLevel = m_leftPeak = m_rightPeak = 0;
                m_leftOverload = m_rightOverload = false;
            }
            base.ResetToDefaultValue();
        }
    }
}
