using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    /// <summary>
    /// The kernel32 calls used to load a driver's DLL at run time and find its functions. Windows
    /// only; the errors are left for Marshal.GetLastWin32Error.
    /// </summary>
    public static class Kernel32
    {
        private const string LibraryFileName = "kernel32.dll";

        public static IntPtr LoadLibrary(string fileName) => NativeMethods.LoadLibraryW(fileName);

        public static IntPtr GetProcAddress(IntPtr module, string procName) => NativeMethods.GetProcAddress(module, procName);

        /// <summary>
        /// Frees the module and, when that succeeds, zeroes the caller's handle.
        /// </summary>
        public static bool FreeLibrary(ref IntPtr module)
        {
            if (!NativeMethods.FreeLibrary(module))
                return false;
            module = IntPtr.Zero;
            return true;
        }

        internal static class NativeMethods
        {
            [DllImport(LibraryFileName, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
            internal static extern IntPtr LoadLibraryW(string lpLibFileName);

            [DllImport(LibraryFileName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, BestFitMapping = false)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

            [DllImport(LibraryFileName, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool FreeLibrary(IntPtr hLibModule);
        }
    }
}
