/*
 * Hooks a test command into the command interpreter and declares the macOS native calls needed to
 * observe power notifications. The static constructor runs on first use of the class, for example
 * through Initialise, and registers a SleepTest command level whose Register command is handled by
 * RegisterCmd. GetSelector turns a .NET string into an Objective-C selector through a temporary
 * CFString, and NotificationCallback is the managed method that native notification delivery calls
 * back into.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.ControlRoomCore
{
    /// <summary>
    /// Provide a mechanism to intercept power management events.
    /// </summary>
    public static partial class MacPowerMode
    {
        /// <summary>
        /// Native methods interop from Xamarin.
        /// </summary>
        private static class NativeMethods
        {
            private const string FoundationFramework = "/System/Library/Frameworks/Foundation.framework/Foundation";
            private const string AppKitFramework = "/System/Library/Frameworks/AppKit.framework/AppKit";

            [DllImport(AppKitFramework, CharSet = CharSet.Ansi, EntryPoint = "objc_getClass")]
            public static extern nint objc_getClass(string name);

            [DllImport(AppKitFramework, EntryPoint = "NSSelectorFromString")]
            public static extern nint NSSelectorFromString(nint cfstr);

            /// <summary>
            /// Binds objc_msgSend under a typed name for messages that take only a receiver and
            /// selector and return a pointer-sized value.
            /// </summary>
            [DllImport(FoundationFramework, EntryPoint = "objc_msgSend")]
            public static extern nint objc_msgSend_retIntPtr(nint target, nint selector);

            [DllImport(FoundationFramework, EntryPoint = "CFRelease")]
            public static extern void CFRelease(nint handle);

            /// <summary>
            /// bufferLength counts bytes, not characters, and encoding decides how those bytes are
            /// read.
            /// </summary>
            [DllImport(FoundationFramework, EntryPoint = "CFStringCreateWithBytes")]
            public static extern nint CFStringCreateWithBytes(nint allocator, nint buffer, long bufferLength, CFStringEncoding encoding, bool isExternalRepresentation);

            /// <summary>
            /// The callback is marshalled to a native function pointer, so the delegate passed here
            /// must stay reachable for as long as the observer is registered.
            /// </summary>
            [DllImport(FoundationFramework, EntryPoint = "CFNotificationCenterAddObserver")]
            public static extern void CFNotificationCenterAddObserver(nint center, nint observer, CFNotificationCallback callback, nint name, nint obj, CFNotificationSuspensionBehavior suspensionBehavior);

            [DllImport(FoundationFramework, EntryPoint = "CFRunLoopGetCurrent")]
            public static extern nint CFRunLoopGetCurrent();
        }

        private static nint GetSelector(string name)
        {
            // The CFString is needed only for the lookup and is released before returning, so each
            // call frees its own string.
            var cfstr = CreateCFString(name);
            var sel = NativeMethods.NSSelectorFromString(cfstr);
            NativeMethods.CFRelease(cfstr);
            return sel;
        }

        #region constructor

        private static nint s_cfRunLoopCurrent = 0;

        /// <summary>
        /// Held in a static field so the garbage collector cannot reclaim the delegate while native
        /// code may still call it.
        /// </summary>
        private static CFNotificationCallback NotificationCallbackDelegate = new CFNotificationCallback(NotificationCallback);

        /// <summary>
        /// Constructor sets up cmds.
        /// </summary>
        static MacPowerMode()
        {
            CmdLevel sleepTest;
            // The assignment inside the call keeps a reference to the new level so the Register
            // subcommand can be attached to it.
            Singleton<Interp>.Instance.AddCmd(sleepTest = new CmdLevel("SleepTest", "Test the sleep registration..."));
            sleepTest.AddCmd(new Cmd("Register", "Register for sleep and wake", RegisterCmd));
        }

        public static void Initialise()
        {
            // The body only logs; calling it makes the static constructor run if it has not
            // already.
            Console.WriteLine("Init Mac power mode test.");
        }

        [MonoPInvokeCallback(typeof(CFNotificationCallback))]
        private static void NotificationCallback(nint centerPtr, nint observer, nint name, nint obj, nint userInfo)
        {
            // Prints the raw handle value of the notification name, not its text.
            Console.WriteLine($"NotificationCallback received {name}");
        }

        [AttributeUsage(AttributeTargets.Method)]
        private sealed class MonoPInvokeCallbackAttribute : Attribute
        {
            public MonoPInvokeCallbackAttribute(Type delegateType)
            {
                DelegateType = delegateType;
            }

            public Type DelegateType {get;}
        }

        #endregion constructor


        #region private

        private delegate void CFNotificationCallback(nint center, nint observer, nint name, nint obj, nint userInfo);

        public enum CFNotificationSuspensionBehavior : long
        {
            Drop = 1,
            Coalesce = 2,
            Hold = 3,
            DeliverImmediately = 4
        }

        private enum CFStringEncoding : uint
        {
            UTF16 = 0x100,
            UTF16BE = 0x10000100,
            UTF16LE = 0x14000100,
            ASCII = 0x0600
        }

        #endregion private
    }
}
