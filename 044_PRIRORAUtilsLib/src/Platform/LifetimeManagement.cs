namespace PRIRORA.UtilsLib.Platform
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    /// <summary>
    /// Lifetime events that come from the platform rather than from the application: the machine
    /// suspending and resuming, and the user session being locked and unlocked. On Windows the
    /// system's power and session notifications raise them; elsewhere only the Inform methods do.
    /// </summary>
    public static class LifetimeManagement
    {
        public static event EventHandler OnSuspend;

        public static event EventHandler OnResume;

        public static event EventHandler OnLock;

        public static event EventHandler OnUnlock;

        static LifetimeManagement()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                SystemEvents.PowerModeChanged += SystemEventsOnPowerModeChanged;
                SystemEvents.SessionSwitch += SystemEventsOnSessionSwitch;
            }
        }

        public static void InformSuspend()
        {
            OnSuspend?.Invoke(null, EventArgs.Empty);
        }

        public static void InformResume()
        {
            OnResume?.Invoke(null, EventArgs.Empty);
        }

        public static void InformLock()
        {
            OnLock?.Invoke(null, EventArgs.Empty);
        }

        public static void InformUnlock()
        {
            OnUnlock?.Invoke(null, EventArgs.Empty);
        }

        private static void SystemEventsOnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                InformSuspend();
            }
            else if (e.Mode == PowerModes.Resume)
            {
                InformResume();
            }
        }

        private static void SystemEventsOnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                InformLock();
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                InformUnlock();
            }
        }
    }
}
