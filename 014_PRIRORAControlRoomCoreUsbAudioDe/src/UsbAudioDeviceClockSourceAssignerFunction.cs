using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Handles display update notifications for a UsbAudio clock source.
    /// </summary>
    public class UsbAudioDeviceClockSourceAssignerFunction : SelectableItemListAssignerFunction<ClockSource>
    {
        private UsbAudioDevice m_audioDevice; // Audio device currently being controlled.
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UsbAudioDeviceClockSourceAssignerFunction", SourceLevels.Warning);

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbAudioDeviceClockSourceAssignerFunction"/> class.
        /// </summary>
        /// <param name="name">The name of the assigner function.</param>
        /// <param name="regularity">The regularity of the assigner function.</param>
        /// <param name="regular">The regularity event type.</param>
        /// <param name="index">The index of the assigner function.</param>
        /// <param name="legends">Optional legends to display.</param>
        public UsbAudioDeviceClockSourceAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends = null)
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
                UpdateItemList(itemList: null, selectedIndex: 0);
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, $"Audio Device updated with {usbAudioDevice}");
            var clockSources = usbAudioDevice.ClockSources;

            // Get the current clock source index and default to 0 if invalid
            var index = 0;
            // Falls back to index 0 when the device cannot report its clock source, or when the
            // reported source is not in the list.
            if (m_audioDevice.GetCurrentClockSource(out var clockSource))
            {
                // ClockSource equality compares Identifier only, so a match is found even when the
                // Name or IsValid values differ.
                index = clockSources.IndexOf(clockSource);
            }

            // A clock source missing from the list gives IndexOf -1, and an empty list makes 0 out
            // of range, so both cases are clamped to 0 here.
            if (index < 0 || index >= clockSources.Count)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "Audio Device unable to get valid selected clock source index. Defaulting to 0.");
                index = 0;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"Audio Device got valid clock source index {index}");
            }

            // The list is re-read from the device on every call. The display shows only what the
            // device reports now.
            UpdateItemList(itemList: clockSources, selectedIndex: index);
        }

        /// <summary>
        /// Runs when the operator picks an entry. It pushes the choice to the device by Identifier,
        /// which the device then looks up in its own list.
        /// </summary>
        protected override void ProcessNewSelectedItem(ClockSource newSelectedItem)
        {
            if (newSelectedItem == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Expected valid clock source");
                // A null selection is not expected from the list. This asserts, then returns
                // without touching the device.
                PriroraAssert.Fail("Expected valid clock source");
                return;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, $"SelectedItemUpdated to {newSelectedItem}");
            // Update the audio device clock source if it's valid
            m_audioDevice?.SetCurrentClockSource(newSelectedItem.Identifier);
        }

        protected override string GetStringForItem(ClockSource item)
        {
            return item.Name;
        }

        /// <summary>
        /// Updates the clock source on the display after detecting a change from somewhere else.
        /// </summary>
        public void AudioDeviceUpdatedClockSource()
        {
            if (m_audioDevice == null)
            {
                s_trace.TraceEvent(TraceEventType.Information, "UpdateOutput expected valid audio device");
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, "Prirora12 Audio Device Clock source changed");
            if (m_audioDevice.GetCurrentClockSource(out var clockSource))
            {
                // IndexOf can return -1 here, because it is passed to UpdateSelectedItem without
                // clamping.
                var index = m_audioDevice.ClockSources.IndexOf(clockSource);
                // The display is refreshed even when the index is unchanged.
                UpdateSelectedItem(index);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Audio Device '{m_audioDevice.Product}' unable to get current clock source");
            }
        }
    }
}
