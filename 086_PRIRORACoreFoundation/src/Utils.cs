using System;
using System.Runtime.InteropServices;

namespace PRIRORA.CoreFoundation
{
    /// <summary>
    /// The CoreFoundation calls the keyboard layout lookup makes on macOS: a CF string from a .NET
    /// string, the bytes of a CFData, and releasing what a Copy or Create call handed back.
    /// </summary>
    public static class Utils
    {
        private const string LibraryFileName = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

        private const uint kCFStringEncodingUTF8 = 0x08000100;

        /// <summary>
        /// The string is created with the default allocator and is owned by the caller.
        /// </summary>
        public static IntPtr ToStringRef(string value)
        {
            return NativeMethods.CFStringCreateWithCString(IntPtr.Zero, value, kCFStringEncodingUTF8);
        }

        public static IntPtr DataGetBytePtr(IntPtr data)
        {
            return NativeMethods.CFDataGetBytePtr(data);
        }

        /// <summary>
        /// A zero handle is skipped, as CFRelease must not be given NULL.
        /// </summary>
        public static void Release(IntPtr cf)
        {
            if (cf != IntPtr.Zero)
            {
                NativeMethods.CFRelease(cf);
            }
        }

        private static class NativeMethods
        {
            [DllImport(LibraryFileName, EntryPoint = "CFStringCreateWithCString", ExactSpelling = true)]
            internal static extern IntPtr CFStringCreateWithCString(IntPtr alloc, [MarshalAs(UnmanagedType.LPUTF8Str)] string cStr, uint encoding);

            [DllImport(LibraryFileName, EntryPoint = "CFDataGetBytePtr", ExactSpelling = true)]
            internal static extern IntPtr CFDataGetBytePtr(IntPtr theData);

            [DllImport(LibraryFileName, EntryPoint = "CFRelease", ExactSpelling = true)]
            internal static extern void CFRelease(IntPtr cf);
        }
    }
}
