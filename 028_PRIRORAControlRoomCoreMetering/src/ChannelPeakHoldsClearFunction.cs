using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Assigner function that clears peak holds for an entire channel/bus (e.g., Bus 1, Chan 2)
    /// </summary>
    public class ChannelPeakHoldsClearFunction : MeterEntryListenerAssignerFunction
    {
        private readonly UsbAudioDeviceMeterPeakHoldManager m_meterPeakHoldManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="meterFunctionName"></param>
        /// <param name="meterPeakHoldManager"></param>
        public ChannelPeakHoldsClearFunction(
            FunctionId functionId, 
            string meterFunctionName,
            UsbAudioDeviceMeterPeakHoldManager meterPeakHoldManager)
            : base(functionId, meterFunctionName)
        {
            m_meterPeakHoldManager = meterPeakHoldManager;
        }

        /// <summary>
        /// Clears whatever entries the last meter prepare reported; before any prepare the list is
        /// empty and nothing is cleared.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            // Unlike the other clear buttons, every input event clears, releases included, so one
            // physical press may clear more than once.
            m_meterPeakHoldManager.ClearPeakHolds(MeterEntries);
        }            
    }
}
