using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Handles the validity of an audio device's clock source.
    /// </summary>
    public class UsbAudioDeviceClockSourceValidityAssignerFunction : ReadonlyBoolAssignerFunction
    {
        private UsbAudioDevice m_audioDevice; // Audio device currently being monitored.
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UsbAudioDeviceClockSourceValidityAssignerFunction", SourceLevels.Warning);

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbAudioDeviceClockSourceValidityAssignerFunction"/> class.
        /// </summary>
        /// <param name="name">The name of the assigner function.</param>
        /// <param name="regularity">The regularity of the assigner function.</param>
        /// <param name="regular">The regularity event type.</param>
        /// <param name="index">The index of the assigner function.</param>
        /// <param name="initialValue">The initial boolean value.</param>
        /// <param name="legends">Optional legends to display.</param>
        public UsbAudioDeviceClockSourceValidityAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, BoolValueEventArgs initialValue, string[] legends = null)
            : base(name, regularity, regular, index,
                   initialValue: initialValue)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        /// <inheritdoc/>
        public void UpdateAudioDevice(UsbAudioDevice usbAudioDevice)
        {
            // The validity below only reflects whether a device is attached. UpdateOutput then
            // replaces it with the actual lock state.
            m_audioDevice = usbAudioDevice;
            if (m_audioDevice == null)
            {
                s_trace.TraceEvent(TraceEventType.Information,"Audio Device updated with null device");
                SetValidity(false);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, $"Audio Device updated with {usbAudioDevice}");
                SetValidity(true);
            }
            UpdateOutput();
        }

        /// <summary>
        /// Updates the display with the current validity of the audio device's clock source.
        /// </summary>
        public void UpdateOutput()
        {
            var newValidityState = false;
            if (m_audioDevice == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "UpdateOutput had null audio device");
                SendToDisplays(BoolValueEventArgs.False);
                return;
            }

            // If reading the clock source fails, newValidityState stays false and the display
            // shows unlocked.
            if (m_audioDevice.GetCurrentClockSource(out var clockSource))
            {
                if (clockSource == null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Audio Device '{m_audioDevice.Product}'GetCurrentClockSource was null");
                    newValidityState = false;
                }
                else
                {
                    // GetClockSources sets IsValid only on the selected source, so the current
                    // source normally carries a value. The null case maps to false.
                    newValidityState = clockSource.IsValid ?? false;
                }
            }

            s_trace.TraceEvent(TraceEventType.Information, $"Audio Device '{m_audioDevice.Product}' Set clock source validity to {newValidityState}");
            SendToDisplays(newValidityState ? BoolValueEventArgs.True : BoolValueEventArgs.False);
        }
    }
}
