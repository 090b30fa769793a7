namespace PRIRORA.ControlRoomCore.Daw;

using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using CmdInterp;
using NetworkTypes;
using UsbAudioDevices;
using Severity;

using TalbeVik;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;
using UtilsLib;
using Console = System.Console;
using UsbAudioDeviceCollection = System.Collections.ObjectModel.ReadOnlyCollection<PRIRORA.ControlRoomCore.UsbAudioDevices.UsbAudioDevice>;

/// <summary>
/// Audio device manager.
/// </summary>
public class EvratixAudioDeviceManager : Singleton<EvratixAudioDeviceManager>
{
    private static readonly SeverityTraceSource s_trace = new(nameof(EvratixAudioDeviceManager), SourceLevels.Information);

    private readonly UsbAudioDeviceDetector m_deviceDetector;
    private UsbAudioDevice m_prirora12AudioDevice;

    private readonly UsbAudioDeviceSampleRateAssignerFunction m_sampleRateAssignerFunction;
    private readonly UsbAudioDeviceClockSourceValidityAssignerFunction m_clockSourceValidityAssignerFunction;

    private readonly UsbAudioDeviceClockSourceAssignerFunction m_clockSourceAssignerFunction;

    /// <summary>
    /// Initializes a new instance of the <see cref="EvratixAudioDeviceManager"/> class.
    /// </summary>
    public EvratixAudioDeviceManager()
    {
        // Commands are registered before the platform check, so they exist even on an unsupported
        // platform, where the detector stays null.
        s_trace.TraceEvent(TraceEventType.Information, "Adding terminal commands");
        AddTerminalCommands();

        s_trace.TraceEvent(TraceEventType.Information, "Creating audio device detector");   

        if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
        {
            m_deviceDetector = new WindowsAudioDeviceDetector();
        }
        else if (ProcessUtil.SoftwarePlatform.IsMacOS())
        {
            m_deviceDetector = new MacOSAudioDeviceDetector();
        }
        else
        {
            s_trace.TraceEvent(
                TraceEventType.Error,
                $"Unable to create audio device detector for unsupported operating system: {ProcessUtil.SoftwarePlatform}");
            // Returning here leaves the detector and all three assigner functions null.
            return;
        }

        s_trace.TraceEvent(TraceEventType.Information, "Creating Prirora12 device functions");

        m_sampleRateAssignerFunction = new UsbAudioDeviceSampleRateAssignerFunction(
            "Prirora12AudioDevice.SampleRate",
            AssignerRegularity.TimeAndEventTriggered, 0, 0);
        // Each function is first given a null device so it starts in its no-device state until
        // detection runs.
        m_sampleRateAssignerFunction.UpdateAudioDevice(null);

        m_clockSourceValidityAssignerFunction = new UsbAudioDeviceClockSourceValidityAssignerFunction(
            "Prirora12AudioDevice.IsClockSourceValid",
            AssignerRegularity.TimeAndEventTriggered, 0, 0,
            initialValue: NetworkTypes.BoolValueEventArgs.False);
        m_clockSourceValidityAssignerFunction.UpdateAudioDevice(null);

        m_clockSourceAssignerFunction = new UsbAudioDeviceClockSourceAssignerFunction(
            "Prirora12AudioDevice.ClockSources",
            AssignerRegularity.TimeAndEventTriggered, 0, 0);
        m_clockSourceAssignerFunction.UpdateAudioDevice(null);

        s_trace.TraceEvent(TraceEventType.Information, "Detecting currently connected audio devices");

        UsbAudioDeviceCollection audioDevices = m_deviceDetector.DetectAudioDevices();

        PriroraAssert.Assert(audioDevices != null);
        // Handles the devices found at startup before subscribing to change events, so the initial
        // set is processed exactly once.
        AudioDevicesConnectedOrRemoved(audioDevices);

        foreach (UsbAudioDevice device in audioDevices)
        {
            s_trace.TraceEvent(TraceEventType.Information, $" {device}");
        }

        m_deviceDetector.OnDevicesChangedEvent += AudioDevicesConnectedOrRemoved;
    }

    /// <summary>
    /// Retrieves the first UsbAudioDevice from the supplied IEnumerable that matches the Evratix PRIRORA 12 audio device
    /// vid and pid.
    /// </summary>
    /// <param name="audioDevices">The audio device iterator from which we seek the first PRIRORA 12.</param>
    /// <returns>The PRIRORA-12 device, or null if none is found.</returns>
    private static UsbAudioDevice GetPrirora12AudioDevice(IEnumerable<UsbAudioDevice> audioDevices)
    {
        // Devices are matched on both vendor id and product id.
        const uint prirora12AudioDeviceVid = 0x31e9;
        const uint prirora12AudioDevicePid = 0x0005;

        UsbAudioDevice[] prirora12Devices = audioDevices
            .Where(device => device.Vid == prirora12AudioDeviceVid && device.Pid == prirora12AudioDevicePid)
            .ToArray();

        // Two or more matching devices count as none, because it would be unclear which one to
        // bind.
        if (prirora12Devices.Length == 1)
        {
            s_trace.TraceEvent(TraceEventType.Information, "Detected one Prirora 12 Audio device");
            return prirora12Devices[0];
        }

        s_trace.TraceEvent(TraceEventType.Information,
                           $"Detected {prirora12Devices.Count()} Prirora 12 audio devices");
        return null;
    }

