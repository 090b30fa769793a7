using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIRORA.ControlRoomCore
{
    /// <summary>
    /// The SleepTest Register command: asks the shared workspace's notification center to tell us
    /// when the Mac goes to sleep and wakes. Runs only on macOS.
    /// </summary>
    public static partial class MacPowerMode
    {
        private static readonly string[] s_sleepAndWakeNotifications = { "NSWorkspaceWillSleepNotification", "NSWorkspaceDidWakeNotification" };

        /// <summary>
        /// The caller owns the returned CFString and releases it with CFRelease.
        /// </summary>
        private static nint CreateCFString(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            GCHandle pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return NativeMethods.CFStringCreateWithBytes(0, pinned.AddrOfPinnedObject(), bytes.Length, CFStringEncoding.UTF16LE, false);
            }
            finally
            {
                pinned.Free();
            }
        }

        private static void RegisterCmd()
        {
            // Notifications are delivered on the run loop of the thread that registers.
            s_cfRunLoopCurrent = NativeMethods.CFRunLoopGetCurrent();

            nint workspace = NativeMethods.objc_msgSend_retIntPtr(NativeMethods.objc_getClass("NSWorkspace"), GetSelector("sharedWorkspace"));
            nint notificationCenter = NativeMethods.objc_msgSend_retIntPtr(workspace, GetSelector("notificationCenter"));

            foreach (string notification in s_sleepAndWakeNotifications)
            {
                nint name = CreateCFString(notification);
                NativeMethods.CFNotificationCenterAddObserver(notificationCenter, 0, NotificationCallbackDelegate, name, 0, CFNotificationSuspensionBehavior.DeliverImmediately);
                NativeMethods.CFRelease(name);
                Console.WriteLine($"Registered for {notification}.");
            }
        }
    }
}
