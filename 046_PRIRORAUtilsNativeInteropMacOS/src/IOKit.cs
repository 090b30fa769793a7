/*
 * Finds the USB device behind a CoreAudio device UID by pulling candidate location IDs out of the
 * UID, then walking IOKit's USB host devices until one's locationID matches. GetDeviceProperties
 * drives the search, and ReadInt and ReadString each copy one registry property and release it
 * once read. The iterator and each service it hands out are released in finally blocks, so the
 * matched, unmatched and throwing paths all give them back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    /// <summary>
    /// Reads the USB identity of an audio device from the IOKit registry.
    /// </summary>
    public static class IOKit
    {
        private const string LibraryFileName = "/System/Library/Frameworks/IOKit.framework/IOKit";

        /// <summary>
        /// The USB device behind a CoreAudio device UID, or null when none is found. A USB audio
        /// UID carries the device's USB location ID as one of its colon-separated fields, eight
        /// hexadecimal digits, which is matched against each USB device's "locationID".
        /// </summary>
        public static UsbDeviceProperties GetDeviceProperties(string deviceUid)
        {
            // Any field of exactly eight hex digits counts as a candidate: for "x:14100000:y" the
            // list is [0x14100000], and a null UID splits to one empty field and yields none.
            var locationIds = (deviceUid ?? string.Empty).Split(':')
                .Where(field => field.Length == 8 && int.TryParse(field, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                .Select(field => int.Parse(field, NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                .ToList();
            if (locationIds.Count == 0)
                return null;

            // The matching dictionary is consumed by IOServiceGetMatchingServices.
            if (NativeMethods.IOServiceGetMatchingServices(0, NativeMethods.IOServiceMatching("IOUSBHostDevice"), out uint iterator) != 0)
                return null;
            try
            {
                uint service;
                // IOIteratorNext answers 0 once every matching service has been handed out, which
                // ends the loop.
                while ((service = NativeMethods.IOIteratorNext(iterator)) != 0)
                {
                    try
                    {
                        // The first service whose locationID is among the candidates wins; any of
                        // its other properties that are absent read as 0 or empty.
                        if (locationIds.Contains(ReadInt(service, "locationID")))
                            return new UsbDeviceProperties(ReadString(service, "USB Serial Number"), ReadInt(service, "idVendor"), ReadInt(service, "idProduct"), ReadInt(service, "bcdDevice"));
                    }
                    finally
                    {
                        NativeMethods.IOObjectRelease(service);
                    }
                }
            }
            finally
            {
                NativeMethods.IOObjectRelease(iterator);
            }
            return null;
        }

        private static int ReadInt(uint service, string key)
        {
            // The copied property belongs to the caller, hence the CFRelease below; a missing key
            // gives IntPtr.Zero and the value 0.
            IntPtr property = NativeMethods.IORegistryEntryCreateCFProperty(service, ApplicationServices.CFSTR(key), IntPtr.Zero, 0);
            if (property == IntPtr.Zero)
                return 0;
            // Asks for the number converted to a signed 32-bit value, whatever type it is stored
            // as.
            CoreFoundation.NativeMethods.CFNumberGetValue(property, CoreFoundation.CFNumberType.kCFNumberSInt32Type, out int value);
            CoreFoundation.NativeMethods.CFRelease(property);
            return value;
        }

        private static string ReadString(uint service, string key)
        {
            IntPtr property = NativeMethods.IORegistryEntryCreateCFProperty(service, ApplicationServices.CFSTR(key), IntPtr.Zero, 0);
            if (property == IntPtr.Zero)
                return string.Empty;
            string value = CoreAudio.GetStringFromCFString(property);
            CoreFoundation.NativeMethods.CFRelease(property);
            return value;
        }

        internal static class NativeMethods
        {
            /// <summary>
            /// Ansi marshalling passes the class name as the C string that IOServiceMatching takes.
            /// </summary>
            [DllImport(LibraryFileName, CharSet = CharSet.Ansi, ExactSpelling = true)]
            internal static extern IntPtr IOServiceMatching(string name);

            /// <summary>
            /// Takes ownership of the matching dictionary, so that dictionary is never released
            /// here; a nonzero result is an IOKit error code.
            /// </summary>
            [DllImport(LibraryFileName, ExactSpelling = true)]
            internal static extern int IOServiceGetMatchingServices(uint masterPort, IntPtr matching, out uint existing);

            [DllImport(LibraryFileName, ExactSpelling = true)]
            internal static extern uint IOIteratorNext(uint iterator);

            [DllImport(LibraryFileName, ExactSpelling = true)]
            internal static extern int IOObjectRelease(uint obj);

            [DllImport(LibraryFileName, ExactSpelling = true)]
            internal static extern IntPtr IORegistryEntryCreateCFProperty(uint entry, IntPtr key, IntPtr allocator, uint options);
        }
    }
}
