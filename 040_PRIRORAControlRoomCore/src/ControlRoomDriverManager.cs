namespace PRIRORA.ControlRoomCore;

using System;
using AssignerLib;
using ControlRoomCore.UsbAudioDevices;
using NetworkTypes;

/// <summary>
/// Manages interaction with windows drivers, like the UsbAudio driver.
/// </summary>
static class ControlRoomDriverManager
{
    /// <summary>
    /// Assigner function allowing the user to install the USB Audio device driver whenever we determine the driver is in
    /// a state where installation is required.
    /// </summary>
    private static readonly EventTriggerSwitchAssignerFunction s_installUsbAudioDriverAssignerFunction;

    /// <summary>
    /// Remembers if, in this control room run, we EVER saw an PRIRORA 12 audio device arrive. This helps ais us understand
    /// if USB Audio driver installation is required, because even the presence of an PRIRORA 12 audio driver that has
    /// previously in this control room run seems like a reasonably good indication the user WANTS to use that driver.
    /// </summary>
    private static bool s_prirora12EverDetected;

    /// <summary>
    /// Remembers if the Prirora Usb Audio driver was detected as installed at startup.  This helps us understand if USB
    /// Audio driver installation is required, because we guess that if the installed driver is old, maybe the user WANTS
    /// to update it.
    /// </summary>
    private static readonly bool s_usbAudioDriverWasInstalled;

    /// <summary>
    /// Initializes static fields of the <see cref="ControlRoomDriverManager"/> class.
    /// </summary>
    static ControlRoomDriverManager()
    {
        // Sampled once at type initialisation; a driver installed later in this run does not
        // change this flag.
        s_usbAudioDriverWasInstalled = WindowsDriverVersionChecker.DriverInstalled();

        // The button acts on press and is shown with the labels "Inst" or "Install
        // Driver".
        s_installUsbAudioDriverAssignerFunction = new EventTriggerSwitchAssignerFunction(
            "Install USB Audio Driver",
            AssignerRegularity.AllTheTime,
            regular: 0,
            index: 0,
            new[] { "Inst", "Install Driver" },
            triggerAction: InstallUsbAudioDriverAction);

        // Subscribed before the first refresh so that no change in the required state is lost
        // between the two steps.
        WindowsDriverVersionChecker.DriverInstallationRequiredChanged += WindowsDriverVersionCheckerOnDriverInstallationRequiredChanged;

        RefreshInstallUsbAudioDriverButton();
    }

    /// <summary>
    /// Any change in whether installation is required redraws the button's LED and updates its
    /// validity.
    /// </summary>
    private static void WindowsDriverVersionCheckerOnDriverInstallationRequiredChanged(object sender, EventArgs e)
    {
        RefreshInstallUsbAudioDriverButton();
    }

    /// <summary>
    /// Initialises the ControlRoomDriverManager class.
    /// </summary>
    /// <remarks>This is just here so we can force it to be called before we connect up our public events.</remarks>
    public static void Initialise() { }

    /// <summary>
    /// Records the fact that, in this control room run, we EVER saw an PRIRORA 12 audio device arrive. This helps ais us
    /// understand if USB Audio driver installation is required, because even the presence of an PRIRORA 12 audio driver
    /// that has previously in this control room run seems like a reasonably good indication the user WANTS to use that
    /// driver.
    /// </summary>
    public static void SetPrirora12Detected()
    {
        // This flag only ever turns on; removing the device afterwards does not clear it.
        s_prirora12EverDetected = true;
        RefreshInstallUsbAudioDriverButton();
    }

    private static bool UsbAudioDriverInstallationRequired()
    {
        // Installation is only offered when there is some sign the user wants this driver: either
        // the device was seen in this run, or the driver was already installed at startup.
        if (s_prirora12EverDetected)
        {
            // If we have ever had our USB Audio device inserted we assume the user wants it running, so we ask if the
            // current driver needs to be fixed.
            return WindowsDriverVersionChecker.DriverInstallationRequired();
        }

        // If we have NOT ever had our USB Audio device inserted we only assume the user wants it running if the USB
        // audio driver was installed the last time the control surface ran.
        return s_usbAudioDriverWasInstalled && WindowsDriverVersionChecker.DriverInstallationRequired();
    }

    private static void RefreshInstallUsbAudioDriverButton()
    {
        // The LED and the validity both follow the same condition, which is evaluated twice here.
        s_installUsbAudioDriverAssignerFunction.SendToDisplays(UsbAudioDriverInstallationRequired()
                                                                   ? LedValueEventArgs.On
                                                                   : LedValueEventArgs.Off);
        s_installUsbAudioDriverAssignerFunction.SetValidity(UsbAudioDriverInstallationRequired());
    }

    private static void InstallUsbAudioDriverAction()
    {
        WindowsDriverVersionChecker.InstallDriver();
        // Refreshes straight after installing so the button reflects the driver's state as soon as
        // InstallDriver returns.
        RefreshInstallUsbAudioDriverButton();
    }
}
