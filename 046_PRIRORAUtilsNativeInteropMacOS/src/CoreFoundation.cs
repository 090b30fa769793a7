/*
 * Declares the CoreFoundation entry points that other interop code uses to read CF strings and
 * numbers and to release CF objects; the class holds no state, and each call goes straight to the
 * framework binary at its fixed system path.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    /// <summary>
    /// The CoreFoundation calls used to read CF strings and numbers handed back by CoreAudio.
    /// </summary>
    public static class CoreFoundation
    {
        private const string LibraryFileName = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

        /// <summary>
        /// Backed by long so that its values have the width of the CFIndex-sized type these
        /// functions pass and return.
        /// </summary>
        public enum CFNumberType : long
        {
            kCFNumberSInt32Type = 3,
        }

        internal static class NativeMethods
        {
            [DllImport(LibraryFileName, EntryPoint = "CFRelease", ExactSpelling = true)]
            internal static extern void CFRelease(IntPtr cf);

            [DllImport(LibraryFileName, EntryPoint = "CFStringGetLength", ExactSpelling = true)]
            internal static extern long CFStringGetLength(IntPtr theString);

            /// <summary>
            /// Copies the range's characters into buffer as UTF-16 code units, two bytes each, so
            /// the buffer must hold twice the range length in bytes.
            /// </summary>
            [DllImport(LibraryFileName, EntryPoint = "CFStringGetCharacters", ExactSpelling = true)]
            internal static extern void CFStringGetCharacters(IntPtr theString, CFRange range, [Out] byte[] buffer);

            [DllImport(LibraryFileName, EntryPoint = "CFNumberGetType", ExactSpelling = true)]
            internal static extern CFNumberType CFNumberGetType(IntPtr number);

            [DllImport(LibraryFileName, EntryPoint = "CFNumberGetValue", ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool CFNumberGetValue(IntPtr number, CFNumberType theType, out int valuePtr);
        }
    }
}
