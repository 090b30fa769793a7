/*
 * Exposes a helper that turns a .NET string into a CFString pointer by calling
 * __CFStringMakeConstantString, loaded through P/Invoke from the ApplicationServices framework at
 * its absolute system path.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    public static class ApplicationServices
    {
        private const string LibraryFilename = "/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices";

        internal static IntPtr CFSTR(string cStr) => NativeMethods.__CFStringMakeConstantString(cStr);

        internal static class NativeMethods
        {
            #region CFString
            /// <summary>
            /// CharSet.Ansi marshals the managed string as a null-terminated single-byte buffer.
            /// </summary>
            [DllImport(LibraryFilename, CharSet = CharSet.Ansi, EntryPoint = "__CFStringMakeConstantString")]
            internal static extern IntPtr __CFStringMakeConstantString(string cStr);
            #endregion CFString
        }
    }
}
