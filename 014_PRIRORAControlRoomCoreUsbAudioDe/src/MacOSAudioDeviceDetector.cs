using PRIRORA.Severity;
using PRIRORA.Utils.NativeInterop.MacOS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Enumerates MacOS audio devices
    /// </summary>
    public class MacOSAudioDeviceDetector : UsbAudioDeviceDetector, IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MacOSAudioDeviceDetector", SourceLevels.Warning);

        /// <summary>
        /// Callback handler for changes in the number of devices.
        /// </summary>
        private readonly CoreAudio.AudioObjectPropertyListenerProc           m_numDevicesChangedCallback;            // The callback handler for the number of devices changed. If the callback is garbage collected we'll get an exception!
        /// <summary>
        /// Keeps the PnP delegate rooted for as long as CoreAudio may call it.
        /// </summary>
        private GCHandle m_functionHandle;
        /// <summary>
        /// Serialises access to the detected device list between the PnP callback and client calls.
        /// </summary>
        private readonly object m_detectLock = new object();
        public MacOSAudioDeviceDetector()
        {
            m_numDevicesChangedCallback = OnPnPEvent;
            m_functionHandle = GCHandle.Alloc(m_numDevicesChangedCallback);
            if (CoreAudio.RegisterPnpNotification(m_numDevicesChangedCallback) == false)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Failed to register for PnP notifications.");
                // On a failed registration the handle stays allocated. Dispose frees it through
                // the IsAllocated check.
                return;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "MacOSAudioDeviceDetector initialised.");
        }

        /// <summary>
        /// This will be called if there are any PnP events leading to a change in the number of audio devices available.
        /// </summary>
        private uint OnPnPEvent(uint inObjectID, uint inNumberAddresses, IntPtr inAddress, IntPtr inClientData)
        {
            s_trace.TraceEvent(TraceEventType.Information, "Number of devices changed");

            // Re-detect the audio devices and notify the client.
            var devices = DetectAudioDevices();

            s_trace.TraceEvent(TraceEventType.Verbose, $"PnP Event Detected {devices.Count} audio devices. Has registered event {OnDevicesChangedEvent == null}");
            OnDevicesChangedEvent?.Invoke(devices);

            return 0;
        }


        /// <summary>
        /// Detects the connected audio devices.
        /// </summary>
        /// <returns>A read-only collection of detected audio devices.</returns>
        public override ReadOnlyCollection<UsbAudioDevice> DetectAudioDevices()
        {
            lock (m_detectLock)
            try
            {
                //  Cleanup detected devices
                s_trace.TraceEvent(TraceEventType.Verbose, $"Disposing of {m_detectedAudioDevices.Count} audio devices");
                // All previous devices are disposed first, which unregisters their listeners.
                // Handlers still holding old instances will see disposed objects.
                foreach (var device in m_detectedAudioDevices)
                {
                    device?.Dispose();
                }
                m_detectedAudioDevices.Clear();

                //  Detect new audio devices
                var deviceIds = CoreAudio.GetDeviceIds();
                s_trace.TraceEvent(TraceEventType.Verbose, $"Detected {deviceIds.Length} device Ids");

                //  Add the audio devices
                foreach (var deviceId in deviceIds)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Adding deviceId {deviceId} to detected devices");
                    // Every CoreAudio device is added, not only USB ones. Devices without USB
                    // properties get Vid 0.
                    m_detectedAudioDevices.Add(new MacOSAudioDevice(deviceId));
                }

                s_trace.TraceEvent(TraceEventType.Verbose, $"Found {m_detectedAudioDevices.Count} audio devices");

                return m_detectedAudioDevices.AsReadOnly();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"DetectAudioDevices Exception {e}");
                // On failure, devices created before the exception are cleared without being
                // disposed, and an empty list is returned.
                m_detectedAudioDevices.Clear();
                return m_detectedAudioDevices.AsReadOnly();
            }
        }


        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Unregister PnP callback
                if (CoreAudio.UnregisterPnpNotification(m_numDevicesChangedCallback) == false)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "Failed to unregister MacOS PnP notification");
                }

                if (m_functionHandle.IsAllocated)
                {
                    m_functionHandle.Free();
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, "Dispose completed");
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
