/*
 * Keeps the last left and right level, peak and overload values received from a DAW for one meter
 * function. Whenever a message for a side arrives, it writes that side's full set into a shared
 * DAW meter cache. All instances share one metering registration made in the static constructor,
 * and each writes to the left and right slot indexes supplied by its base class.
 */
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.MeterSlotsLib;
using PRIRORA.MeterSlotsLib.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
    internal class ControlRoomMeterDawAssignerFunction : MeterDawAssignerFunction
    {
        public ControlRoomMeterDawAssignerFunction(FunctionId functionId, string[] legends)
            : base(functionId, legends)
        {
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            bool leftNeedsToRefresh = false;
            bool rightNeedsToRefresh = false;
            // Level and peak messages carry integers and overload messages carry booleans. A
            // message whose value type does not match, or any message not listed, sets neither
            // flag and stores nothing.
            if (valueToProcess is IntDawControlValue intValue)
            {
                // In the default unchecked context the cast keeps only the low eight bits, so 256
                // would be stored as 0.
                byte value = (byte)intValue.Value;
                switch (dawControlMessage)
                {
                    case DawControlMessage.MeterLeftLevel:
                        m_leftLevel = value;
                        leftNeedsToRefresh = true;
                        break;
                    case DawControlMessage.MeterRightLevel:
                        m_rightLevel = value;
                        rightNeedsToRefresh = true;
                        break;
                    case DawControlMessage.MeterLeftPeakLevel:
                        m_leftPeak = value;
                        leftNeedsToRefresh = true;
                        break;
                    case DawControlMessage.MeterRightPeakLevel:
                        m_rightPeak = value;
                        rightNeedsToRefresh = true;
                        break;
                }
            }
            else if (valueToProcess is BoolDawControlValue boolValue)
            {
                switch (dawControlMessage)
                {
                    case DawControlMessage.MeterLeftOverload:
                        m_leftOverloadActive = boolValue.Value;
                        leftNeedsToRefresh = true;
                        break;
                    case DawControlMessage.MeterRightOverload:
                        m_rightOverloadActive = boolValue.Value;
                        rightNeedsToRefresh = true;
                        break;
                }
            }

            // Level, peak and overload are written together, so a left peak update also resends
            // the cached left level and overload.
            if (leftNeedsToRefresh)
            {
                StoreMeterValues(LeftMeterSlotInfo.SlotIndex, m_leftLevel, m_leftPeak, m_leftOverloadActive);
            }
            if (rightNeedsToRefresh)
            {
                StoreMeterValues(RightMeterSlotInfo.SlotIndex, m_rightLevel, m_rightPeak, m_rightOverloadActive);
            }
        }

        private void StoreMeterValues(int slotIndex, byte level, byte peakLevel, bool overloadActive)
        {
            s_dawMeterValuesStore.UpdateMeter(slotIndex, level, peakLevel, overloadActive);
        }

        public override void ResetToDefaultValue()
        {
            // Cached values are cleared before the base reset. Without this, the next message for
            // one side would be stored alongside the level, peak and overload held from before the
            // reset.
            m_leftLevel = m_rightLevel = m_leftPeak = m_rightPeak = 0;
            m_leftOverloadActive = m_rightOverloadActive = false;
            base.ResetToDefaultValue();
        }

        private byte m_leftLevel = 0;
        private byte m_rightLevel = 0;
        private byte m_leftPeak = 0;
        private byte m_rightPeak = 0;
        private bool m_leftOverloadActive = false;
        private bool m_rightOverloadActive = false;
        /// <summary>
        /// Shared by every instance and assigned once in the static constructor.
        /// </summary>
        private static readonly ISetsMeterSlot<byte, byte, bool> s_dawMeterValuesStore;

        private const short NumDawMeterTypes = 1;
        private const short DawMeterType = 0;
        static ControlRoomMeterDawAssignerFunction()
        {
            // One device-domain profile with a single DAW meter type. Its slot count is
            // NumMidiPorts times 2 times 8, which would give 64 slots if NumMidiPorts were 4.
            var profile = new MeteringProfile(MeterDomain.Device, NumDawMeterTypes, (NetworkTypes.Constants.Sizes.NumMidiPorts * 2) * 8, 1)
            {
                SignalFormat = SignalFormat.Digital
            };
            MeterValuesCache meter = MeterSlots.RegisterMetering(profile);
            // DawMeterType 0 selects the only meter type that NumDawMeterTypes declares.
            s_dawMeterValuesStore = new DawMeterValuesCacheSlotSetter("DAW Meter", meter, DawMeterType);
        }
    }
}
