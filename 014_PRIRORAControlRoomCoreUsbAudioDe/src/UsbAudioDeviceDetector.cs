using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    /// Class that detects USB audio devices.
    /// </summary>
    public abstract class UsbAudioDeviceDetector
    {
        /// <summary>
        /// Internal so derived detectors in this assembly can rebuild the list; each rebuild
        /// disposes the devices it held before.
        /// </summary>
        internal readonly List<UsbAudioDevice> m_detectedAudioDevices = new List<UsbAudioDevice>();
        
        /// <returns>A readonly collection of the detected UsbAudioDevices</returns>
        /// <remarks> Use this if you need a readonly collection for usb audio devices </remarks>
        public ReadOnlyCollection<UsbAudioDevice> GetReadonlyAudioDeviceCollection()
        {
            // This is a view of the live list, not a copy, so it reflects later detections and the
            // disposal of earlier devices.
            return m_detectedAudioDevices.AsReadOnly();
        }
        
        /// <returns>A readonly collection of the detected UsbAudioDevices</returns>
        public abstract ReadOnlyCollection<UsbAudioDevice> DetectAudioDevices();
        
        /// <value>An event to notify when a new device has been plugged in or removed</value>
        public Action<ReadOnlyCollection<UsbAudioDevice>> OnDevicesChangedEvent { set; get; }
    }
}
