namespace PRIRORA.Utils.NativeInterop.MacOS
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// This is a thin wrapper for a subset of Audio MIDI Setup Core Audio objects.
    /// Due to the very loose coupling to the OS this is where we warn instead of error. This code must not kill an application.
    /// </summary>
    public static class CoreAudio
    {
        /// <summary>
        /// The file name of the library that contains the native code.
        /// </summary>
        private const string LibraryFileName = "/System/Library/Frameworks/CoreAudio.framework/CoreAudio";

        /// <summary>
        /// The main object.
        /// </summary>
        internal const int kAudioObjectSystemObject = 1;

        /// <summary>
        /// Hard No on the OSErr - what we get back if our API is successful
        /// </summary>
        private const uint noErr = 0;

        /// <summary>
        /// The trace facility.
        /// </summary>
        private static PRIRORA.Severity.SeverityTraceSource s_trace = new PRIRORA.Severity.SeverityTraceSource("CoreAudio", SourceLevels.Warning);

        /// <summary>
        /// Only firm scope options we use...
        /// </summary>
        public enum AudioObjectPropertyScope : uint
        {
            kAudioObjectPropertyScopeGlobal = 1735159650u,
            kAudioObjectPropertyScopeInput = 1768845428u,
            kAudioObjectPropertyScopeOutput = 1869968496u,
            kAudioObjectPropertyScopePlayThrough = 1886679669u,
        };

        /// <summary>
        /// Only firm element option we use...
        /// </summary>
        public enum AudioObjectPropertyElement : uint
        {
            /// <summary>
            /// Element 0 addresses the device as a whole rather than any single channel.
            /// </summary>
            kAudioObjectPropertyElementMain = 0, // also known as master
        }

        /// <summary>
        /// Callback for listener using PropertyListeners
        /// </summary>
        /// <param name="inObjectID">The AudioObjectID that is having a property changed.</param>
        /// <param name="inNumberAddresses">The number of elements in the inAddresses array.</param>
        /// <param name="inAddresses">An array of AudioObjectPropertyAddresses that indicate which properties changed.</param>
        /// <param name="inClientData">A pointer to client data established when the listener proc was added.</param>
        /// <returns>An OSStatus.</returns>
        public delegate UInt32 AudioObjectPropertyListenerProc(
            UInt32 inObjectID,
            UInt32 inNumberAddresses,
            IntPtr inAddresses,
            IntPtr inClientData);

        /// <summary>
        /// The Address of the Devices property.
        /// </summary>
        static AudioObjectPropertyAddress DevicesPropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioHardwarePropertyDevices,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// The Address of the Device Name Property
        /// </summary>
        static AudioObjectPropertyAddress DeviceNamePropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioObjectPropertyName,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// The Address of the Device Manufacturer Property
        /// </summary>
        static AudioObjectPropertyAddress DeviceManufacturerPropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioObjectPropertyManufacturer,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// The Address of the Device Streams Property
        /// </summary>
        static AudioObjectPropertyAddress DeviceStreamsPropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyStreams,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// The Address of the Device Nominal Sample Rate Property
        /// </summary>
        static AudioObjectPropertyAddress DeviceNominalSampleRatePropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyNominalSampleRate,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// The Address of the Device Nominal Sample Rate Range Property
        /// </summary>
        static AudioObjectPropertyAddress DeviceAvailableNominalSampleRatesPropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyAvailableNominalSampleRates,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// Clock Sources property
        /// </summary>
        static AudioObjectPropertyAddress DeviceClockSourcesPropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyClockSources,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// Clock Source property
        /// </summary>
        static AudioObjectPropertyAddress DeviceClockSourcePropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyClockSource,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// Clock Course Name property...
        /// </summary>
        static AudioObjectPropertyAddress DeviceClockSourceNamePropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyClockSourceNameForIDCFString,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// The address of teh Device UID Property
        /// </summary>
        static AudioObjectPropertyAddress DeviceUIdPropertyAddress = new AudioObjectPropertyAddress(
            AudioObjectPropertySelector.kAudioDevicePropertyDeviceUID,
            AudioObjectPropertyScope.kAudioObjectPropertyScopeGlobal,
            AudioObjectPropertyElement.kAudioObjectPropertyElementMain);

        /// <summary>
        /// Most modern OSX doesn't phrase CFStringGetCString as had problems with buffer overruns - so CFStringGetLength and CFStringGetCharacters is id definitive and saner way to get complete CF String Strings with UTF16 encoded strings
        /// </summary>
        /// <param name="cfStringRef">The handle (reference) to the CF string to convert.</param>
        /// <returns>The string value of the NSString that was passed in.</returns>
        public static string GetStringFromCFString(IntPtr cfStringRef)
        {
            // The caller gets an empty string, never null, both for a zero reference and when
            // conversion throws.
            string returnString = string.Empty;

            try
            {
                if (cfStringRef != IntPtr.Zero)
                {
                    Int64 length = CoreFoundation.NativeMethods.CFStringGetLength(cfStringRef);
                    CFRange wholeString = new CFRange() { location = 0, length = length };
                    // UTF-16 uses two bytes per code unit, so a 5-character string needs a 10-byte
                    // buffer. A zero-length string gives an empty buffer, which decodes to an
                    // empty string.
                    byte[] returnCharArray = new byte[(int)(length * 2)];

                    // The range covers every code unit from index 0, so the buffer is filled
                    // exactly and no terminator is expected or added.
                    CoreFoundation.NativeMethods.CFStringGetCharacters(cfStringRef, wholeString, returnCharArray);

                    // CF Strings in Mac OSX are UTF16 Encoded - this is little endian 16-bit
                    returnString = Encoding.Unicode.GetString(returnCharArray);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "GetStringFromCFString provided null parameter");
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetStringFromCFString failed with {0}", ex));
            }

            return returnString;
        }

        /// <summary>
        /// Get the value of a CFNumberRef that we know is an SInt32 or return 0.
        /// </summary>
        public static int GetInt32FromCFNumberRef(IntPtr cfNumberRef)
        {
            int returnValue = 0;

            try
            {
                if (cfNumberRef != IntPtr.Zero)
                {
                    CoreFoundation.CFNumberType cfNumberType = CoreFoundation.NativeMethods.CFNumberGetType(cfNumberRef);

                    // Only a 32-bit signed CFNumber is read. Any other stored type is logged and
                    // not converted, so the result is never truncated or widened.
                    if (cfNumberType == CoreFoundation.CFNumberType.kCFNumberSInt32Type)
                    {
                        // The out parameter is 4 bytes, which matches the type checked just above.
                        if (CoreFoundation.NativeMethods.CFNumberGetValue(cfNumberRef, cfNumberType, out returnValue) == true)
                        {
                            return returnValue;
                        }

                        s_trace.TraceEvent(TraceEventType.Warning, "GetInt32FromCFNumberRef unable to get the Int32 value for the CFNumberRef");
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetInt32FromCFNumberRef converting CFNumberRef to type {0} not Int32", cfNumberType));
                    }
                }

                s_trace.TraceEvent(TraceEventType.Warning, "GetInt32FromCFNumberRef provided with null reference");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetInt32FromCFNumberRef failed with {0}", ex));
            }

            // Zero is returned for a null reference, a type mismatch and a failed read alike, so
            // callers cannot tell these cases from a stored zero.
            return 0;
        }

        /// <summary>
        /// Write out the 4 character string for the OSStatus code.
        /// </summary>
        private static void LogMacOsError(uint osStatusCode, string operation)
        {
            // Success codes return before any work, so callers can pass every status through
            // without an extra check.
            if( osStatusCode == noErr)
            {
                return;
            }

            try
            {
                byte[] osStatusCodeBytes = BitConverter.GetBytes(osStatusCode);

                // When information returned from a Native library on a little endian machine it is reveresed. This code is reverses it back.
                if (BitConverter.IsLittleEndian == true)
                {
                    // The status is formed by packing four characters with the first one in the
                    // most significant byte. Reversing on little-endian hosts restores that order,
                    // so 0x41424344 reads as "ABCD" rather than "DCBA".
                    Array.Reverse(osStatusCodeBytes);
                }

                // ASCII maps each byte to one character, so the result is always four characters
                // long. Bytes above 127 do not throw.
                string osStatusCodeString = Encoding.ASCII.GetString(osStatusCodeBytes);

                // When an operation is traced with osStatusCode, osStatusCodeString and osStatusCode in hex
                if (osStatusCodeString.All(c => !Char.IsControl(c)))
                {
                    s_trace.TraceEvent(
                        TraceEventType.Warning,
                        string.Format("{0} '{1}' ({2}, 0x{3:X})", operation, osStatusCodeString, osStatusCode, osStatusCode));
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, string.Format("{0} is {1}, 0x{2:X}", operation, osStatusCode, osStatusCode));
                }
            }
            catch (Exception ex)
            {
                // A failure while formatting still records the raw code, so the status is never
                // lost.
                s_trace.TraceEvent(
                    TraceEventType.Warning,
                    string.Format("{0} had exception {1} when converting {2}, 0x{3:X} to ASCII", operation, ex, osStatusCode, osStatusCode));
            }
        }

        /// <summary>
        /// Discover how many device are connected.
        /// </summary>
        /// <returns>Retuns the number of device that appear to be connected.</returns>
        public static uint GetNumDevices()
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "GetNumDevices requesting deviceNum property size");
                uint dataSize;
                // Only the size is queried here, so counting devices does not need a buffer.
                uint result = NativeMethods.AudioObjectGetPropertyDataSize(
                    kAudioObjectSystemObject,
                    in DevicesPropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier
                    out dataSize);

                if (result == noErr)
                {
                    // Data contains an array (array of uInt32s)
                    uint numDevices = dataSize / sizeof(uint);

                    s_trace.TraceEvent(TraceEventType.Verbose, string.Format("GetNumDevices returning {0} devices", numDevices));
                    return numDevices;
                }

                LogMacOsError(result, "GetNumDevices property data size failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetNumDevices failed with {0}", ex));
            }

            // Cannot return result of native call directly as we need to return a value so conclude that by now zero is nothing comes back
            return 0;
        }

        /// <summary>
        /// Get the name of the AudioObject as a c# managed string.
        /// </summary>
        public static bool GetDeviceName(uint deviceId, out string deviceName)
        {
            deviceName = string.Empty;

            try
            {
                // The property hands back a single CF string reference, so the expected size is
                // one pointer: 8 bytes in a 64-bit process.
                uint _dataSize = (uint)IntPtr.Size;
                uint result = NativeMethods.AudioObjectGetPropertyData(
                    deviceId, // Get the PropertyValue for device 'deviceId'
                    in DeviceNamePropertyAddress, // Get the name of the device
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    ref _dataSize,
                    out IntPtr deviceNamePointer);

                if (result == noErr)
                {
                    deviceName = GetStringFromCFString(deviceNamePointer);
                    // The managed string is already a full copy, so the native reference can be
                    // released here. Releasing it before the conversion would leave the conversion
                    // reading freed memory.
                    CoreFoundation.NativeMethods.CFRelease(deviceNamePointer);
                    deviceNamePointer = IntPtr.Zero;
                    return true;
                }
                else
                {
                    LogMacOsError(result, "GetDeviceName DeviceNamePropertyAddress property data failed");
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetDeviceName failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Get the manufacturer of the AudioObject as a c# managed string.
        /// </summary>
        public static bool GetDeviceManufacturer(uint deviceId, out string deviceManufacturer)
        {
            deviceManufacturer = string.Empty;

            try
            {
                uint _dataSize = (uint)IntPtr.Size;
                uint result = NativeMethods.AudioObjectGetPropertyData(
                    deviceId, // Get the PropertyValue for device 'deviceId'
                    in DeviceManufacturerPropertyAddress, // Get the manufacturer of the device
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    ref _dataSize,
                    out IntPtr deviceManufacturerPointer);

                if (result == noErr)
                {
                    // The release comes only after the managed copy exists, as in GetDeviceName.
                    deviceManufacturer = GetStringFromCFString(deviceManufacturerPointer);
                    CoreFoundation.NativeMethods.CFRelease(deviceManufacturerPointer);
                    deviceManufacturerPointer = IntPtr.Zero;
                    return true;
                }
                else
                {
                    LogMacOsError(result, "GetDeviceManufacturer DeviceManufacturerPropertyAddress property data failed");
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetDeviceManufacturer failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Get the UID of the AudioObject as a C# managed string.
        /// </summary>
        public static string GetDeviceUID(uint deviceId)
        {
            try
            {
                uint _dataSize = (uint)IntPtr.Size;
                uint result = NativeMethods.AudioObjectGetPropertyData(
                    deviceId, // Get the PropertyValue for device 'deviceId'
                    in DeviceUIdPropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    ref _dataSize,
                    out IntPtr deviceUIDPointer);

                if (result == noErr)
                {
                    // The UID is copied before the reference is released, so the returned string
                    // does not depend on native memory.
                    string deviceUID = GetStringFromCFString(deviceUIDPointer);
                    CoreFoundation.NativeMethods.CFRelease(deviceUIDPointer);
                    deviceUIDPointer = IntPtr.Zero;
                    return deviceUID;
                }

                LogMacOsError(result, "GetDeviceUID DeviceUIdPropertyAddress property data failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetDeviceUID failed with {0}", ex));
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the nominal sample rate of an device.
        /// </summary>
        public static bool GetNominalSampleRate(uint deviceId, out double nominalSampleRate)
        {
            // NaN marks "no value", so a failed read is never mistaken for a real rate of 0 Hz.
            nominalSampleRate = Double.NaN;

            try
            {
                // The nominal rate is a 64-bit float, so 8 bytes are requested.
                uint dataSize = sizeof(double);
                uint result = NativeMethods.AudioObjectGetPropertyData(
                    deviceId, // Get the PropertyValue for device 'deviceId'
                    in DeviceNominalSampleRatePropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    ref dataSize,
                    out nominalSampleRate);
                if (result == noErr)
                {
                    return true;
                }

                LogMacOsError(result, "GetNominalSampleRate DeviceNominalSampleRatePropertyAddress property data size failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetNominalSampleRate failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Set the nominal sample rate of a device.
        /// </summary>
        public static bool SetNominalSampleRate(uint deviceId, double newSampleRate)
        {
            try
            {
                uint result = NativeMethods.AudioObjectSetPropertyData(
                    deviceId, // Set the PropertyValue for device 'deviceId'
                    in DeviceNominalSampleRatePropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    (uint)sizeof(double),
                    ref newSampleRate);

                if (result == noErr)
                {
                    return true;
                }

                LogMacOsError(result, "SetNominalSampleRate DeviceNominalSampleRatePropertyAddress set sample rate failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("SetNominalSampleRate failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Get the supported sample rates of the AudioObject.
        /// </summary>
        public static bool GetSupportedSampleRates(uint deviceId, out AudioValueRange[] supportedSampleRates)
        {
            // Empty the value returned
            supportedSampleRates = new AudioValueRange[] { };

            try
            {
                // according to docs this is not something you can take for granted on an AudioObject but we are doing this and giving up
                if (NativeMethods.AudioObjectHasProperty(deviceId, in DeviceAvailableNominalSampleRatesPropertyAddress) == true)
                {
                    // First need to know the size of the supported data in bytes
                    uint _result = NativeMethods.AudioObjectGetPropertyDataSize(
                        deviceId, // Get the PropertyValue for device 'deviceId'
                        in DeviceAvailableNominalSampleRatesPropertyAddress,
                        0,
                        IntPtr.Zero, // No Qualifier Data
                        out uint dataSize);

                    if (_result == noErr)
                    {
                        // Array up the supported sample rates based on the size of the data
                        long supportedRateCnt = dataSize / Marshal.SizeOf(typeof(AudioValueRange));
                        // This replaces the empty array set at entry. After this point a later
                        // failure returns false with this allocated but unfilled array.
                        supportedSampleRates = new AudioValueRange[supportedRateCnt];

                        // Get the Data
                        _result = NativeMethods.AudioObjectGetPropertyData(
                            deviceId, // Get the PropertyValue for device 'deviceId'
                            in DeviceAvailableNominalSampleRatesPropertyAddress,
                            0,
                            IntPtr.Zero, // No Qualifier Data
                            ref dataSize,
                            supportedSampleRates);

                        if (_result == noErr)
                        {
                            // The check avoids formatting one string per range when verbose
                            // tracing is off.
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose) == true)
                            {
                                s_trace.TraceEvent(TraceEventType.Verbose, string.Format("Supported {0} sample rates:", supportedSampleRates.Length));

                                // Write out each supported sample rate if verbose tracing enabled...
                                foreach (AudioValueRange range in supportedSampleRates)
                                {
                                    s_trace.TraceEvent(
                                        TraceEventType.Verbose,
                                        string.Format(" min {0}Hz, max {1}Hz", range.mMinimum, range.mMaximum));
                                }
                            }

                            return true;
                        }

                        LogMacOsError(_result, "GetSupportedSampleRates Get data for DeviceAvailableNominalSampleRatesPropertyAddress property failed");
                    }
                    else
                    {
                        LogMacOsError(_result, "GetSupportedSampleRates get data size for DeviceAvailableNominalSampleRatesPropertyAddress property failed");
                    }
                }
                else
                {
                    // e.g.: GetSupportedSampleRates SampleRates not supported for device 84
                    s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetSupportedSampleRates SampleRates not supported for device {0}", deviceId));
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetSupportedSampleRates failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Get the number of streams for a device.
        /// </summary>
        public static uint GetNumberOfStreams(uint deviceId)
        {
            try
            {
                // First need to know the size of the supported data in bytes
                uint result = NativeMethods.AudioObjectGetPropertyDataSize(
                    deviceId, // Get the PropertyValue for device 'deviceId'
                    in DeviceStreamsPropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    out uint dataSize);

                if (result == noErr)
                {
                    // Streams are listed as 32-bit IDs, so 8 bytes means 2 streams. A failure
                    // returns 0, the same as a device with no streams.
                    return dataSize / sizeof(uint);
                }

                LogMacOsError(result, "GetNumberOfStreams DeviceStreamsPropertyAddress property data size failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetNumberOfStreams failed with {0}", ex));
            }

            return 0;
        }

        /// <summary>
        /// Get all the device IDs on the system.
        /// </summary>
        public static uint[] GetDeviceIds()
        {
            try
            {
                // First get the number of devices by requesting it to write the number out (a uint) to a regiser directly and size of that int (4).
                uint numDevices = CoreAudio.GetNumDevices();

                // The array is sized from a separate earlier query. The byte count passed below
                // tells the native side its capacity, so it cannot write past this array even if
                // devices were added in between.
                uint[] deviceIds = new uint[(int)numDevices];

                // With 6 devices this is 24 bytes. The value is in/out and holds the number of
                // bytes actually written after the call.
                uint dataSize = numDevices * (sizeof(uint));
                s_trace.TraceEvent(TraceEventType.Verbose, string.Format("GetDeviceIds getting DevicesPropertyAddress for {0} audio devices.", numDevices));
                uint result = NativeMethods.AudioObjectGetPropertyData(
                    kAudioObjectSystemObject,
                    DevicesPropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier
                    ref dataSize,
                    deviceIds);

                if (result == noErr)
                {
                    return deviceIds;
                }

                LogMacOsError(result, "GetDeviceIds DevicesPropertyAddress get property data failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetDeviceIds failed with {0}", ex));
            }

            // An empty array, not null, is returned on failure so callers can enumerate the result
            // without a check.
            return new uint[] { };
        }

        /// <summary>
        /// Get the number of clock sources for a device.
        /// </summary>
        public static uint GetNumClockSources(uint deviceId)
        {
            try
            {
                // This might not be supported...
                if (NativeMethods.AudioObjectHasProperty(deviceId, in DeviceClockSourcesPropertyAddress) == true)
                {
                    // First need to know the size of the supported data in bytes
                    uint result = NativeMethods.AudioObjectGetPropertyDataSize(
                        deviceId, // Get the PropertyValue for device 'deviceId'
                        in DeviceClockSourcesPropertyAddress,
                        0,
                        IntPtr.Zero, // No Qualifier Data
                        out uint dataSize);

                    if (result == noErr)
                    {
                        // Clock sources are 32-bit IDs: 12 bytes means 3 sources.
                        uint clockSourceCount = dataSize / sizeof(uint);
                        s_trace.TraceEvent(
                            TraceEventType.Verbose,
                            string.Format("Device {0} GetNumClockSources DeviceClockSourcesPropertyAddress not supported", deviceId));
                        return clockSourceCount;
                    }

                    LogMacOsError(
                        result,
                        string.Format("Device {0} GetNumClockSources Get data size for DeviceClockSourcesPropertyAddress property failed", deviceId));
                }
                else
                {
                    s_trace.TraceEvent(
                        TraceEventType.Verbose,
                        string.Format("Device {0} GetNumClockSources DeviceClockSourcesPropertyAddress not supported", deviceId));
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(
                    TraceEventType.Warning,
                    string.Format("Device {0} GetNumClockSources failed with {1}", deviceId, ex));
            }

            return 0;
        }

        /// <summary>
        /// Does the device support multiple clock sources - this routine accounts for use with a 'log'.
        /// This feature is not that popularly supported by the hardware!
        /// </summary>
        /// <returns>true if the device supports multiple clock sources</returns>
        public static bool DoesDeviceSupportClockSources(uint deviceId)
        {
            // This only tests whether the property exists. It says nothing about how many sources
            // there are, which may still be zero or one.
            if (NativeMethods.AudioObjectHasProperty(deviceId, in DeviceClockSourcesPropertyAddress) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get all the clock source IDs of a device.
        /// </summary>
        public static bool GetClockSourceIds(uint deviceId, out uint[] clockIds)
        {
            clockIds = new uint[] { };

            try
            {
                // First get the number of Clock Source IDs
                uint numClockSources = GetNumClockSources(deviceId);

                // A zero count skips the native call entirely, which covers both an unsupported
                // property and an empty list.
                if (numClockSources > 0)
                {
                    // The byte size given below bounds what the native side may write into this
                    // array.
                    clockIds = new uint[(int)numClockSources];

                    uint dataSize = numClockSources * sizeof(uint);

                    // Then populate the mClockIds array with the data
                    uint result = NativeMethods.AudioObjectGetPropertyData(
                        deviceId, // Get the PropertyValue for device 'deviceId'
                        in DeviceClockSourcesPropertyAddress,
                        0,
                        IntPtr.Zero, // No Qualifier
                        ref dataSize,
                        clockIds);

                    if (result == noErr)
                    {
                        return true;
                    }

                    LogMacOsError(result, "Get data size for DeviceClockSourcesPropertyAddress property failed");
                }

                s_trace.TraceEvent(TraceEventType.Verbose, string.Format("GetClockSourceIds had no clock sources for device {0}", deviceId));
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetClockSourceIds failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Get the clock source name string...
        /// </summary>
        public static string GetClockSourceNameString(uint deviceId, uint clockId)
        {
            // The check comes before any GCHandle is allocated, so the early return has nothing to
            // free.
            if (NativeMethods.AudioObjectHasProperty(deviceId, in DeviceClockSourceNamePropertyAddress) == false)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("Device {0} does not support DeviceClockSourceNamePropertyAddress", deviceId));
                return string.Empty;
            }

            // Have to pin these variables so that the native code point to them here don't get moved around in managed memory. This is not needed for all uints, doubles or floats or ints I have tried - just sometimes this one.
            IntPtr[] deviceNamePointer = { IntPtr.Zero };
            // Pinning a uint boxes a copy of it. The native side reads that copy, so later changes
            // to clockId do not affect the call.
            GCHandle inputDataHandle = GCHandle.Alloc(clockId, GCHandleType.Pinned);
            GCHandle outputDataHandle = GCHandle.Alloc(deviceNamePointer, GCHandleType.Pinned);

            try
            {
                // Data For Translation
                var audioValueTranslation = new AudioValueTranslation
                {
                    mInputData = inputDataHandle.AddrOfPinnedObject(),
                    mInputDataSize = (uint)Marshal.SizeOf(clockId),
                    mOutputData = outputDataHandle.AddrOfPinnedObject(),
                    mOutputDataSize = (uint)Marshal.SizeOf(typeof(IntPtr))
                };

                //  The size
                uint dataSize = (uint)Marshal.SizeOf(typeof(AudioValueTranslation));

                // Get the Clock Source Name for the given clockID
                uint result = NativeMethods.AudioObjectGetPropertyData(
                    deviceId,
                    in DeviceClockSourceNamePropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    ref dataSize,
                    out audioValueTranslation);

                if (result != noErr)
                {
                    LogMacOsError(result, "Get data size for DeviceClockSourcesPropertyAddress property failed");
                    return string.Empty;
                }

                // Extract the managed string
                return GetStringFromCFString(deviceNamePointer[0]);
            }
            finally
            {
                // The handles are freed in finally, so the pinned objects are released on both the
                // error return and the success return.
                if (inputDataHandle.IsAllocated == true)
                {
                    inputDataHandle.Free();
                }

                if (outputDataHandle.IsAllocated == true)
                {
                    outputDataHandle.Free();
                }
            }
        }

        /// <summary>
        /// Get the currently set Clock Source
        /// </summary>
        public static uint? GetClockSourceId(uint deviceId)
        {
            try
            {
                if (NativeMethods.AudioObjectHasProperty(deviceId, in DeviceClockSourcePropertyAddress) == true)
                {
                    // The property holds a single 32-bit clock ID, so a 4-byte size is passed.
                    uint clockSourceId = 0;
                    uint dataSize = sizeof(uint);

                    uint result = NativeMethods.AudioObjectGetPropertyData(
                        deviceId, // Get the PropertyValue for device 'deviceId'
                        in DeviceClockSourcePropertyAddress,
                        0,
                        IntPtr.Zero, // No Qualifier Data
                        ref dataSize,
                        out clockSourceId);

                    if (result == noErr)
                    {
                        return clockSourceId;
                    }

                    LogMacOsError(result, "GetClockSourceId DeviceClockSourcePropertyAddress get clock source failed");
                }
                else
                {
                    s_trace.TraceEvent(
                        TraceEventType.Information,
                        string.Format("Device {0} does not have ClockSource property.", deviceId));
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("GetClockSourceId failed with {0}", ex));
            }

            // Null means "no current clock source", which keeps it distinct from a real clock ID
            // of 0.
            return null;
        }

        /// <summary>
        /// Set the clock source of a device.
        /// </summary>
        public static bool SetClockSource(uint deviceId, uint clockId)
        {
            try
            {
                uint result = NativeMethods.AudioObjectSetPropertyData(
                    deviceId, // Set the PropertyValue for device 'deviceId'
                    in DeviceClockSourcePropertyAddress,
                    0,
                    IntPtr.Zero, // No Qualifier Data
                    (uint)sizeof(uint),
                    ref clockId);
                if (result == noErr)
                {
                    return true;
                }

                LogMacOsError(result, "SetClockSource DeviceClockSourcePropertyAddress set clock source failed");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("SetClockSource failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Register a callback...
        /// </summary>
        public static bool RegisterListenerCallback(
            uint deviceId,
            AudioObjectPropertyAddress propertyAddress,
            AudioObjectPropertyListenerProc funcProc,
            string logString)
        {
            // The native side keeps only a function pointer. The caller must keep this delegate
            // referenced while it is registered, or the garbage collector can collect it and the
            // callback would then call into freed code.
            uint result = NativeMethods.AudioObjectAddPropertyListener(deviceId, in propertyAddress, funcProc, IntPtr.Zero);
            if (result != noErr)
            {
                LogMacOsError(result, logString + " AudioObjectAddPropertyListener failed");
                return false;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, logString + " registered callback function");
            return true;
        }

        /// <summary>
        /// Unregister a callback...
        /// </summary>
        public static bool UnregisterListenerCallback(
            uint deviceId,
            AudioObjectPropertyAddress propertyAddress,
            AudioObjectPropertyListenerProc funcProc,
            string logString)
        {
            // Removal matches on the function pointer, and each delegate instance gets its own
            // thunk. The same delegate instance that was registered must therefore be passed here.
            uint result = NativeMethods.AudioObjectRemovePropertyListener(deviceId, in propertyAddress, funcProc, IntPtr.Zero);
            if (result != noErr)
            {
                LogMacOsError(result, logString + " AudioObjectRemovePropertyListener failed");
                return false;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, logString + " unregistered callback function");
            return true;
        }

        /// <summary>
        /// Register for PlugAndPLay notifications
        /// </summary>
        public static bool RegisterPnpNotification(AudioObjectPropertyListenerProc pnpCallback)
        {
            try
            {
                // Listening on the system object's device-list property reports devices being
                // added or removed. The callback gets the system object ID, not a device ID.
                return RegisterListenerCallback(kAudioObjectSystemObject, CoreAudio.DevicesPropertyAddress, pnpCallback, "RegisterPnpNotification");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("RegisterPnpNotification failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Unregister for PlugAndPLay notifications
        /// </summary>
        public static bool UnregisterPnpNotification(AudioObjectPropertyListenerProc pnpCallback)
        {
            try
            {
                return UnregisterListenerCallback(kAudioObjectSystemObject, CoreAudio.DevicesPropertyAddress, pnpCallback, "UnregisterListenerCallback");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("UnregisterPnpNotification failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Register for Sample Rate changes...
        /// </summary>
        public static bool RegisterSampleRateChanged(uint deviceId, AudioObjectPropertyListenerProc sampleRateChangedCallback)
        {
            try
            {
                // A change to the nominal rate of this one device fires the callback. Each device
                // needs its own registration.
                return CoreAudio.RegisterListenerCallback(
                    deviceId,
                    CoreAudio.DeviceNominalSampleRatePropertyAddress,
                    sampleRateChangedCallback, "RegisterSampleRateChanged");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("RegisterSampleRateChanged failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Unregister for Sample Rate changes...
        /// </summary>
        public static bool UnRegisterSampleRateChanged(uint deviceId, AudioObjectPropertyListenerProc sampleRateChangedCallback)
        {
            try
            {
                return UnregisterListenerCallback(deviceId,
                    CoreAudio.DeviceNominalSampleRatePropertyAddress,
                    sampleRateChangedCallback,
                    "UnRegisterSampleRateChanged");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("UnRegisterSampleRateChanged failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Register for Clock Source changes...
        /// </summary>
        public static bool RegisterClockSourceChanged(uint deviceId, AudioObjectPropertyListenerProc numStreamsChangedCallback)
        {
            try
            {
                return RegisterListenerCallback(deviceId, DeviceClockSourcePropertyAddress, numStreamsChangedCallback, "RegisterClockSourceChanged");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("RegisterNumStreamsChanged failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Unregister for Clock Source changes...
        /// </summary>
        public static bool UnRegisterClockSourceChanged(uint deviceId, AudioObjectPropertyListenerProc numStreamsChangedCallback)
        {
            try
            {
                return UnregisterListenerCallback(deviceId, DeviceClockSourcePropertyAddress, numStreamsChangedCallback, "UnRegisterClockSourceChanged");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("UnRegisterClockSourceChanged failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Register for Num Streams changed...
        /// </summary>
        public static bool RegisterNumStreamsChanged(uint deviceId, AudioObjectPropertyListenerProc numStreamsChangedCallback)
        {
            try
            {
                return RegisterListenerCallback(deviceId, CoreAudio.DeviceStreamsPropertyAddress, numStreamsChangedCallback, "RegisterNumStreamsChanged");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("RegisterNumStreamsChanged failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Unregister for Num Streams changed...
        /// </summary>
        public static bool UnRegisterNumStreamsChanged(uint deviceId, AudioObjectPropertyListenerProc numStreamsChangedCallback)
        {
            try
            {
                return UnregisterListenerCallback(deviceId, CoreAudio.DeviceStreamsPropertyAddress, numStreamsChangedCallback, "UnRegisterNumStreamsChanged");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("UnRegisterNumStreamsChanged failed with {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Moved to function so as to be able to easily switch this whole case off...
        /// </summary>
        public static void ClockNameTest(uint deviceId)
        {
            // Clock Course Name Test...
            if (GetClockSourceIds(deviceId, out uint[] clockIds) == true)
            {
                // Each name lookup pins and frees its own pair of handles.
                foreach (uint clockId in clockIds)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, string.Format("Looking at clockId {0}", clockId));

                    // Property support is per device, so this check gives the same answer for
                    // every clockId in the loop.
                    if (NativeMethods.AudioObjectHasProperty(deviceId, in DeviceClockSourceNamePropertyAddress) == false)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, string.Format("Clock {0} doesn't support name property", clockId));
                        continue;
                    }

                    // Have to pin these variables so that the native code point to them here don't get moved around in managed memory. This is not needed for all uints, doubles or floats or ints I have tried - just sometimes this one.
                    IntPtr[] dataUnion = { IntPtr.Zero };
                    GCHandle inputDataHandle = GCHandle.Alloc(clockId, GCHandleType.Pinned);
                    GCHandle unionDataHandle = GCHandle.Alloc(dataUnion, GCHandleType.Pinned);

                    // Data For Translation
                    var audioValueTranslation = new AudioValueTranslation
                    {
                        mInputData = inputDataHandle.AddrOfPinnedObject(),
                        mInputDataSize = (uint)Marshal.SizeOf(clockId),
                        mOutputData = unionDataHandle.AddrOfPinnedObject(),
                        mOutputDataSize = (uint)Marshal.SizeOf(typeof(IntPtr))
                    };

                    //  The size
                    uint dataSize = (uint)Marshal.SizeOf(typeof(AudioValueTranslation));

                    // Get the Clock Source Name for the given clockID
                    LogMacOsError(
                        NativeMethods.AudioObjectGetPropertyData(
                            deviceId,
                            in DeviceClockSourceNamePropertyAddress,
                            0,
                            IntPtr.Zero, // No Qualifier Data
                            ref dataSize,
                            out audioValueTranslation),
                        "ClockTest failed");

                    // Extract the managed string
                    string clockName = GetStringFromCFString(dataUnion[0]);

                    // Clean up
                    inputDataHandle.Free();
                    unionDataHandle.Free();

                    s_trace.TraceEvent(TraceEventType.Warning, string.Format("Clock {0} name is {1}", clockId, clockName));
                }
            }
        }

        /// <summary>
        /// Only firm selectors for options I use here...
        /// </summary>
        public enum AudioObjectPropertySelector : uint
        {
            //----------------
            // System Control
            //----------------
            kAudioHardwarePropertyDevices = 1684370979u,
            kAudioHardwarePropertyDefaultInputDevice = 1682533920u,
            kAudioHardwarePropertyDefaultOutputDevice = 1682929012u,
            kAudioHardwarePropertyDefaultSystemOutputDevice = 1934587252u,
            kAudioHardwarePropertyTranslateUIDToDevice = 1969841252u,
            kAudioHardwarePropertyMixStereoToMono = 1937010031u,
            kAudioHardwarePropertyPlugInList = 1886152483u,
            kAudioHardwarePropertyTranslateBundleIDToPlugIn = 1651074160u,
            kAudioHardwarePropertyTransportManagerList = 1953326883u,
            kAudioHardwarePropertyTranslateBundleIDToTransportManager = 1953325673u,
            kAudioHardwarePropertyBoxList = 1651472419u,
            kAudioHardwarePropertyTranslateUIDToBox = 1969841250u,
            kAudioHardwarePropertyClockDeviceList = 1668049699u,
            kAudioHardwarePropertyTranslateUIDToClockDevice = 1969841251u,
            kAudioHardwarePropertyProcessIsMain = 1835100526u,
            kAudioHardwarePropertyIsInitingOrExiting = 1768845172u,
            kAudioHardwarePropertyUserIDChanged = 1702193508u,
            kAudioHardwarePropertyProcessIsAudible = 1886221684u,
            kAudioHardwarePropertySleepingIsAllowed = 1936483696u,
            kAudioHardwarePropertyUnloadingIsAllowed = 1970170980u,
            kAudioHardwarePropertyHogModeIsAllowed = 1752131442u,
            kAudioHardwarePropertyUserSessionIsActiveOrHeadless = 1970496882u,
            kAudioHardwarePropertyServiceRestarted = 1936880500u,
            kAudioHardwarePropertyPowerHint = 1886353256u,


            //-----------------
            // AudioObject
            //-----------------
            kAudioObjectPropertyBaseClass = 1650682995u,
            kAudioObjectPropertyClass = 1668047219u,
            kAudioObjectPropertyOwner = 1937007734u,
            kAudioObjectPropertyName = 1819173229u,
            kAudioObjectPropertyModelName = 1819111268u,
            kAudioObjectPropertyManufacturer = 1819107691u,
            kAudioObjectPropertyElementName = 1818454126u,
            kAudioObjectPropertyElementCategoryName = 1818452846u,
            kAudioObjectPropertyElementNumberName = 1818455662u,
            kAudioObjectPropertyOwnedObjects = 1870098020u,
            kAudioObjectPropertyIdentify = 1768187246u,
            kAudioObjectPropertySerialNumber = 1936618861u,
            kAudioObjectPropertyFirmwareVersion = 1719105134u,


            //-----------------
            // AudioDevice
            //-----------------
            kAudioDevicePropertyJackIsConnected = 1784767339u,
            kAudioDevicePropertyVolumeScalar = 1987013741u,
            kAudioDevicePropertyVolumeDecibels = 1987013732u,
            kAudioDevicePropertyVolumeRangeDecibels = 1986290211u,
            kAudioDevicePropertyVolumeScalarToDecibels = 1983013986u,
            kAudioDevicePropertyVolumeDecibelsToScalar = 1684157046u,
            kAudioDevicePropertyStereoPan = 1936744814u,
            kAudioDevicePropertyStereoPanChannels = 1936748067u,
            kAudioDevicePropertyMute = 1836414053u,
            kAudioDevicePropertySolo = 1936682095u,
            kAudioDevicePropertyPhantomPower = 1885888878u,
            kAudioDevicePropertyPhaseInvert = 1885893481u,
            kAudioDevicePropertyClipLight = 1668049264u,
            kAudioDevicePropertyTalkback = 1952541794u,
            kAudioDevicePropertyListenback = 1819504226u,
            kAudioDevicePropertyDataSource = 1936945763u,
            kAudioDevicePropertyDataSources = 1936941859u,
            kAudioDevicePropertyDataSourceNameForIDCFString = 1819501422u,
            kAudioDevicePropertyDataSourceKindForID = 1936941931u,
            kAudioDevicePropertyClockSource = 1668510307u,
            kAudioDevicePropertyClockSources = 1668506403u,
            kAudioDevicePropertyClockSourceNameForIDCFString = 1818456942u,
            kAudioDevicePropertyClockSourceKindForID = 1668506475u,
            kAudioDevicePropertyPlayThru = 1953002101u,
            kAudioDevicePropertyPlayThruSolo = 1953002099u,
            kAudioDevicePropertyPlayThruVolumeScalar = 1836479331u,
            kAudioDevicePropertyPlayThruVolumeDecibels = 1836475490u,
            kAudioDevicePropertyPlayThruVolumeRangeDecibels = 1836475427u,
            kAudioDevicePropertyPlayThruVolumeScalarToDecibels = 1836462692u,
            kAudioDevicePropertyPlayThruVolumeDecibelsToScalar = 1836462707u,
            kAudioDevicePropertyPlayThruStereoPan = 1836281966u,
            kAudioDevicePropertyPlayThruStereoPanChannels = 1836281891u,
            kAudioDevicePropertyPlayThruDestination = 1835295859u,
            kAudioDevicePropertyPlayThruDestinations = 1835295779u,
            kAudioDevicePropertyPlayThruDestinationNameForIDCFString = 1835295843u,
            kAudioDevicePropertyChannelNominalLineLevel = 1852601964u,
            kAudioDevicePropertyChannelNominalLineLevels = 1852601891u,
            kAudioDevicePropertyChannelNominalLineLevelNameForIDCFString = 1818455660u,
            kAudioDevicePropertyHighPassFilterSetting = 1751740518u,
            kAudioDevicePropertyHighPassFilterSettings = 1751740451u,
            kAudioDevicePropertyHighPassFilterSettingNameForIDCFString = 1751740524u,
            kAudioDevicePropertySubVolumeScalar = 1937140845u,
            kAudioDevicePropertySubVolumeDecibels = 1937140836u,
            kAudioDevicePropertySubVolumeRangeDecibels = 1937138723u,
            kAudioDevicePropertySubVolumeScalarToDecibels = 1937125988u,
            kAudioDevicePropertySubVolumeDecibelsToScalar = 1935946358u,
            kAudioDevicePropertySubMute = 1936553332u,
            kAudioDevicePropertyConfigurationApplication = 1667330160u,
            kAudioDevicePropertyDeviceUID = 1969841184u,
            kAudioDevicePropertyModelUID = 1836411236u,
            kAudioDevicePropertyTransportType = 1953653102u,
            kAudioDevicePropertyRelatedDevices = 1634429294u,
            kAudioDevicePropertyClockDomain = 1668049764u,
            kAudioDevicePropertyDeviceIsAlive = 1818850926u,
            kAudioDevicePropertyDeviceIsRunning = 1735354734u,
            kAudioDevicePropertyDeviceCanBeDefaultDevice = 1684434036u,
            kAudioDevicePropertyDeviceCanBeDefaultSystemDevice = 1936092276u,
            kAudioDevicePropertyLatency = 1819569763u,
            kAudioDevicePropertyStreams = 1937009955u,
            kAudioObjectPropertyControlList = 1668575852u,
            kAudioDevicePropertySafetyOffset = 1935763060u,
            kAudioDevicePropertyNominalSampleRate = 1853059700u,
            kAudioDevicePropertyAvailableNominalSampleRates = 1853059619u,
            kAudioDevicePropertyIcon = 1768124270u,
            kAudioDevicePropertyIsHidden = 1751737454u,
            kAudioDevicePropertyPreferredChannelsForStereo = 1684236338u,
            kAudioDevicePropertyPreferredChannelLayout = 1936879204u,
        }

        /// <summary>
        /// The Native methods
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// The library is loaded by its absolute framework path, so no search path is
            /// consulted.
            /// </summary>
            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectHasProperty", ExactSpelling = true)]
            internal static extern bool AudioObjectHasProperty(uint inObjectID, in AudioObjectPropertyAddress inAddress);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyDataSize", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyDataSize(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, out uint outDataSize);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, ref uint ioDataSize, out IntPtr outData);

            /// <summary>
            /// Arrays of blittable elements are pinned and passed directly, so native writes land
            /// in the caller's array.
            /// </summary>
            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, ref uint ioDataSize, uint[] outData);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, ref uint ioDataSize, out double outData);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, ref uint ioDataSize, out uint outData);

            /// <summary>
            /// [Out] is needed here so the filled ranges are copied back even if the marshaller
            /// uses a temporary copy of the struct array.
            /// </summary>
            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, ref uint ioDataSize, [Out()] AudioValueRange[] outData);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectGetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectGetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, ref uint ioDataSize, out AudioValueTranslation outData);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectSetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectSetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, uint ioDataSize, ref double outData);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectSetPropertyData", ExactSpelling = true)]
            internal static extern uint AudioObjectSetPropertyData(uint inObjectID, in AudioObjectPropertyAddress inAddress, uint inQualifierDataSize, IntPtr inQualifierData, uint ioDataSize, ref uint outData);

            /// <summary>
            /// The delegate is marshalled as a plain C function pointer, so its signature must
            /// match the native listener callback exactly.
            /// </summary>
            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectAddPropertyListener", ExactSpelling = true)]
            internal static extern uint AudioObjectAddPropertyListener(uint inObjectID, in AudioObjectPropertyAddress inAddress, [MarshalAs(UnmanagedType.FunctionPtr)]CoreAudio.AudioObjectPropertyListenerProc /* AudioObjectPropertyListenerProc */ inListener, IntPtr inClientData);

            [DllImport(CoreAudio.LibraryFileName, SetLastError = false, EntryPoint = "AudioObjectRemovePropertyListener", ExactSpelling = true)]
            internal static extern uint AudioObjectRemovePropertyListener(uint inObjectID, in AudioObjectPropertyAddress inAddress, [MarshalAs(UnmanagedType.FunctionPtr)]CoreAudio.AudioObjectPropertyListenerProc /* AudioObjectPropertyListenerProc */ inListener, IntPtr inClientData);
        }
    }
}
