using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using PRIRORA.Severity;
using PRIRORA.Utils.NativeInterop.Win32;

namespace PelteVo
{
    public static class ThesyconDriver
    {
        /// <summary>
        /// One trace source for every wrapper. Failures are logged here, and the public methods do
        /// not throw.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ThesyconDriver", SourceLevels.Information);

        // The classId for Thesycon driver, mentioned in the documentation.
        private const string LibraryGuid = "{B820D61A-AF4F-41FC-A292-DC72358B8613}";
        /// <summary>
        /// Length in characters of the fixed native string fields. With CharSet.Unicode each field
        /// takes 128 UTF-16 units, which is 256 bytes. The same value also sizes the notification
        /// data buffer in bytes.
        /// </summary>
        private const int TUSBAUDIO_MAX_STRDESC_STRLEN = 128;

        /// <summary>
        /// True only after the library loaded, the version check passed and binding finished. It is
        /// reset by InvalidateFunctions.
        /// </summary>
        public static bool InitialisedSuccessfully { get; private set; }

        /// <summary>
        /// Zero means that no library is loaded. Load and unload both test for that value.
        /// </summary>
        static nint s_hLibrary = IntPtr.Zero;

        // Api version is 16bits major version, 16bits minor version.
        static uint s_apiVersion = 0;
        /// <summary>
        /// The high 16 bits hold the major version. For example, 0x00050008 &gt;&gt; 16 = 5.
        /// </summary>
        public static uint ApiMajorVersion => s_apiVersion >> 16;
        /// <summary>
        /// The low 16 bits hold the minor version. For example, 0x00050008 &amp; 0xFFFF = 8.
        /// </summary>
        public static uint ApiMinorVersion => s_apiVersion & 0xFFFF;

        /// <summary>
        /// Null means "not yet found". It is guarded by s_libraryFilenameLock and never reset, so a
        /// path found once is reused for the life of the process.
        /// </summary>
        static string s_libraryFilename = null;
        private static readonly object s_libraryFilenameLock = new object();

        static tTUSBAUDIO_GetApiVersion FuncTUSBAUDIO_GetApiVersion;
        static tTUSBAUDIO_CheckApiVersion FuncTUSBAUDIO_CheckApiVersion;
        static tTUSBAUDIO_RegisterPnpNotification FuncTUSBAUDIO_RegisterPnpNotification;
        static tTUSBAUDIO_UnregisterPnpNotification FuncTUSBAUDIO_UnregisterPnpNotification;
        static tTUSBAUDIO_EnumerateDevices FuncTUSBAUDIO_EnumerateDevices;
        static tTUSBAUDIO_GetDeviceCount FuncTUSBAUDIO_GetDeviceCount;
        static tTUSBAUDIO_OpenDeviceByIndex FuncTUSBAUDIO_OpenDeviceByIndex;
        static tTUSBAUDIO_CloseDevice FuncTUSBAUDIO_CloseDevice;
        static tTUSBAUDIO_GetDeviceProperties FuncTUSBAUDIO_GetDeviceProperties;
        static tTUSBAUDIO_RegisterDeviceNotification FuncTUSBAUDIO_RegisterDeviceNotification;
        static tTUSBAUDIO_ReadDeviceNotification FuncTUSBAUDIO_ReadDeviceNotification;
        static tTUSBAUDIO_GetSupportedSampleRates FuncTUSBAUDIO_GetSupportedSampleRates;
        static tTUSBAUDIO_GetCurrentSampleRate FuncTUSBAUDIO_GetCurrentSampleRate;
        static tTUSBAUDIO_SetSampleRate FuncTUSBAUDIO_SetSampleRate;
        static tTUSBAUDIO_GetSupportedClockSources FuncTUSBAUDIO_GetSupportedClockSources;
        static tTUSBAUDIO_GetCurrentClockSource FuncTUSBAUDIO_GetCurrentClockSource;
        static tTUSBAUDIO_SetCurrentClockSource FuncTUSBAUDIO_SetCurrentClockSource;
        static tTUSBAUDIO_SetCurrentStreamFormat FuncTUSBAUDIO_SetCurrentStreamFormat;
        static tTUSBAUDIO_GetStreamFormatSelectionMode FuncTUSBAUDIO_GetStreamFormatSelectionMode;

        /// <summary>
        /// Raised before FreeLibrary, while the native functions can still be called.
        /// </summary>
        public static event EventHandler LibraryUnloading;

        /// <summary>
        /// Raised only after a successful free, once every delegate is null.
        /// </summary>
        public static event EventHandler LibraryUnloaded;

        /// <summary>
        /// Raised after a successful load and binding attempt, even when the version check failed.
        /// </summary>
        public static event EventHandler LibraryLoaded;

        /// <summary>
        /// A load failure here is logged, not thrown. Because of this, the type never ends up
        /// unusable through a TypeInitializationException.
        /// </summary>
        static ThesyconDriver()
        {
            LoadLibrary();
        }

        /// <summary>
        /// The order matters here. LibraryUnloading is raised while the library is still mapped, so
        /// subscribers can still close device handles through the wrappers. The delegates are
        /// nulled only after FreeLibrary succeeds, and LibraryUnloaded is raised last. If
        /// FreeLibrary fails, the handle and delegates are left in place and no unloaded event is
        /// raised.
        /// </summary>
        internal static void UnloadLibrary()
        {
            if (s_hLibrary != IntPtr.Zero)
            {
                LibraryUnloading?.Invoke(null, EventArgs.Empty);

                if (Kernel32.FreeLibrary(ref s_hLibrary))
                {
                    // FreeLibrary takes the handle by reference. A non-zero value after a
                    // successful free is only logged, and the next line zeroes the handle either
                    // way.
                    if (s_hLibrary != IntPtr.Zero)
                        s_trace.TraceEvent(TraceEventType.Error, "UnloadLibrary: Library unload has not set library pointer to zero.");

                    s_hLibrary = IntPtr.Zero;
                    // Once the module is freed, the function pointers point into unmapped memory.
                    // Nulling them makes every wrapper take its "was invalid" path instead of
                    // calling into freed code.
                    InvalidateFunctions();
                    s_trace.TraceEvent(TraceEventType.Information, 0, "UnloadLibrary: Library unloaded.");
                    LibraryUnloaded?.Invoke(null, EventArgs.Empty);
                }
                else
                    s_trace.TraceEvent(TraceEventType.Error, "UnloadLibrary: Failed to unload USB Audio library.");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "UnloadLibrary: Library was already unloaded, or was never loaded");
            }
        }

        /// <summary>
        /// Runs from the static constructor, so the first use of any member triggers a load
        /// attempt. A missing registry entry or a failed load is only logged. No exception escapes,
        /// InitialisedSuccessfully stays false, and LibraryLoaded is raised only after a successful
        /// load.
        /// </summary>
        internal static void LoadLibrary()
        {
            var dllFilename = GetLibraryFilenameFromRegistry();
            if (string.IsNullOrEmpty(dllFilename))
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Failed to determine the location of the Prirora Usb audio device driver.");
                return;
            }

            // The handle is stored before it is checked, so a failed load leaves it at zero. That
            // keeps UnloadLibrary's "never loaded" branch correct.
            s_hLibrary = Kernel32.LoadLibrary(dllFilename);
            if (s_hLibrary == IntPtr.Zero)
            {
                var err = Marshal.GetLastWin32Error();
                s_trace.TraceEvent(TraceEventType.Warning, $"Failed to load '{dllFilename}.DLL', Error {err}. Are the Prirora Usb drivers installed?");
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "LoadLibrary: Library loaded.");
            // Binding happens before LibraryLoaded is raised, so subscribers can call the wrappers
            // from their handler. Subscribers should still check InitialisedSuccessfully, because
            // the event is raised even when the version check failed.
            InitialiseFunctions();