    /// <summary>
    /// Called from the PRIRORA 12 USB audio device (or null) to notify that the Meter clock source has changed. This
    /// function updates sample rate, bit rate and clock source status for buttons that are interested in these.
    /// </summary>
    private void OnClockSourceUpdate()
    {
        // Clock source changes are only acted on while a PRIRORA 12 device is bound.
        if (m_prirora12AudioDevice == null)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "OnClockSourceUpdate expected valid Prirora12 audio device");
            return;
        }

        m_sampleRateAssignerFunction.UpdateAudioDevice(m_prirora12AudioDevice);
        m_clockSourceAssignerFunction.AudioDeviceUpdatedClockSource();
    }

    /// <summary>
    /// Updates our function knowledge of device status when audio devices are connected or removed. Particularly, this
    /// checks if an PRIRORA12 audio device is connected, and if so, modifies our function status to record the device
    /// and connect it up to events of interest.
    /// </summary>
    /// <param name="audioDevices">List of all the audio devices currently connected to the computer.</param>
    private void AudioDevicesConnectedOrRemoved(IEnumerable<UsbAudioDevice> audioDevices)
    {
        if (audioDevices == null)
        {
            s_trace.TraceEvent(TraceEventType.Warning, "Updated device list was null.");
            return;
        }

        s_trace.TraceEvent(TraceEventType.Verbose,
                           $"Devices were changed. Now detected {audioDevices.Count()} audio devices");

        foreach (UsbAudioDevice device in audioDevices)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"  {device}");
        }

        UsbAudioDevice newAudioDevice = GetPrirora12AudioDevice(audioDevices);

        // Only update if the new device differs from the existing device.
        if (newAudioDevice == m_prirora12AudioDevice)
        {
            return;
        }

        // Reallocate event handlers.
        s_trace.TraceEvent(TraceEventType.Verbose, "Updating Audio device assignments");

        m_sampleRateAssignerFunction.UpdateAudioDevice(newAudioDevice);
        m_clockSourceAssignerFunction.UpdateAudioDevice(newAudioDevice);
        m_clockSourceValidityAssignerFunction.UpdateAudioDevice(newAudioDevice);

        // Handlers are removed from the old device before the field is replaced, so that device
        // can no longer reach these functions.
        if (m_prirora12AudioDevice != null)
        {
            m_prirora12AudioDevice.OnSampleRateChanged -= m_sampleRateAssignerFunction.AudioDeviceUpdatedSampleRate;
            m_prirora12AudioDevice.OnClockSourceChanged -= OnClockSourceUpdate;
            m_prirora12AudioDevice.OnClockSourceStatusChanged -= m_clockSourceValidityAssignerFunction.UpdateOutput;
        }

        m_prirora12AudioDevice = newAudioDevice;

        if (newAudioDevice != null)
        {
            newAudioDevice.OnSampleRateChanged += m_sampleRateAssignerFunction.AudioDeviceUpdatedSampleRate;
            newAudioDevice.OnClockSourceChanged += OnClockSourceUpdate;
            newAudioDevice.OnClockSourceStatusChanged += m_clockSourceValidityAssignerFunction.UpdateOutput;
        }
    }

    private void AddTerminalCommands()
    {
        // Registered as a new level with no find-or-add, so creating a second instance would add
        // the same level again.
        var level = new CmdLevel("AudioDeviceManager", "Audio device manager commands.");

        level.AddCmd(new Cmd("Show", "Shows the currently detected audio devices", ShowDevicesCmd));
        level.AddCmd(new Cmd("Detect", "Does a detection of audio devices", DetectDevicesCmd));
        Singleton<Interp>.Instance.AddCmd(level);
    }

    private void ShowDevicesCmd()
    {
        // Shows the detector's cached collection without running a new detection.
        UsbAudioDeviceCollection audioDevices = m_deviceDetector.GetReadonlyAudioDeviceCollection();

        Console.WriteLine($"Detected {audioDevices.Count()} audio devices:");

        foreach (UsbAudioDevice device in audioDevices)
        {
            device.ShowDeviceInfo();
            Console.WriteLine();
        }
    }

    private void DetectDevicesCmd()
    {
        UsbAudioDeviceCollection audioDevices = m_deviceDetector.DetectAudioDevices();

        Console.WriteLine($"Detected {audioDevices.Count()} audio devices:");
        // A manual detection also rebinds the device if the set of PRIRORA 12 devices has
        // changed.
        AudioDevicesConnectedOrRemoved(audioDevices);
    }
}
