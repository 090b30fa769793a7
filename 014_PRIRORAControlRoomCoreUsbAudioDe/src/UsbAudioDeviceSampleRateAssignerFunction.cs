using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Handles display update notifications for a USB audio device sample rate.
    /// </summary>
    public class UsbAudioDeviceSampleRateAssignerFunction : SelectableItemListAssignerFunction<uint>
    {
        private UsbAudioDevice m_audioDevice; // Audio device currently being controlled.
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UsbAudioDeviceSampleRateAssignerFunction", SourceLevels.Warning);

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbAudioDeviceSampleRateAssignerFunction"/> class.
        /// </summary>
        /// <param name="name">The name of the assigner function.</param>
        /// <param name="regularity">The regularity of the assigner function.</param>
        /// <param name="regular">The regularity event type.</param>
        /// <param name="index">The index of the assigner function.</param>
        /// <param name="legends">Optional legends to display.</param>
        public UsbAudioDeviceSampleRateAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends = null)
            : base(name, regularity, regular, index,
                   itemList: null, selectedIndex: 0)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        /// <inheritdoc/>
        public void UpdateAudioDevice(UsbAudioDevice usbAudioDevice)
        {
            m_audioDevice = usbAudioDevice;
            if (m_audioDevice == null)
            {
                s_trace.TraceEvent(TraceEventType.Information, "Audio Device updated with null device");
                // When no device is selected the functions should be updated to blank so we should update the list and selection to be empty
                UpdateItemList(itemList: null, selectedIndex:0);
                return;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, $"Audio Device updated with {m_audioDevice}");

            // The index stays -1 when the rate cannot be read or is not in the supported list. It
            // goes to UpdateItemList as-is, not defaulted to 0 as in the clock source function.
            var sampleRateIndex = -1;
            if (m_audioDevice.GetCurrentSampleRate(out var currentSampleRate))
            {
                // Rates are compared as whole Hz. GetCurrentSampleRate rounds the nominal rate, so
                // 44100.0 matches an entry of 44100.
                sampleRateIndex = m_audioDevice.SupportedSampleRates.IndexOf(currentSampleRate);
            }

            UpdateItemList(itemList: m_audioDevice.SupportedSampleRates, selectedIndex: sampleRateIndex);
        }

        protected override void ProcessNewSelectedItem(uint newSelectedItem)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"SelectedItemUpdated to {newSelectedItem}");
            // The result of SetSampleRate is ignored. The display is corrected later through
            // AudioDeviceUpdatedSampleRate when the device reports its rate.
            m_audioDevice?.SetSampleRate(newSelectedItem);
        }

        /// <summary>
        /// Called when the audio device has changed its sample rate from elsewhere.
        /// </summary>
        public void AudioDeviceUpdatedSampleRate()
        {
            if (m_audioDevice == null)
            {
                s_trace.TraceEvent(TraceEventType.Information, "UpdateOutput has no device to update");
                return;
            }

            if (m_audioDevice.GetCurrentSampleRate(out var currentSampleRate))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"Audio Device '{m_audioDevice.Product}' Changed sample rate to {currentSampleRate}Hz");
                var sampleRateIndex = m_audioDevice.SupportedSampleRates.IndexOf(currentSampleRate);
                UpdateSelectedItem(sampleRateIndex);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Audio Device '{m_audioDevice.Product}' unable to get current sample rate");
            }
        }
    }
}