            LibraryLoaded?.Invoke(null, EventArgs.Empty);
        }

        private static void InvalidateFunctions()
        {
            InitialisedSuccessfully = false;
            s_apiVersion = 0;
            FuncTUSBAUDIO_GetApiVersion = null;
            FuncTUSBAUDIO_CheckApiVersion = null;
            FuncTUSBAUDIO_RegisterPnpNotification = null;
            FuncTUSBAUDIO_UnregisterPnpNotification = null;
            FuncTUSBAUDIO_EnumerateDevices = null;
            FuncTUSBAUDIO_GetDeviceCount = null;
            FuncTUSBAUDIO_OpenDeviceByIndex = null;
            FuncTUSBAUDIO_CloseDevice = null;
            FuncTUSBAUDIO_GetDeviceProperties = null;
            FuncTUSBAUDIO_RegisterDeviceNotification = null;
            FuncTUSBAUDIO_ReadDeviceNotification = null;
            FuncTUSBAUDIO_GetSupportedSampleRates = null;
            FuncTUSBAUDIO_GetCurrentSampleRate = null;
            FuncTUSBAUDIO_SetSampleRate = null;
            FuncTUSBAUDIO_GetSupportedClockSources = null;
            FuncTUSBAUDIO_GetCurrentClockSource = null;
            FuncTUSBAUDIO_SetCurrentClockSource = null;
            FuncTUSBAUDIO_SetCurrentStreamFormat = null;
            FuncTUSBAUDIO_GetStreamFormatSelectionMode = null;
        }

        /// <summary>
        /// Binds the version functions first, because the API version has to be known before the
        /// remaining exports are bound. If the version check fails, the method returns early. Only
        /// the two version delegates are then set, InitialisedSuccessfully stays false, and every
        /// other wrapper logs "was invalid" and returns its failure value.
        /// </summary>
        private static void InitialiseFunctions()
        {
            FuncTUSBAUDIO_GetApiVersion = GetFunction<tTUSBAUDIO_GetApiVersion>(s_hLibrary, "TUSBAUDIO_GetApiVersion");
            FuncTUSBAUDIO_CheckApiVersion = GetFunction<tTUSBAUDIO_CheckApiVersion>(s_hLibrary, "TUSBAUDIO_CheckApiVersion");

            // GetApiVersion returns 0 when the export is missing or throws. That gives major 0,
            // minor 0, and the version gates below all fail.
            s_apiVersion = PelteVo.ThesyconDriver.GetApiVersion();
            // The native check decides whether the installed API is at least version 5.0.
            // ApiMajorVersion and ApiMinorVersion are only used to put the found version into the
            // warning text.
            if (!CheckApiVersion(5, 0))
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"DLL API version is {PelteVo.ThesyconDriver.ApiMajorVersion}.{PelteVo.ThesyconDriver.ApiMinorVersion}. Minimum version is {5}.x (x>={0}).");
                return;
            }

            // Version 5.0
            if (IsApiVersionEqualOrGreater(5, 0))
            {
                FuncTUSBAUDIO_RegisterPnpNotification = GetFunction<tTUSBAUDIO_RegisterPnpNotification>(s_hLibrary, "TUSBAUDIO_RegisterPnpNotification");
                FuncTUSBAUDIO_UnregisterPnpNotification = GetFunction<tTUSBAUDIO_UnregisterPnpNotification>(s_hLibrary, "TUSBAUDIO_UnregisterPnpNotification");
                FuncTUSBAUDIO_EnumerateDevices = GetFunction<tTUSBAUDIO_EnumerateDevices>(s_hLibrary, "TUSBAUDIO_EnumerateDevices");
                FuncTUSBAUDIO_GetDeviceCount = GetFunction<tTUSBAUDIO_GetDeviceCount>(s_hLibrary, "TUSBAUDIO_GetDeviceCount");
                FuncTUSBAUDIO_OpenDeviceByIndex = GetFunction<tTUSBAUDIO_OpenDeviceByIndex>(s_hLibrary, "TUSBAUDIO_OpenDeviceByIndex");
                FuncTUSBAUDIO_CloseDevice = GetFunction<tTUSBAUDIO_CloseDevice>(s_hLibrary, "TUSBAUDIO_CloseDevice");
                FuncTUSBAUDIO_GetDeviceProperties = GetFunction<tTUSBAUDIO_GetDeviceProperties>(s_hLibrary, "TUSBAUDIO_GetDeviceProperties");
                FuncTUSBAUDIO_RegisterDeviceNotification = GetFunction<tTUSBAUDIO_RegisterDeviceNotification>(s_hLibrary, "TUSBAUDIO_RegisterDeviceNotification");
                FuncTUSBAUDIO_ReadDeviceNotification = GetFunction<tTUSBAUDIO_ReadDeviceNotification>(s_hLibrary, "TUSBAUDIO_ReadDeviceNotification");
                FuncTUSBAUDIO_GetSupportedSampleRates = GetFunction<tTUSBAUDIO_GetSupportedSampleRates>(s_hLibrary, "TUSBAUDIO_GetSupportedSampleRates");
                FuncTUSBAUDIO_GetCurrentSampleRate = GetFunction<tTUSBAUDIO_GetCurrentSampleRate>(s_hLibrary, "TUSBAUDIO_GetCurrentSampleRate");
                FuncTUSBAUDIO_SetSampleRate = GetFunction<tTUSBAUDIO_SetSampleRate>(s_hLibrary, "TUSBAUDIO_SetSampleRate");
                FuncTUSBAUDIO_GetSupportedClockSources = GetFunction<tTUSBAUDIO_GetSupportedClockSources>(s_hLibrary, "TUSBAUDIO_GetSupportedClockSources");
                FuncTUSBAUDIO_GetCurrentClockSource = GetFunction<tTUSBAUDIO_GetCurrentClockSource>(s_hLibrary, "TUSBAUDIO_GetCurrentClockSource");
                FuncTUSBAUDIO_SetCurrentClockSource = GetFunction<tTUSBAUDIO_SetCurrentClockSource>(s_hLibrary, "TUSBAUDIO_SetCurrentClockSource");
                FuncTUSBAUDIO_SetCurrentStreamFormat = GetFunction<tTUSBAUDIO_SetCurrentStreamFormat>(s_hLibrary, "TUSBAUDIO_SetCurrentStreamFormat");
                FuncTUSBAUDIO_GetStreamFormatSelectionMode = GetFunction<tTUSBAUDIO_GetStreamFormatSelectionMode>(s_hLibrary, "TUSBAUDIO_GetStreamFormatSelectionMode");
            }

            // Version 5.1
            if (IsApiVersionEqualOrGreater(5, 1))
            {
                // Any additions in version 5.1 don't get used.
            }

            // Version 5.2
            if (IsApiVersionEqualOrGreater(5, 2))
            {
                // Any additions in version 5.2 don't get used.
            }

            // Version 5.4
            if (IsApiVersionEqualOrGreater(5, 4))
            {
                // Any additions in version 5.4 don't get used.
            }

            // Version 5.5
            if (IsApiVersionEqualOrGreater(5, 5))
            {
                // Any additions in version 5.5 don't get used.
            }

            // Version 5.6
            if (IsApiVersionEqualOrGreater(5, 6))
            {
                // Any additions in version 5.6 don't get used.
            }

            // Version 5.7
            if (IsApiVersionEqualOrGreater(5, 7))
            {
                // Any additions in version 5.7 don't get used.
            }

            // Version 5.8
            if (IsApiVersionEqualOrGreater(5, 8))
            {
                // Any additions in version 5.8 don't get used.
            }

            // This point is reached only when the version check passed. A missing individual
            // export does not stop the flag being set.
            s_trace.TraceEvent(TraceEventType.Information, "ThesyconDriver initialised successfully");
            PelteVo.ThesyconDriver.InitialisedSuccessfully = true;
        }

        /// <summary>
        /// Compares against the packed version, with the high 16 bits as major and the low 16 bits
        /// as minor. For example, 0x00050008 gives 5.8, which counts as equal or greater for (5, 0)
        /// through (5, 8) and for any (4, x). It does not for (5, 9) or (6, 0).
        /// </summary>
        private static bool IsApiVersionEqualOrGreater(uint major, uint minor)
        {
            if (ApiMajorVersion > major)
            {
                return true;
            }

            if (ApiMajorVersion == major && ApiMinorVersion >= minor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Run-time library found under registry (e.g. C:\Program Files\PRIRORA\PRIRORAUsbAudio\USBAudioAPI.dll).
        /// 2 up from there gets the parent folder for logs etc.
        /// </summary>
        public static string GetIniFilePathFromRegistry()
        {
            try
            {
                var filename = GetLibraryFilenameFromRegistry();
                if (!string.IsNullOrEmpty(filename))
                {
                    var libFolder = System.IO.Path.GetDirectoryName(filename);
                    var parentFolder = System.IO.Path.GetDirectoryName(libFolder);
                    return parentFolder;
                }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetIniFilePathFromRegistry: Failed with exception: {exc}");
            }
            return null;
        }

        /// <summary>
        /// Determines the full path to Thesycon library file, using the same method as Pro Tools, and kept in registry under HKEY_CLASSES_ROOT.
        /// </summary>
        public static string GetLibraryFilenameFromRegistry()
        {
            lock (s_libraryFilenameLock)
            {
                if (s_libraryFilename != null)
                {
                    return s_libraryFilename;
                }

                // The in-process server entry for the class id holds the full path of the DLL as
                // its default (unnamed) value.
                var regPath = $"CLSID\\{LibraryGuid}\\InProcServer32";

                using (var rk = Registry.ClassesRoot.OpenSubKey(regPath))
                {
                    if (rk == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, "OpenSubKey CLSID failed");
                        return null;
                    }

                    // The empty name reads the key's default value. If it is absent, the result is
                    // null, and LoadLibrary treats null and empty alike as "not found".
                    s_libraryFilename = rk.GetValue("")?.ToString();
                }

                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Found Thesyscon registry entry HKEY_CLASSES_ROOT\\{0} with filename {1}", regPath, s_libraryFilename);

                return s_libraryFilename;
            }
        }

        /// <summary>
        /// Resolves one export by name and wraps it in a delegate of type T. A missing export is
        /// logged and yields null rather than throwing, so every public wrapper must check its
        /// delegate for null before calling it.
        /// </summary>
        static T GetFunction<T>(nint libHandle, string funcName)
            where T : Delegate
        {
            var ptrToFunction = Kernel32.GetProcAddress(libHandle, funcName);
            if (ptrToFunction == IntPtr.Zero)
            {
                var err = Marshal.GetLastWin32Error();
                s_trace.TraceEvent(TraceEventType.Warning, $"Unable to determine the address for '{funcName}' Error {err}");
                return default;
            }

            var del = Marshal.GetDelegateForFunctionPointer(ptrToFunction, typeof(T));

            return (T)del;
        }

        #region Delegate function types
        // All these externally defined functions are STDCALL.

        /// <summary>
        /// Returns the API version information for the tusbaudio.dll-API.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint tTUSBAUDIO_GetApiVersion();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate Int32 tTUSBAUDIO_CheckApiVersion(
            long majorVersion,
            long minorVersion);

        #endregion

        #region Public TUSBAUDIO Functions

        /// <summary>
        /// Returns the API version information for the tusbaudio.dll-API.
        /// </summary>
        public static uint GetApiVersion()
        {
            try
            {
                if (FuncTUSBAUDIO_GetApiVersion != null)
                {
                    return FuncTUSBAUDIO_GetApiVersion();
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetApiVersion was invalid"); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetApiVersion failed with {exc}");
            }
            return 0;
        }

        /// <summary>
        /// This function checks whether the version of the currently installed tusbaudio API is at least the version passed as a parameter.
        /// </summary>
        public static bool CheckApiVersion(long majorVersion, long minorVersion)
        {
            try
            {
                if (FuncTUSBAUDIO_CheckApiVersion != null)
                {
                    return FuncTUSBAUDIO_CheckApiVersion(majorVersion, minorVersion) != 0;
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_CheckApiVersion was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_CheckApiVersion failed with {exc}");
            }
            return false;
        }


        #endregion


        #region "Status codes"

        /// <summary>
        /// Uses a uint base so that the 0xEE0000xx codes, which exceed int.MaxValue, fit. Only
        /// TSTATUS_SUCCESS (0) counts as success in the wrappers below.
        /// </summary>
        public enum TUsbAudioStatus : uint
        {
            TSTATUS_SUCCESS = 0x00000000,
            TSTATUS_FAILED = 0xEE000001,
            TSTATUS_INTERNAL_ERROR = 0xEE000002,
            TSTATUS_TIMEOUT = 0xEE000003,
            TSTATUS_REJECTED = 0xEE000004,
            TSTATUS_ABORTED = 0xEE000005,
            TSTATUS_IN_USE = 0xEE000006,
            TSTATUS_BUSY = 0xEE000007,
            TSTATUS_ALREADY_DONE = 0xEE000008,
            TSTATUS_PENDING = 0xEE000009,
            TSTATUS_WOULD_BLOCK = 0xEE00000A,
            TSTATUS_NO_MEMORY = 0xEE000020,
            TSTATUS_NO_RESOURCES = 0xEE000021,
            TSTATUS_NO_MORE_ITEMS = 0xEE000022,
            TSTATUS_NO_DEVICES = 0xEE000023,
            TSTATUS_NO_DATA = 0xEE000024,
            TSTATUS_NO_ADDRESS = 0xEE000025,
            TSTATUS_NO_MATCH = 0xEE000026,
            TSTATUS_NOT_SUPPORTED = 0xEE000030,
            TSTATUS_NOT_POSSIBLE = 0xEE000031,
            TSTATUS_NOT_ALLOWED = 0xEE000032,
            TSTATUS_NOT_OPENED = 0xEE000033,
            TSTATUS_NOT_AVAILABLE = 0xEE000034,
            TSTATUS_INSTANCE_NOT_AVAILABLE = 0xEE000035,
            TSTATUS_NOT_INITIALIZED = 0xEE000036,
            TSTATUS_FORMAT_NOT_SUPPORTED = 0xEE000037,
            TSTATUS_NOT_PRESENT = 0xEE000038,
            TSTATUS_NOT_ENABLED = 0xEE000039,
            TSTATUS_INVALID_IOCTL = 0xEE000040,
            TSTATUS_INVALID_PARAMETER = 0xEE000041,
            TSTATUS_INVALID_LENGTH = 0xEE000042,
            TSTATUS_INVALID_BUFFER_SIZE = 0xEE000043,
            TSTATUS_INVALID_INBUF_SIZE = 0xEE000044,
            TSTATUS_INVALID_OUTBUF_SIZE = 0xEE000045,
            TSTATUS_INVALID_TYPE = 0xEE000046,
            TSTATUS_INVALID_INDEX = 0xEE000047,
            TSTATUS_INVALID_HANDLE = 0xEE000048,
            TSTATUS_INVALID_DEVICE_STATE = 0xEE000049,
            TSTATUS_INVALID_DEVICE_CONFIG = 0xEE00004A,
            TSTATUS_INVALID_DESCRIPTOR = 0xEE000050,
            TSTATUS_INVALID_FORMAT = 0xEE000051,
            TSTATUS_INVALID_CONFIGURATION = 0xEE000052,
            TSTATUS_INVALID_MODE = 0xEE000053,
            TSTATUS_INVALID_FILE = 0xEE000054,
            TSTATUS_INVALID_EP_INTERVAL = 0xEE000055,
            TSTATUS_VERSION_MISMATCH = 0xEE000060,
            TSTATUS_LENGTH_MISMATCH = 0xEE000061,
            TSTATUS_MAGIC_MISMATCH = 0xEE000062,
            TSTATUS_VALUE_UNKNOWN = 0xEE000063,
            TSTATUS_UNEXPECTED_DEVICE_RESPONSE = 0xEE000064,
            TSTATUS_ENUM_REQUIRED = 0xEE000070,
            TSTATUS_DEVICE_REMOVED = 0xEE000071,
            TSTATUS_DEVICES_EXIST = 0xEE000072,
            TSTATUS_WRONG_DEVICE_STATE = 0xEE000073,
            TSTATUS_BUFFER_TOO_SMALL = 0xEE000074,
            TSTATUS_REGISTRY_ACCESS_FAILED = 0xEE000080,
            TSTATUS_OBJECT_NOT_FOUND = 0xEE000081,
            TSTATUS_NOT_IN_HIGH_SPEED_MODE = 0xEE000082,
            TSTATUS_WRONG_DIRECTION = 0xEE000083,
            TSTATUS_PARAMETER_REJECTED = 0xEE000084,
            TSTATUS_ALREADY_OPEN = 0xEE000085,
            TSTATUS_OPEN_FILE_FAILED = 0xEE000090,
            TSTATUS_READ_FILE_FAILED = 0xEE000091,
            TSTATUS_WRITE_FILE_FAILED = 0xEE000092,
            TSTATUS_INTERFACE_USED = 0xEE000100,
        }

        #endregion " Status codes "


        #region "Plug and Play and Power Management"

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_RegisterPnpNotification(
            SafeHandle deviceArrivalEvent,
            SafeHandle deviceRemovedEvent,
            IntPtr windowHandle,
            uint windowMsgCode,
            uint flags
        );

        /// <summary>
        /// This function ...
        /// Gets notifications about any USB Audio device that is currently connected to the host or that will be connected in the future.
        /// Notifications are triggered by device plug and play arrival (device attached) and device enumeration removal (device removed)
        ///
        /// Up to 16 USB Audio devices are supported by the API currently.Because USB depends on topology,
        /// the devices actually supported in a specific system depend on the bandwidth / power / etc. usage of all USB devices
        /// that are attached to the system.
        /// Currently starting the streaming of multiple devices at the highest sample rate and with the highest number of channels
        /// is known to work successfully with up to 8 devices connected to the same host controller.
        /// 
        /// When a device notification event occurs, the application should call TusbAPI_Init() and TusbAPI_EnumerateDevices() to
        /// enumerate the devices.The API is prepared for asynchonous device arrival and removal events - one device removal event will
        /// neither block or reject TusbAPI_EnumerateDevices nor vice versa (note : there can still be a timeout when one enumeration call
        /// does not respond due to a pending device removal event).
        ///
        /// TusbAPI_RegisterPnpNotification() should only be called once per application and it must be matched with a call to
        /// TusbAPI_UnregisterPnpNotification(). It is not recommended to call TusbAPI_RegisterPnpNotification() without performing actions
        /// from the TusbAPI notification side(i.e., the application is supposed to call TusbAPI_EnumerateDevices()).
        ///
        /// Efficient notification is supported(currently for application-managed devices only).Normally, a device arrival event
        /// triggers a slow and exclusive device enumeration (which will cause more subsequent enumeration attempts to fail)
        /// while a device removal event only requires fast and non-exclusive enumeration.In order not to overwhelm the system when
        /// many(sometimes dozens of) devices arrive in a short time the efficient notification setting should be used.
        ///
        /// IMPORTANT : Before TusbAPI_RegisterPnpNotification is called, the device list must be up to date, so an initial call to
        /// TusbAPI_EnumerateDevices() must be made to enumerate the devices.
        /// 
        /// IMPORTANT TO TAKE CARE :
        /// If your application uses the SharedEvent parameter of these two notification functions, the process must not lose its
        /// access rights to this event. Failing to do so will cause, most likely , a 100 % CPU load for the calling application, because once
        /// the event has been signalled , it can no longer be idefinitly wait on. As a consequence , the driver can no longer close altough
        /// it has no more clients,which obviously causes a deadlock during shutdown(driver and application both waiting for each other to close).
        /// Note that the calling application must release its handle to the shared event and terminate immediatly after calling
        /// TusbAPI_UnregisterPnpNotification(). This must be doine regardless of the return value of the function, because any driver internal
        /// error during unregisteriung the event would prevent proper shutdown.
        ///
        /// </summary>
        public static ThesyconDriver.TUsbAudioStatus TUSBAUDIO_RegisterPnpNotification(
            SafeHandle deviceArrivalEvent,
            SafeHandle deviceRemovedEvent,
            IntPtr windowHandle,
            uint windowMsgCode,
            uint flags = 0
            )
        {
            try
            {
                if (FuncTUSBAUDIO_RegisterPnpNotification != null)
                {
                    return FuncTUSBAUDIO_RegisterPnpNotification(deviceArrivalEvent, deviceRemovedEvent, windowHandle, windowMsgCode, flags);
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_RegisterPnpNotification was invalid"); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_RegisterPnpNotification failed with {exc}");
            }
            return TUsbAudioStatus.TSTATUS_FAILED;
        }


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate void tTUSBAUDIO_UnregisterPnpNotification();

        /// <summary>
        /// TusbAPI_UnregisterPnpNotification() unregisters from device arrival and device removal events that were required
        /// using TusbAPI_RegisterPnpNotification() and thus ends the monitoring of the device list.TusbAPI_UnregisterPnpNotification
        /// must only be called once if all devices are attached to a single host controller(root hub)and only when the device
        /// notification is still active.The function does some cleanup and it closes the Shared Events(DeviceAvailableEvent and DeviceRemovedEvent)
        /// inside the driver that were created for triggering the slow(exclusive) and a fast(non-exclusive) TusbAPI_EnumerateDevices,
        /// respectively.
        ///
        /// before the application terminates it should call TusbAPI_UnregisterPnpNotification even if device notification was never started
        ///
        // Note: Any event handle handed over to the driver in the device notification registration function (_RegisterPnpNotification)
        //will be closed by the driver when it terminates at the latest or after calling this function only.
        //This must be performed even if the driver does no longer use the event handle due
        //to a driver error during the _UnregisterPnpNotification function call.
        /// </summary>
        public static void TUSBAUDIO_UnregisterPnpNotification()
        {
            try
            {
                if (FuncTUSBAUDIO_UnregisterPnpNotification != null)
                {
                    FuncTUSBAUDIO_UnregisterPnpNotification();
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_UnregisterPnpNotification was invalid"); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_UnregisterPnpNotification failed with {exc}");
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_EnumerateDevices();

        /// <summary>
        /// 
        /// Initiates enumeration of all Thesycon's USB Audio (PRIRORA's USBAUDIO) compliant devices connected to the host.
        /// The calling application must guarantee that the device list is stable (i.e., no device is connected or removed by the user
        /// during the enumeration).
        /// Enumeration is required to be performed when only a single host controller (root hub) is connected.If other types of host controller
        /// drivers are connected, the application is responsible for initiating enumeration.
        ///
        /// In any case, enumeration is mandatory (must be performed once before devices can be used by an application)and must be re - initiated when the list
        /// of connected devices changes(there might be an internal API call to do that in the background - depending
        /// on how the device list is being monitored by the driver itself), e.g., after device arrival or device removal.For better
        /// efficiency on slower machines, enumeration can (once again) be initiated by the driver when a device is requested to be
        /// opened.ation).
        /// Enumeration is required to be performed when only a single host controller (root hub) is connected.If other types of host controller
        /// drivers are connected, the application is responsible for initiating enumeration.
        /// </summary>
        public static TUsbAudioStatus EnumerateDevices()
        {
            try
            {
                if (FuncTUSBAUDIO_EnumerateDevices != null)
                {
                    return FuncTUSBAUDIO_EnumerateDevices();
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_EnumerateDevices was invalid"); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_EnumerateDevices failed with {exc}");
            }
            return TUsbAudioStatus.TSTATUS_FAILED;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate uint tTUSBAUDIO_GetDeviceCount();

        /// <summary>
        /// Returns the number of detected USB Audio devices supported by the driver.
        /// Note: it is mandatory to call TusbAPI_EnumerateDevices() once prior to calling this function.
        /// </summary>
        public static uint GetDeviceCount()
        {
            try
            {
                if (FuncTUSBAUDIO_GetDeviceCount != null)
                {
                    return FuncTUSBAUDIO_GetDeviceCount();
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetDeviceCount was invalid"); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetDeviceCount failed with {exc}");
            }
            return 0;
        }

        #endregion " Plug and Play and Power Management "

        #region Device open, close


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_OpenDeviceByIndex(uint deviceIndex, ref IntPtr deviceHandle);

        /// <summary>
        /// Opens an instance of a specified USB Audio (USBAUDIO) compliant device at a specified index (e.g., 0..15)
        ///
        /// The value of deviceIndex may range from zero up to the value returned by the previous call to
        /// TusbAPI_EnumerateDevices():
        /// (0..(TusbAPI_GetDeviceCount()-1))
        /// If deviceIndex is out of range, the error code TSTATUS_INVALID_DEVICE_INDEX is returned.
        /// If the start device fails for a reason not covered by previous return codes, the code TSTATUS_DEVICE_START_FAILED
        /// is returned.This error typically occurs if a device is connected at high speed but the USB root hub controller is not
        /// EHCI compliant.On success, the application must store the returned handle (CDeviceHandle) to be able to use it
        /// for later calls to control and query the device state (TusbAudioSoftN.DLL).
        ///
        /// Call TusbAPI_Init() and TusbAPI_EnumerateDevices() before calling TusbAPI_OpenDeviceByIndex().
        ///
        /// If TSTATUS_RESOURCES_EXCEEDED is returned, the driver list is overfull, either by open devices or by device instances,
        /// which should be closed but aren't.See TusbAPI_CloseDevice().
        ///
        /// On success, TSTATUS_SUCCESS is returned, and when 'deviceHandle' is set to zero, TSTATUS_DEVICE_ALREADY_STARTED is returned.
        /// </summary>
        public static TUsbAudioStatus OpenDeviceByIndex(uint deviceIndex, out IntPtr deviceHandle)
        {
            // Cleared first so that every failure path, whether export missing or exception, hands
            // back a zero handle.
            deviceHandle = IntPtr.Zero;
            try
            {
                if (FuncTUSBAUDIO_OpenDeviceByIndex != null)
                {

                    return FuncTUSBAUDIO_OpenDeviceByIndex(deviceIndex, ref deviceHandle);
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "FuncTUSBAUDIO_OpenDeviceByIndex was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_OpenDeviceByIndex failed with {exc}");
            }
            return TUsbAudioStatus.TSTATUS_FAILED;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_CloseDevice(IntPtr deviceHandle);

        /// <summary>
        /// Closes an session bound to the device handle and invalidates the handle. Afterwards the application must only use
        /// the handle value re-assigned by TusbAPI_OpenDevice...The session cannot be resumed and a new session
        /// must be opened to carry out all device tasks as described above.
        /// </summary>
        public static bool CloseDevice(IntPtr deviceHandle)
        {
            try
            {
                if (FuncTUSBAUDIO_CloseDevice != null)
                {
                    var status = FuncTUSBAUDIO_CloseDevice(deviceHandle);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_CloseDevice failed with {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_CloseDevice was invalid"); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_CloseDevice failed with {exc}");
            }
            return false;
        }

        #endregion " Device open, close "


        #region Properties
        /// <summary>
        /// Bit flags as returned in the properties structure. Several bits can be set at once, and
        /// ToString lists them by name.
        /// </summary>
        [Flags]
        public enum TUsbAudio_DevPropFlag : int
        {
            HIGH_SPEED_SUPPORTED = 1 << 0,// device supports both, full-speed and high-speed(wValue == 1)
            HIGH_SPEED = 1 << 1,// device is running at high speed(only valid after start)
            DFU_SUPPORTED = 1 << 4,// device supports firmware upgrade via dfu and is/was connected to a host which supports(open) access
            DSP_PLUGIN_PRESENT = 1 << 5,// DSP plugin DLL is present(may still be disabled in the API)
            DFU_XMOS_PROTOCOL = 1 << 6,// device is capable of uploading firmware via XMOS DFU(for Thesycon's super - speed EPs boot loader)
            AUDIOCLASS10_SUPPORTED = 1 << 8,// device supports UAC 1.0
            AUDIOCLASS20_SUPPORTED = 1 << 9,// device supports UAC 2.0
            CURRENT_ASIO_DEVICE = 1 << 12,// device that is currently selected in ASIO driver is a Thesycon driver based device (or no device is currently selected in ASIO driver)
            PREFERRED_ASIO_DEVICE = 1 << 13,// the device is the preferred ASIO device (i.e. the device that was previously selected in ASIO driver)
        }

        /// <summary>
        /// This layout has to match the native structure field for field. The string widths and the
        /// 63-entry reserved array fix its size, so changing any SizeConst or the field order
        /// shifts every later field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TUsbAudioDeviceProperties : IEquatable<TUsbAudioDeviceProperties>
        {
            public UInt32 usbVendorId; // USB device vendor ID
            public UInt32 usbProductId; // USB device product ID
            public UInt32 usbRevisionId; // USB device revision ID

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TUSBAUDIO_MAX_STRDESC_STRLEN)]
            public string serialNumberString;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TUSBAUDIO_MAX_STRDESC_STRLEN)]
            public string manufacturerString; // USB device manufacturer string

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TUSBAUDIO_MAX_STRDESC_STRLEN)]
            public string productString; // USB device product string
            public TUsbAudio_DevPropFlag flags;
            public Int32 audioControlInterfaceNumber; // USB audio control interface number (-1 if no audio control interface is present)
            /// <summary>
            /// Padding in the native layout. Its length is part of the structure size expected by
            /// the native call.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 63)]
            public UInt32[] reserved;

            public override bool Equals(object obj)
            {
                if (obj is TUsbAudioDeviceProperties)
                {
                    var other = (TUsbAudioDeviceProperties)obj;

                    // Compares every field, including flags. Two reads of the same device can
                    // therefore differ once a state bit such as HIGH_SPEED changes.
                    if (
                        usbVendorId == other.usbVendorId &&
                        usbProductId == other.usbProductId &&
                        usbRevisionId == other.usbRevisionId &&
                        serialNumberString == other.serialNumberString &&
                        manufacturerString == other.manufacturerString &&
                        productString == other.productString &&
                        flags == other.flags &&
                        audioControlInterfaceNumber == other.audioControlInterfaceNumber &&
                        StructuralComparisons.StructuralEqualityComparer.Equals(reserved, other.reserved)
                        )
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Field-by-field hash over the same fields as Equals. The multiplications overflow and
            /// wrap, because C# arithmetic is unchecked by default.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = -1267859936;
                hashCode = hashCode * -1521134295 + usbVendorId.GetHashCode();
                hashCode = hashCode * -1521134295 + usbProductId.GetHashCode();
                hashCode = hashCode * -1521134295 + usbRevisionId.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(serialNumberString);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(manufacturerString);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(productString);
                hashCode = hashCode * -1521134295 + flags.GetHashCode();
                hashCode = hashCode * -1521134295 + audioControlInterfaceNumber.GetHashCode();
                hashCode = hashCode * -1521134295 + StructuralComparisons.StructuralEqualityComparer.GetHashCode(reserved);
                return hashCode;
            }

            public override string ToString()
            {
                return $"Vid: 0x{usbVendorId:X4}, Pid: 0x{usbProductId:X4}, Revision: 0x{usbRevisionId:X}, " +
                    $"Serial:'{serialNumberString}', Manufacturer:'{manufacturerString}', Product:'{productString}', " +
                    $"InterfaceNum:{audioControlInterfaceNumber}, Flags: {flags}";
            }

            /// <summary>
            /// The operator delegates to Equals(object), which boxes the struct. Equals(T) in turn
            /// calls this operator, so the chain ends in Equals(object) and does not recurse.
            /// </summary>
            public static bool operator ==(TUsbAudioDeviceProperties left, TUsbAudioDeviceProperties right)
            {
                return left.Equals((object)right);
            }

            public static bool operator !=(TUsbAudioDeviceProperties left, TUsbAudioDeviceProperties right)
            {
                return !(left == right);
            }

            /// <summary>
            /// Routed through the == operator, so all equality forms share one implementation.
            /// </summary>
            public bool Equals(TUsbAudioDeviceProperties other)
            {
                return this == other;
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_GetDeviceProperties(IntPtr deviceHandle, out TUsbAudioDeviceProperties properties);

        /// <summary>
        /// This function returns a number of informational values about the specified device, including USB Vendor ID, Product ID and revision
        /// as well as USB descriptor strings (manufacturer, product, and serial number string...)
        /// A reference to a user mementafter calling this function, you can only read values from the structure, not write values.
        /// </summary>
        public static bool GetDeviceProperties(IntPtr deviceHandle,
            out TUsbAudioDeviceProperties devProperties)
        {
            try
            {
                if (FuncTUSBAUDIO_GetDeviceProperties != null)
                {

                    var status = FuncTUSBAUDIO_GetDeviceProperties(deviceHandle, out devProperties);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetDeviceProperties failed with error {status}");
                    }
                }

                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetDeviceProperties was invalid"); devProperties = default(TUsbAudioDeviceProperties); }
            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetDeviceProperties failed with {exc}");
                devProperties = default(TUsbAudioDeviceProperties);
            }
            return false;
        }



        #endregion " Properties "


        #region "Device Notifications"

        /// <summary>
        /// Bit mask used to filter which notification categories are delivered. ALL sets every bit,
        /// so it also covers categories that later API versions add.
        /// </summary>
        [Flags]
        public enum TUsbAudioNotifyCategory : uint
        {
            TUSBAUDIO_NOTIFY_CATEGORY_NONE = 0x0,
            TUSBAUDIO_NOTIFY_CATEGORY_ALL = 0xFFFFFFFF, //!< this value can be used if the caller isn't interested in a specified category (and gets all events)

            TUSBAUDIO_NOTIFY_CATEGORY_SAMPLE_RATE_CHANGE = 0x00000001,
            TUSBAUDIO_NOTIFY_CATEGORY_STREAM_CHANGE = 0x00000002,
            TUSBAUDIO_NOTIFY_CATEGORY_VOLUME_CHANGE = 0x00000004, //!< previously called "port change notifications"
            TUSBAUDIO_NOTIFY_CATEGORY_STREAMING_STATE_CHANGE = 0x00000008, //!< "DLL had been closed (e.g. USB transmission error or device been closed in Control Panel)"

            TUSBAUDIO_NOTIFY_CATEGORY_CLIENT_CHANGE = 0x00000010, //!< new in API version 5.1, requires UAC2 device
            TUSBAUDIO_NOTIFY_CATEGORY_ASIO_BUFFER_SIZE_CHANGE = 0x00000020, //!< new in API version 5.1, requires Thesycon USBAUDIO 1.31 driver
            TUSBAUDIO_NOTIFY_CATEGORY_CLOCK_SOURCE = 0x00000040, //!< new in API version 5.4, requires multi clock device

            TUSBAUDIO_NOTIFY_CATEGORY_AC_NODE_INTERRUPT = 0x00010000,

            TUSBAUDIO_NOTIFY_CATEGORY_CUSTOM_EVENT = 0x00100000 //!< any other event (not predefined above)
        }

        /// <summary>
        /// Values written by the native read call. They must keep their numeric values to match
        /// what the driver reports.
        /// </summary>
        public enum TUsbAudioNotifyEvent
        {
            // standard events:
            NotifyEvent_SampleRateChanged = 1,
            NotifyEvent_StreamFormatChanged = 2,
            NotifyEvent_VolumeChanged = 3, //!< new in API version 5.0, requires Thesycon USBAUDIO 1.26 driver
            NotifyEvent_MuteChanged = 4, //!< new in API version 5.0, requires Thesycon USBAUDIO 1.26 driver
            NotifyEvent_StreamingStateChanged = 5, //!< new in API version 5.0
            NotifyEvent_ClientChanged = 6, //!< new in API version 5.1
            NotifyEvent_AsioBufferSizeChanged = 7, //!< new in API version 5.1,requires Thesycon USBAUDIO 1.31 driver
            NotifyEvent_ClockSourceStatusChanged = 8, //!< new in API version 5.4
            NotifyEvent_CurrentClockSourceChanged = 9, //!< new in API version 5.4

            // device specific events:
            NotifyEvent_AcNodeInterrupt = 100, //!< new in API version 5.3, requires UAC2 device - asynchronous Interrupt transmission
            NotifyEvent_AcNodeInterruptUAC1 = 101, //!< new in API version 5.3, requires UAC1 device - AC input pin interrupt data (see UAC 1.0 section "Class Specific Interrupt Data Packet")

            // other, custom events:
            NotifyEvent_Custom = 200
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_RegisterDeviceNotification(
                IntPtr deviceHandle,
                TUsbAudioNotifyCategory categoryFilter,
                SafeHandle sharedEvent,
                UInt32 flags);

        /// <summary>
        /// Subscribes to every notification category with flags 0. The shared event's handle is
        /// owned by the caller's SafeHandle, which must stay valid while the registration is
        /// active.
        /// </summary>
        public static bool RegisterDeviceNotification(IntPtr deviceHandle, SafeHandle sharedEvent)
        {
            try
            {
                if (FuncTUSBAUDIO_RegisterDeviceNotification != null)
                {
                    var categoryFilter = TUsbAudioNotifyCategory.TUSBAUDIO_NOTIFY_CATEGORY_ALL;
                    var status = FuncTUSBAUDIO_RegisterDeviceNotification(deviceHandle, categoryFilter, sharedEvent, 0);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_RegisterDeviceNotification failed with error {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_RegisterDeviceNotification was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_RegisterDeviceNotification failed with {exc}");
            }
            return false;
        }


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_ReadDeviceNotification(IntPtr deviceHandle, ref TUsbAudioNotifyEvent eventType, byte[] dataBuffer, UInt32 dataBufferSize, ref uint dataBytesReturned);

        /// <summary>
        /// Reports only the event type. Any payload is read into a local buffer and then discarded.
        /// eventType is preset to NotifyEvent_Custom, so every failure path reports that value.
        /// </summary>
        public static bool ReadDeviceNotification(IntPtr deviceHandle, out TUsbAudioNotifyEvent eventType)
        {
            eventType = TUsbAudioNotifyEvent.NotifyEvent_Custom;
            try
            {
                if (FuncTUSBAUDIO_ReadDeviceNotification != null)
                {
                    uint dataBytesReturned = 0;
                    eventType = TUsbAudioNotifyEvent.NotifyEvent_Custom;

                    // Byte array big enough to store the returned data 
                    byte[] buffer = new byte[TUSBAUDIO_MAX_STRDESC_STRLEN];

                    // Call the function, passing our pre-allocated memory
                    var status = FuncTUSBAUDIO_ReadDeviceNotification(deviceHandle, ref eventType,
                        buffer, TUSBAUDIO_MAX_STRDESC_STRLEN, ref dataBytesReturned);

                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_ReadDeviceNotification failed with error {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_ReadDeviceNotification was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_ReadDeviceNotification failed with {exc}");
            }

            return false;
        }
        #endregion " Device Notifications "


        #region "Sampling Rate property"


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_GetSupportedSampleRates(
            IntPtr deviceHandle,
            UInt32 sampleRateMaxCount,
            UInt32[] sampleRateArray,
            ref UInt32 sampleRateCount);

        /// <summary>
        /// Returns an empty array on every failure path, never null.
        /// </summary>
        public static bool GetSupportedSampleRates(IntPtr deviceHandle, out uint[] supportedSampleRates)
        {
            supportedSampleRates = Array.Empty<UInt32>();
            try
            {
                if (FuncTUSBAUDIO_GetSupportedSampleRates != null)
                {
                    // Fixed upper bound of 64 rates. The trimmed result holds at most 64 entries,
                    // because Take stops at the array length even if the reported count is larger.
                    UInt32 sampleRateMaxCount = 64;
                    UInt32 sampleRateCount = 0;
                    var sampleRateArray = new UInt32[sampleRateMaxCount];
                    var status = FuncTUSBAUDIO_GetSupportedSampleRates(deviceHandle, sampleRateMaxCount, sampleRateArray, ref sampleRateCount);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        // Keeps only the entries the native call reported. For example, a count of
                        // 3 returns sampleRateArray[0..2] and drops the 61 unused zeros.
                        supportedSampleRates = sampleRateArray.Take((int)sampleRateCount).ToArray();
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetSupportedSampleRates failed with error {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetSupportedSampleRates was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetSupportedSampleRates failed with {exc}");
            }
            return false;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_GetCurrentSampleRate(IntPtr deviceHandle, ref UInt32 sampleRate);

        /// <summary>
        /// sampleRate is 0 on every failure path other than a native call that wrote before
        /// failing.
        /// </summary>
        public static bool GetCurrentSampleRate(IntPtr deviceHandle, out uint sampleRate)
        {
            sampleRate = 0;
            try
            {
                if (FuncTUSBAUDIO_GetCurrentSampleRate != null)
                {
                    var status = FuncTUSBAUDIO_GetCurrentSampleRate(deviceHandle, ref sampleRate);

                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetCurrentSampleRate failed with {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetCurrentSampleRate was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetCurrentSampleRate failed with {exc}");
            }
            return false;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_SetSampleRate(IntPtr Device, UInt32 sampleRate);

        /// <summary>
        /// Returns false on any non-success status. The status and the requested rate go to the
        /// trace only.
        /// </summary>
        public static bool SetSampleRate(IntPtr deviceHandle, uint sampleRate)
        {
            try
            {
                if (FuncTUSBAUDIO_SetSampleRate != null)
                {

                    var status = FuncTUSBAUDIO_SetSampleRate(deviceHandle, sampleRate);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"Failed to SetSampleRate to {sampleRate}Hz. Error: {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_SetSampleRate was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_SetSampleRate failed with {exc}");
            }
            return false;
        }

        #endregion

        #region "Clock Source Control"


        /// <summary>
        /// The numeric values match the native clock type codes written into the clock source
        /// structure.
        /// </summary>
        public enum TUsbAudioClockSourceType
        {
            ClockSourceType_External = 1,
            ClockSourceType_InternalFixed = 2,
            ClockSourceType_InternalVariable = 3,
            ClockSourceType_InternalProgrammable = 4,
        }

        /// <summary>
        /// Bit flags from the native clock structure. Several can be set together.
        /// </summary>
        [Flags]
        public enum TUsbAudio_ClockFlag
        {
            SYNCHED_SOF = (1 << 0),
            SUPPORTS_SET = (1 << 1),
            SUPPORTS_VALIDITY = (1 << 2),
            SUPPORTS_NOTIFICATIONS = (1 << 3),
        }

        /// <summary>
        /// Must match the native clock source layout. The name width and the 13-entry reserved
        /// array fix the element size, and an array of these is marshalled by
        /// GetSupportedClockSources.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TUsbAudioClockSource : IEquatable<TUsbAudioClockSource>
        {
            public UInt32 clockSourceId;
            public UInt32 clockSourceUnitId;
            public UInt32 clockSelectorPinNumber;
            public UInt32 clockIsValid;	//!< output value
            public UInt32 sampleRate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TUSBAUDIO_MAX_STRDESC_STRLEN)]
            public string clockNameString;

            public TUsbAudioClockSourceType clockSourceType;
            public UInt32 externalSampleRate;	//!< = sampleRate if clockSourceType is External
            public TUsbAudio_ClockFlag flags;
            /// <summary>
            /// Padding in the native layout. The count sets the element stride in the marshalled
            /// array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public uint[] reserved;

            public override bool Equals(object obj)
            {
                if (obj is TUsbAudioClockSource)
                {
                    var other = (TUsbAudioClockSource)obj;

                    if (
                        clockSourceId == other.clockSourceId &&
                        clockSourceUnitId == other.clockSourceUnitId &&
                        clockSelectorPinNumber == other.clockSelectorPinNumber &&
                        clockIsValid == other.clockIsValid &&
                        sampleRate == other.sampleRate &&
                        clockNameString == other.clockNameString &&
                        clockSourceType == other.clockSourceType &&
                        externalSampleRate == other.externalSampleRate &&
                        flags == other.flags &&
                        StructuralComparisons.StructuralEqualityComparer.Equals(reserved, other.reserved)
                        )
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Same scheme as the device properties hash, with a different seed. The arithmetic
            /// wraps on overflow.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = -1071325974;
                hashCode = hashCode * -1521134295 + clockSourceId.GetHashCode();
                hashCode = hashCode * -1521134295 + clockSourceUnitId.GetHashCode();
                hashCode = hashCode * -1521134295 + clockSelectorPinNumber.GetHashCode();
                hashCode = hashCode * -1521134295 + clockIsValid.GetHashCode();
                hashCode = hashCode * -1521134295 + sampleRate.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(clockNameString);
                hashCode = hashCode * -1521134295 + clockSourceType.GetHashCode();
                hashCode = hashCode * -1521134295 + externalSampleRate.GetHashCode();
                hashCode = hashCode * -1521134295 + flags.GetHashCode();
                hashCode = hashCode * -1521134295 + StructuralComparisons.StructuralEqualityComparer.GetHashCode(reserved);
                return hashCode;
            }

            public override string ToString()
            {
                return $"Id: {clockSourceId}, UnitId: {clockSourceUnitId}, PinNumber: {clockSelectorPinNumber}, IsValid: {clockIsValid}, " +
                    $"SampleRate: {sampleRate}, Name: '{clockNameString}', Type:{clockSourceType}, " +
                    $"externalRate:{externalSampleRate}, Flags:{flags}";
            }
            /// <summary>
            /// Boxes and calls Equals(object). Equals(T) calls this operator, which ends the chain
            /// without recursion.
            /// </summary>
            public static bool operator ==(TUsbAudioClockSource left, TUsbAudioClockSource right)
            {
                return left.Equals((object)right);
            }

            public static bool operator !=(TUsbAudioClockSource left, TUsbAudioClockSource right)
            {
                return !(left == right);
            }

            public bool Equals(TUsbAudioClockSource other)
            {
                return this == other;
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_GetSupportedClockSources(
            IntPtr deviceHandle,
            UInt32 clockSourceMaxCount,
            [Out] TUsbAudioClockSource[] clockSourceArray,
            ref UInt32 clockSourceCount);

        /// <summary>
        /// Same pattern as the sample rates: a capacity of 64, trimmed to the reported count, and
        /// an empty array on failure. Each element is a full marshalled structure, so the buffer
        /// size follows the struct layout.
        /// </summary>
        public static bool GetSupportedClockSources(IntPtr deviceHandle, out TUsbAudioClockSource[] supportedClockSources)
        {
            supportedClockSources = Array.Empty<TUsbAudioClockSource>();
            try
            {
                if (FuncTUSBAUDIO_GetSupportedClockSources != null)
                {
                    UInt32 clockSourceMaxCount = 64;
                    UInt32 clockSourceCount = 0;
                    var clockSourceArray = new TUsbAudioClockSource[clockSourceMaxCount];
                    var status = FuncTUSBAUDIO_GetSupportedClockSources(deviceHandle, clockSourceMaxCount, clockSourceArray, ref clockSourceCount);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        supportedClockSources = clockSourceArray.Take((int)clockSourceCount).ToArray();
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetSupportedClockSources failed with error {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetSupportedClockSources was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetSupportedClockSources failed with {exc}");
            }
            return false;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]

        delegate TUsbAudioStatus tTUSBAUDIO_GetCurrentClockSource(
                IntPtr deviceHandle,
                ref TUsbAudioClockSource clockSource);

        /// <summary>
        /// Takes the structure by reference and does not reset it. On a failure before the native
        /// call, the caller's value is returned unchanged.
        /// </summary>
        public static bool GetCurrentClockSource(IntPtr deviceHandle, ref TUsbAudioClockSource clockSource)
        {
            try
            {
                if (FuncTUSBAUDIO_GetCurrentClockSource != null)
                {
                    var status = FuncTUSBAUDIO_GetCurrentClockSource(deviceHandle, ref clockSource);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"FuncTUSBAUDIO_GetCurrentClockSource failed with {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetCurrentClockSource was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetCurrentClockSource failed with {exc}");
            }
            return false;
        }


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_SetCurrentClockSource(IntPtr deviceHandle, UInt32 clockSourceId);

        /// <summary>
        /// The id passed is meant to be a clockSourceId from GetSupportedClockSources. Any
        /// non-success status gives false.
        /// </summary>
        public static bool SetCurrentClockSource(IntPtr deviceHandle, UInt32 clockSourceId)



        {
            try
            {
                if (FuncTUSBAUDIO_SetCurrentClockSource != null)
                {
                    var status = FuncTUSBAUDIO_SetCurrentClockSource(deviceHandle, clockSourceId);
                    if (status == TUsbAudioStatus.TSTATUS_SUCCESS)
                    {
                        return true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, $"FuncTUSBAUDIO_SetCurrentClockSource failed with {status}");
                    }
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_SetCurrentClockSource was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_SetCurrentClockSource failed with {exc}");
            }
            return false;
        }

        #endregion " Clock Source Control "


        #region "StreamFormat property"


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_SetCurrentStreamFormat(
            IntPtr deviceHandle,
            UInt32 inputStream,
            UInt32 formatId);


        /// <summary>
        /// The numeric values must match the native enum. StreamFormatSelectionMode_last only marks
        /// the end of the range.
        /// </summary>
        public enum TUsbAudioStreamFormatSelectionMode
        {
            StreamFormatSelectionMode_reserved = 0,
            StreamFormatSelectionMode_Manual = 1,
            StreamFormatSelectionMode_Auto_MaxChannelCount = 2,//!< new in v5.3
            StreamFormatSelectionMode_Auto_MaxSampleSize = 3,//!< new in v5.3
            StreamFormatSelectionMode_last//!<not to be used as an actual parameter, this defines the end of the current enum
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        delegate TUsbAudioStatus tTUSBAUDIO_GetStreamFormatSelectionMode(
            IntPtr deviceHandle,
            ref TUsbAudioStreamFormatSelectionMode selectionMode); //!< out



        /// <summary>
        /// Returns the raw native status, not a bool. TSTATUS_FAILED also covers a missing export
        /// and a thrown exception, and selectionMode is then left as the caller passed it.
        /// </summary>
        public static ThesyconDriver.TUsbAudioStatus GetStreamFormatSelectionMode(IntPtr deviceHandle, ref TUsbAudioStreamFormatSelectionMode selectionMode)
        {
            try
            {
                if (FuncTUSBAUDIO_GetStreamFormatSelectionMode != null)
                {
                    return FuncTUSBAUDIO_GetStreamFormatSelectionMode(deviceHandle, ref selectionMode);
                }
                else { s_trace.TraceEvent(TraceEventType.Warning, "TUSBAUDIO_GetStreamFormatSelectionMode was invalid"); }

            }
            catch (Exception exc)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"TUSBAUDIO_GetStreamFormatSelectionMode failed with {exc}");
            }
            return ThesyconDriver.TUsbAudioStatus.TSTATUS_FAILED;
        }


        #endregion " StreamFormat Control "
    }
}
