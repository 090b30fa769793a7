using PRIRORA.Severity;
using PRIRORA.Utils.NativeInterop.MacOS;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Convert = System.Convert;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Represents a MacOS audio device.
    /// </summary>
    internal class MacOSAudioDevice : UsbAudioDevice
    {
        private readonly uint m_deviceId; // The identifier assigned to this audio device by the MacOS
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MacOSAudioDevice", SourceLevels.Information);

        #region Property changed callbacks
        private GCHandle m_sampleRateChangedCallbackHandle;
        /// <summary>
        /// Each native callback delegate is held in a field, and a GCHandle is allocated for it.
        /// This keeps the delegate alive for as long as CoreAudio may call it.
        /// </summary>
        private readonly CoreAudio.AudioObjectPropertyListenerProc m_sampleRateChangedCallback; // The callback made by the MacOS for a sample rate change

        private GCHandle m_clockSourceChangedCallbackHandle;
        private readonly CoreAudio.AudioObjectPropertyListenerProc m_clockSourceChangedCallback; // The callback made by the MacOS for a selected clock source change

        private GCHandle m_clockSourceValidityChangedCallbackHandle; // Important to keep the handle and callback so we don't get a disposed exception by the callback
        /// <summary>
        /// A change in the stream count is used to signal that the selected clock source's validity
        /// changed.
        /// </summary>
        private readonly CoreAudio.AudioObjectPropertyListenerProc m_clockSourceValidityChangedCallback; // The callback made by the MacOS for the number of streams changed on a device, indicating the validity of the selected clock source

        #endregion Property changed callbacks

        /// <summary>
        /// Gets a read-only collection of supported sample rates.
        /// </summary>
        public override ReadOnlyCollection<uint> SupportedSampleRates => GetSupportedSampleRates();

        /// <summary>
        /// Gets a read-only collection of clock sources.
        /// </summary>
        public override ReadOnlyCollection<ClockSource> ClockSources => GetClockSources();

        /// <summary>
        /// Gets a boolean indicating whether the audio device is an PRIRORA branded product.
        /// </summary>
        private bool IsPriroraDevice => Vid == 12777u;

        /// <summary>
        /// Initializes a new instance of the <see cref="MacOSAudioDevice"/> class.
        /// </summary>
        /// <param name="audioDeviceId">The identifier of the audio device.</param>
        public MacOSAudioDevice(uint audioDeviceId)
        {
            m_deviceId = audioDeviceId;
            if(!CoreAudio.GetDeviceName(audioDeviceId, out var name))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Device {audioDeviceId} failed to get device name");
            }
            if (!CoreAudio.GetDeviceManufacturer(audioDeviceId, out var manufacturer))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Device {audioDeviceId} failed to get device manufacturer");
            }
            // IOKit looks up the USB properties by the CoreAudio device UID. A null result takes
            // the fallback values below.
            UsbDeviceProperties usbDeviceProperties = IOKit.GetDeviceProperties(CoreAudio.GetDeviceUID(audioDeviceId));

            Product = name;
            Manufacturer = manufacturer;

            if (usbDeviceProperties != null)
            {
                Serial = usbDeviceProperties.Serial;
                Vid = (uint)usbDeviceProperties.VendorId;
                Pid = (uint)usbDeviceProperties.ProductId;
                UsbRevision = (uint)usbDeviceProperties.FirmwareVersion;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, $"DeviceID {audioDeviceId} [{Product}] failed to get device properties");
                Serial = "Unknown";
                // Vid 0 makes IsPriroraDevice false, so clock source handling is off for devices
                // whose properties could not be read.
                Vid = 0;
                Pid = 0;
                UsbRevision = 0;
            }

            //  Register for device changes
            m_sampleRateChangedCallback = OnSampleRateChangedCallback;
            m_sampleRateChangedCallbackHandle = GCHandle.Alloc(m_sampleRateChangedCallback);
            if(!CoreAudio.RegisterSampleRateChanged(m_deviceId, m_sampleRateChangedCallback))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Device {audioDeviceId} failed to register sample rate changed callback");
            }

            m_clockSourceChangedCallback = OnClockSourceChangedCallback;
            m_clockSourceChangedCallbackHandle = GCHandle.Alloc(m_clockSourceChangedCallback);
            if(!CoreAudio.RegisterClockSourceChanged(m_deviceId, m_clockSourceChangedCallback))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Device {audioDeviceId} failed to register num Streams changed callback");
            }

            m_clockSourceValidityChangedCallback = OnClockSourceValidityChangedCallback;
            m_clockSourceValidityChangedCallbackHandle = GCHandle.Alloc(m_clockSourceValidityChangedCallback);// Important to keep the callback as a member so we don't get a disposed exception by the callback
            if (!CoreAudio.RegisterNumStreamsChanged(m_deviceId, m_clockSourceValidityChangedCallback))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Device {audioDeviceId} failed to register number of streams changed callback");
            }
        }

        private ReadOnlyCollection<uint> GetSupportedSampleRates()
        {
            var sampleRateRanges = new AudioValueRange[0];
            // The out argument replaces the empty array, so it is never used.
            if (!CoreAudio.GetSupportedSampleRates(m_deviceId, out sampleRateRanges))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"Device {m_deviceId} failed to get supported sample rates");
                return new ReadOnlyCollection<uint>(new System.Collections.Generic.List<uint>());
            }

            s_trace.TraceEvent(TraceEventType.Verbose, $"Supported {sampleRateRanges.Length} sample rates");
            foreach (var sampleRate in sampleRateRanges)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"  min:{sampleRate.mMinimum}Hz, max:{sampleRate.mMaximum}Hz");
            }

            // Each range is reduced to its maximum, so a range such as 8000 to 96000 lists only
            // 96000. Fractional rates are truncated by the cast.
            var sampleRates = from sampleRate in sampleRateRanges select (uint)sampleRate.mMaximum;
            
            return new ReadOnlyCollection<uint>(sampleRates.ToList());
        }


        private ReadOnlyCollection<ClockSource> GetClockSources()
        {
            var sources = new System.Collections.Generic.List<ClockSource>();
            // The clock source ids are fetched a second time if the first call fails.
            if(IsPriroraDevice && CoreAudio.DoesDeviceSupportClockSources(m_deviceId))
            {
                if(!CoreAudio.GetClockSourceIds(m_deviceId, out var clockSourceIds))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, $"Device {m_deviceId} failed to get supported clock sources. Retrying...");
                    if(CoreAudio.GetClockSourceIds(m_deviceId, out clockSourceIds) == false)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"Device {m_deviceId} retry failed to get supported clock sources");
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Information, $"Device {m_deviceId} managed to get information about {clockSourceIds.Length} clock sources.");
                    }
                }

                s_trace.TraceEvent(TraceEventType.Verbose, $"Supported {clockSourceIds.Length} ClockSources");
                foreach (var id in clockSourceIds)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"  {id}");
                }

                //  CoreAudio doesn't give validity per clock source - only on the selected one - so get the number of streams and the selected clock source
                var numStreams = CoreAudio.GetNumberOfStreams(m_deviceId);

                // The selected id is read once, before the loop. A source is marked valid when the
                // device has at least one stream, for example numStreams 2 gives true.
                var selectedClockSourceId = CoreAudio.GetClockSourceId(m_deviceId);
                foreach (var id in clockSourceIds)
                {
                    var clockSourceName = CoreAudio.GetClockSourceNameString(m_deviceId, id);

                    // Sources other than the selected one keep null (unknown), because CoreAudio
                    // reports validity only for the selected source.
                    bool? validity = default;
                    if (selectedClockSourceId == id)
                    {
                        validity = numStreams > 0;
                    }
                    sources.Add(new ClockSource(clockSourceName, id, validity));
                }
            }

            return new ReadOnlyCollection<ClockSource>(sources);
        }

        /// <summary>
        /// Callback invoked when the sample rate changes.
        /// </summary>
        private uint OnSampleRateChangedCallback(uint inObjectID, uint inNumberAddresses, IntPtr inAddress, IntPtr inClientData)
        {
            // These callbacks run on a CoreAudio thread, so the handlers are invoked from that
            // thread.
            s_trace.TraceEvent(TraceEventType.Verbose, $"Device {inObjectID} Sample rate changed");
            OnSampleRateChanged?.Invoke();
            return 0;
        }

        /// <summary>
        /// Callback invoked when the clock source changes.
        /// </summary>
        private uint OnClockSourceChangedCallback(uint inObjectID, uint inNumberAddresses, IntPtr inAddress, IntPtr inClientData)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"Device {inObjectID} Selected clock source changed");
            OnClockSourceChanged?.Invoke();
            return 0;
        }

        /// <summary>
        /// Callback invoked when the clock source validity changes.
        /// </summary>
        private uint OnClockSourceValidityChangedCallback(uint inObjectID, uint inNumberAddresses, IntPtr inAddress, IntPtr inClientData)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"Device {inObjectID} Clock source validity changed");
            OnClockSourceStatusChanged?.Invoke();
            s_trace.TraceEvent(TraceEventType.Verbose, $"Device {inObjectID} Clock source validity changed event invoked");
            return 0;
        }


        /// <summary>
        /// Gets the current sample rate.
        /// </summary>
        /// <param name="sampleRate">The current sample rate as an out parameter.</param>
        /// <returns>True if the sample rate is retrieved successfully; otherwise, false.</returns>
        public override bool GetCurrentSampleRate(out uint sampleRate)
        {
            if (CoreAudio.GetNominalSampleRate(m_deviceId, out var doubleSampleRate))
            {
                // The nominal rate is a double, and Convert rounds to the nearest integer, so
                // 48000.4 becomes 48000.
                sampleRate = Convert.ToUInt32(doubleSampleRate);
                return true;
            }

            s_trace.TraceEvent(TraceEventType.Warning, $"Device {m_deviceId} failed to get sample rate");
            sampleRate = 0;
            return false;
        }

        /// <summary>
        /// Sets the sample rate.
        /// </summary>
        /// <param name="sampleRate">The sample rate to be set.</param>
        /// <returns>True if the sample rate is set successfully; otherwise, false.</returns>
        public override bool SetSampleRate(uint sampleRate)
        {
            if (CoreAudio.SetNominalSampleRate(m_deviceId, sampleRate))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"Device {m_deviceId} set sample rate to {sampleRate}Hz");
                return true;
            }

            s_trace.TraceEvent(TraceEventType.Warning, $"Device {m_deviceId} failed to set sample rate to {sampleRate}Hz");
            return false;
        }

        /// <summary>
        /// Gets the current clock source.
        /// </summary>
        /// <param name="clockSource">The current clock source as an out parameter.</param>
        /// <returns>True if the clock source is retrieved successfully; otherwise, false.</returns>
        public override bool GetCurrentClockSource(out ClockSource clockSource)
        {
            clockSource = null;
            if (IsPriroraDevice)
            {
                var clockSourceId = CoreAudio.GetClockSourceId(m_deviceId);
                if (clockSourceId.HasValue)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Got current clock source {clockSourceId.Value}");
                    // This rebuilds the full clock source list to find one entry, so it also
                    // re-queries names and validity.
                    clockSource = ClockSources.FirstOrDefault(source => source.Identifier == clockSourceId);

                    if (clockSource == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"Failed to match clock source {clockSourceId.Value}.");
                    }

                    return clockSource != null;
                }
                s_trace.TraceEvent(TraceEventType.Information, $"Failed to GetCurrentClockSource for device {m_deviceId}.");
            }
            return false;
        }

        /// <summary>
        /// Sets the clock source.
        /// </summary>
        /// <param name="clockSourceId">The ID of the clock source to be set.</param>
        /// <returns>True if the clock source is set successfully; otherwise, false.</returns>
        public override bool SetCurrentClockSource(uint clockSourceId)
        {
            // The id must be in the device's current list before the set is attempted. Unknown ids
            // return false without calling CoreAudio.
            var clockSource = ClockSources.FirstOrDefault(source => source.Identifier == clockSourceId);
            if (clockSource == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"SetCurrentClockSource unable to find clock source for id {clockSourceId}");
                return false;
            }
            
            if(!CoreAudio.SetClockSource(m_deviceId, clockSourceId))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"SetCurrentClockSource Failed to set clock source to id {clockSourceId}.");
                return false;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, $"SetCurrentClockSource successfully set clock source to id {clockSourceId}");
            return true;
        }

        protected override string GetDeviceInfoString()
        {
            return $"DeviceId : {m_deviceId}";
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"Disposing of MacOSAudioDevice, canDisposeManagedResources = {canDisposeManagedResources}");

                // Listeners are unregistered before their handles are freed, so CoreAudio stops
                // calling the delegates before they can be collected.
                if (canDisposeManagedResources)
                {
                    if(CoreAudio.UnRegisterNumStreamsChanged(m_deviceId, m_clockSourceValidityChangedCallback))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, $"Device {m_deviceId} unregistered number of streams changed callback");
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Information, $"Device {m_deviceId} failed to unregister number of streams changed callback");
                    }

                    if (CoreAudio.UnRegisterSampleRateChanged(m_deviceId, m_sampleRateChangedCallback))
                    {
                        s_trace.TraceEvent(TraceEventType.Information, $"Device {m_deviceId} unregistered sample rate changed callback");
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Information, $"Device {m_deviceId} failed to unregister sample rate changed callback");
                    }

                    if (CoreAudio.UnRegisterClockSourceChanged(m_deviceId, m_clockSourceChangedCallback))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, $"Device {m_deviceId} unregistered num Streams changed callback");
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Information, $"Device {m_deviceId} failed to unregister num Streams changed callback");
                    }

                    if(m_sampleRateChangedCallbackHandle.IsAllocated)
                    {
                        m_sampleRateChangedCallbackHandle.Free();
                    }

                    if (m_clockSourceChangedCallbackHandle.IsAllocated)
                    {
                        m_clockSourceChangedCallbackHandle.Free();
                    }

                    if (m_clockSourceValidityChangedCallbackHandle.IsAllocated)
                    {
                        m_clockSourceValidityChangedCallbackHandle.Free();
                    }
                }
                s_trace.TraceEvent(TraceEventType.Verbose, "Disposed of MacOSAudioDevice");
            }
            finally
            {
                // The base dispose runs even if unregistering throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
