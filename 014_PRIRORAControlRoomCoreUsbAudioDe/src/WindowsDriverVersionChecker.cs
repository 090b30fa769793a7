/*
 * Compares the USB audio driver version installed on Windows with the version shipped beside the
 * executable, and runs the bundled installer with elevation when asked. The installed version
 * comes from the ProductVersion line of setup.ini in a folder read from the registry, falling back
 * to the file version of the registered driver library. The bundled version is the first line of
 * Version.txt. DriverInstallationRequired compares the two as System.Version values, while
 * InstallDriver sets a static flag that makes that check report false until the background install
 * ends. Public methods do nothing or return false on non-Windows platforms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    /// <summary>
    ///     Keeps track of USB audio driver versions.
    ///     The main purposes of the class are:
    ///     1) Report whether the usb audio driver is installed
    ///     2) Figure out when a different version of the driver stack is needed
    ///     3) Report the installed version of the driver stack
    ///     4) Report the versions bundled with this version of the software.
    /// </summary>
    public static class WindowsDriverVersionChecker
    {
        private static readonly SeverityTraceSource s_trace;
        private const  string                       DriverIniFileName                     = "setup.ini";
        private const  string                       ProductVersionString                  = "ProductVersion = ";
        private const  string                       BundledDriverVersionFileRelativePath  = @"UsbAudioDrivers\Version.txt";
        private const  string                       BundledDriverFileRelativePath         = @"UsbAudioDrivers\PrivoLin_UsbAudio_setup.exe";
        /// <summary>
        /// Raised with a null sender once when an install starts and again after the driver library
        /// has been reloaded, so listeners can call DriverInstallationRequired again.
        /// </summary>
        public static event EventHandler            DriverInstallationRequiredChanged;
        /// <summary>
        /// True from the start of InstallDriver until its worker task finishes; while set,
        /// DriverInstallationRequired returns false.
        /// </summary>
        private static bool                         s_installingDriver;

        static WindowsDriverVersionChecker()
        {
            s_trace = new SeverityTraceSource(nameof(WindowsDriverVersionChecker), SourceLevels.Information);
            // Runs once per process, on first use of the class, so the terminal commands exist as
            // soon as anything touches the checker.
            AddTerminalCommands();
        }

        public static void InstallDriver()
        {
            if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                // The flag is set and the event raised synchronously, before the task starts, so a
                // listener that re-checks right away already sees false.
                s_installingDriver = true;
                DriverInstallationRequiredChanged?.Invoke(null, EventArgs.Empty);
                // The installer runs on a thread-pool task, so InstallDriver returns at once and
                // callers learn of completion only through the event.
                Task.Run(() =>
                {
                    Process driverInstallProcess = null;
                    try
                    {
                        ThreadManager.AddAndSetDebugName("WindowsDriverVersionChecker.InstallDriver");
                        string absoluteDriverPath = Path.Combine(UtilsLib.ProcessUtil.ExecutableDirectory, BundledDriverFileRelativePath);

                        s_trace.TraceEvent(TraceEventType.Information, 0, "InstallDriver: Installing driver from " + absoluteDriverPath);

                        //Unload the audio driver library if it has been loaded so the installer can upgrade the driver
                        PelteVo.ThesyconDriver.UnloadLibrary();

                        try
                        {
                            // UseShellExecute with the "runas" verb asks the shell to start the
                            // installer elevated; a refused or failed launch surfaces as an
                            // exception caught below.
                            driverInstallProcess = new Process
                            {
                                StartInfo = new ProcessStartInfo(absoluteDriverPath)
                                {
                                    UseShellExecute = true,
                                    Verb            = "runas"
                                }
                            };

                            // Start returns false when no new process was started; nothing is
                            // waited on in that case.
                            if (!driverInstallProcess.Start())
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, $"InstallDriver: Error attempting to run driver installer \"{absoluteDriverPath}\"");
                            }
                            else
                            {
                                // Blocks the worker task until the installer exits; the exit code
                                // is only logged, never used to decide anything.
                                driverInstallProcess.WaitForExit();
                                s_trace.TraceEvent(TraceEventType.Information, 0, $"InstallDriver: Install driver process completed with exit code {driverInstallProcess.ExitCode}");
                            }
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"InstallDriver: Failed to run driver installer \"{absoluteDriverPath}\" with exception: {ex}");
                        }

                        // The library is reloaded whether the installer succeeded, failed or
                        // threw, because the inner catch swallows installer errors.
                        PelteVo.ThesyconDriver.LoadLibrary();
                        s_installingDriver = false;

                        DriverInstallationRequiredChanged?.Invoke(null, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"InstallDriver: Failed with exception: {ex}");
                    }
                    finally
                    {
                        driverInstallProcess?.Dispose();
                        // Cleared again here so an exception from the reload or the event cannot
                        // leave the requirement check suppressed.
                        s_installingDriver = false;
                        ThreadManager.ClearDebugName();
                    }
                });
            }
        }

        /// <summary>
        /// Returns the text after the first occurrence of the marker, untrimmed, or null when the
        /// marker is absent; "  ProductVersion = 1.2" gives "1.2".
        /// </summary>
        private static string VersionNumberStringFromLine(string line)
        {
            return line.Contains(ProductVersionString)
                    ? line.Substring(line.IndexOf(ProductVersionString, StringComparison.Ordinal) + ProductVersionString.Length)
                    : null;
        }

        /// <summary>
        ///     returns whether or not the usb audio driver is installed
        /// </summary>
        /// <returns>True if the driver is installed</returns>
        public static bool DriverInstalled()
        {
            return GetInstalledDriverVersionString() != null;
        }

        /// <summary>
        /// True only when a bundled version is known and the installed one is missing or older.
        /// Example: installed "4.38.0" against bundled "4.40.0" compares as -1, so true. A string
        /// that Version cannot parse throws, is logged, and the result is false.
        /// </summary>
        public static bool DriverInstallationRequired()
        {
            try
            {
                if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    //We may have just installed the driver and be unloading/reloading it
                    if (s_installingDriver) return false;

                    string installedDriverVersionString = GetInstalledDriverVersionString();
                    string bundledDriverVersionString   = GetBundledDriverVersionString();

                    // Without a bundled version there is nothing to install, so a missing driver
                    // is not reported as needing one.
                    if (bundledDriverVersionString == null) return false;

                    if (installedDriverVersionString == null) return true;

                    Version installedDriverVersion = new Version(installedDriverVersionString);
                    Version bundledDriverVersion   = new Version(bundledDriverVersionString);

                    return installedDriverVersion.CompareTo(bundledDriverVersion) < 0;
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"DriverInstallationRequired: Failed with exception: {ex}");
            }
            return false;
        }

        /// <summary>
        /// Tries setup.ini first and the library file version second; returns null when the
        /// registry gives neither path or neither source yields a version.
        /// </summary>
        private static string GetInstalledDriverVersionString()
        {
            try
            {
                if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    string driverIniFileName = null;

                    string driverIniFilePath = PelteVo.ThesyconDriver.GetIniFilePathFromRegistry();
                    if (driverIniFilePath != null)
                    {
                        driverIniFileName = Path.Combine(driverIniFilePath, DriverIniFileName);
                    }

                    try
                    {
                        // A failure reading the ini is only logged, and the method then falls
                        // through to the library file version.
                        if (driverIniFileName != null && File.Exists(driverIniFileName))
                        {
                            foreach (string line in File.ReadLines(driverIniFileName))
                            {
                                // The first line containing the marker decides; later lines are
                                // not read.
                                if (line.Contains(ProductVersionString)) return VersionNumberStringFromLine(line);
                            }
                        }
                    }
                    catch (Exception ex)

                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"GetInstalledDriverVersionString: Failed to access {driverIniFileName} with exception: {ex}");
                    }

                    string driverLibraryFileName = PelteVo.ThesyconDriver.GetLibraryFilenameFromRegistry();
                    if (driverLibraryFileName != null)
                    {
                        // The library's version resource is used as-is and may be null if the file
                        // carries none.
                        return FileVersionInfo.GetVersionInfo(driverLibraryFileName).FileVersion;
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetInstalledDriverVersionString: Failed to access installed driver with exception: {ex}");
            }
            return null;
        }

        private static string GetBundledDriverVersionString()
        {
            try
            {
                if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    string bundledFileName = Path.Combine(UtilsLib.ProcessUtil.ExecutableDirectory, BundledDriverVersionFileRelativePath);

                    if (File.Exists(bundledFileName))
                    {
                        // Only the first line is used, untrimmed; an empty file makes First throw,
                        // which is logged and gives null.
                        return File.ReadLines(bundledFileName).First();
                    }

                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetBundledDriverVersionString: Failed to find bundled Windows driver");
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetBundledDriverVersionString failed with exception: {ex}");
            }
            return null;
        }

        /// <summary>
        /// Writes to the trace instead of returning values; each call reads the files again.
        /// </summary>
        public static void ShowVersionInformation()
        {
            if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Installed USB Audio Driver Version: [" + GetInstalledDriverVersionString() + "]");
                s_trace.TraceEvent(TraceEventType.Information, 0, "Bundled USB Audio Driver Version: [" + GetBundledDriverVersionString() + "]");
                // DriverInstallationRequired re-reads both versions rather than reusing the two
                // strings logged above.
                s_trace.TraceEvent(TraceEventType.Information, 0, $"USB Audio Driver Installation Required: [{DriverInstallationRequired()}]");
            }
        }


        
        private static void AddTerminalCommands()
        {
            if (TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                // Both commands sit under a DriverCheck level registered with the shared
                // interpreter singleton.
                var driverCheckCommand = new CmdLevel("DriverCheck", "Commands to check for and install the USB audio driver.");

                Singleton<Interp>.Instance.AddCmd(driverCheckCommand);

                driverCheckCommand.AddCmd(new Cmd("Check",   "Check to see if USB audio driver installation is required",          CheckCmd));
                driverCheckCommand.AddCmd(new Cmd("Install", "Trigger installation of the USB audio driver",                       InstallCmd));
            }
        }

        /// <summary>
        /// Terminal entry point; starts the background install and returns before it completes.
        /// </summary>
        private static void InstallCmd() { InstallDriver(); }

        /// <summary>
        /// Terminal entry point; results appear only in the trace output.
        /// </summary>
        private static void CheckCmd() { ShowVersionInformation(); }
    }
}
