/*
 * Handles a switch input by clearing the peak holds of one set of meter entries given at
 * construction. Only a press or a completed rapid click triggers the clear, through the peak hold
 * manager; any other switch event or non-switch input does nothing.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Assigner function that clears all peak holds for an entire device (AudioFaders, MicAmps, etc.)
    /// </summary>
    public class AllPeakHoldsClearAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Stored by reference, not copied, so a live view such as
        /// DeviceMeterEntriesCache.AllEntries also covers entries added after construction.
        /// </summary>
        private readonly IReadOnlyCollection<MeterEntry> m_meterEntries;

        private readonly UsbAudioDeviceMeterPeakHoldManager m_meterPeakHoldManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="meterEntries">meter entries for device</param>
        /// <param name="meterPeakHoldManager"></param>
        public AllPeakHoldsClearAssignerFunction(
            FunctionId functionId,
            IReadOnlyCollection<MeterEntry> meterEntries,
            UsbAudioDeviceMeterPeakHoldManager meterPeakHoldManager)
            : base(functionId,
                DisplayAs.DisplayAsSwitch,
                null,
                InputValidity.InputValid,
                OutputValidity.OutputInvalid,
                DisplayUnits.None,
                LedColourType.NoIndicator,
                true)
        {
            m_meterEntries = meterEntries;
            m_meterPeakHoldManager = meterPeakHoldManager;
        }
            
        protected internal override void Input(ValueEventArgs e)
        {
            // The pattern match rejects non-switch arguments before the event type is checked.
            if (e is SwitchValueEventArgs switchValueEventArgs
                && (switchValueEventArgs.SwitchValue == SwitchEventType.Press ||
                    switchValueEventArgs.SwitchValue == SwitchEventType.RapidClickComplete))
            {
                // The whole collection is handed over on each qualifying press.
                m_meterPeakHoldManager.ClearPeakHolds(m_meterEntries);
            }
        }            
    }
}
