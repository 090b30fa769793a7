/*
 * Runs a software-update state machine exposed through the UpdaterState, CurrentVersion and
 * ProgressPercentage properties and the StartDownloadingInstaller and StartInstaller actions. A
 * check runs at construction and again each time a one-day timer fires, but acts only while the
 * state is UpToDate; its callback moves to DownloadAvailable, or to InstallerReady when the named
 * installer already exists on disk. Downloading clears the installer folder, reports progress and
 * writes the received bytes under a per-user Installers directory; starting launches that file
 * through the shell and returns to InstallerReady if it exits. The stored installer name links
 * these steps, and console diagnostic commands inspect and drive the same states.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;
using PRIRORA.CmdInterp;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.SoftwareUpdate;
using PRIRORA.UtilsLib;
using UpdaterState = PRIRORA.NetworkTypes.UpdaterState;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class VersionUpdaterViewModel : LgxViewModel.LgxViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VersionUpdaterViewModel", SourceLevels.Information);
        /// <summary>
        /// Static because the interpreter is a process-wide singleton; the lock plus the
        /// ShowCurrentVersion lookup ensure that several instances register the command set only
        /// once.
        /// </summary>
        private static readonly object s_cmdLock = new object();

        /// <summary>
        /// Set only from a successful check whose name passed IsPlainFileName; it stays null until
        /// then and is combined with the Installers directory to form the download and launch path.
        /// </summary>
        private string m_targetInstallerName;
        /// <summary>
        /// Non-null only between a successful start and the installer's exit, a failed start, or
        /// disposal.
        /// </summary>
        private Process m_installProcess;

        /// <summary>
        /// 24 × 60 × 60 × 1000 = 86,400,000 ms.
        /// </summary>
        private const double UpdateCheckPeriodMs = 24 * 60 * 60 * 1000; // 1 day checks
        private const string SetCurrentVersionArgName = "version";

        private readonly LgxProperty<UpdaterState> m_updaterState = new LgxProperty<UpdaterState>();
        private readonly LgxProperty<string> m_currentVersion = new LgxProperty<string>();
        private readonly LgxProperty<int> m_progressPercentage = new LgxProperty<int>();

        /// <summary>
        /// A System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread, so
        /// periodic checks can run alongside actions invoked elsewhere.
        /// </summary>
        private Timer m_updateCheckTimer = new Timer(UpdateCheckPeriodMs);

        public VersionUpdaterViewModel()
        {
            AddProperty(m_updaterState, nameof(UpdaterState));
            AddProperty(m_currentVersion, "CurrentVersion");
            AddProperty(m_progressPercentage, "ProgressPercentage");
            AddAction(StartDownloadingInstaller, "StartDownloadingInstaller");
            AddAction(StartInstaller, "StartInstaller");

            // Starting in UpToDate is what lets the CheckForNewInstaller call below act, since it
            // does nothing in any other state.
            m_updaterState.SetValue(UpdaterState.UpToDate);
            // This version string is what the update check sends; the SetCurrentVersion diagnostic
            // can overwrite it.
            m_currentVersion.SetValue(UtilsLib.ProcessUtil.AssemblyVersion.ToString());

            // Checked once before the timer is enabled, so the first check happens immediately and
            // the next one a day later.
            CheckForNewInstaller();

            m_updateCheckTimer.Elapsed += UpdateCheckTimerElapsed;
            m_updateCheckTimer.Enabled = true;

            CreateDiagnosticCommands();
        }

        private void CreateDiagnosticCommands()
        {
            lock (s_cmdLock)
            {
                // FindOrAddLevel hands later instances the existing level, which is why the lookup
                // below guards against adding the commands twice.
                var level = Singleton<Interp>.Instance.FindOrAddLevel("VersionUpdater", "Version Updater diagnostics");
                if (level.Find("ShowCurrentVersion") == null)
                {
                    level.AddCmd(new Cmd("ShowCurrentVersion", "Shows the version the software thinks it is.", ShowCurrentVersionCmd));
                    level.AddCmd(new Cmd("SetCurrentVersion", string.Format("<{0}> Sets the version the software thinks it is.", SetCurrentVersionArgName), SetCurrentVersionCmd,
                        new Argument[] { new MandatoryArgument(SetCurrentVersionArgName, "The version to set.")}));
                    level.AddCmd(new Cmd("ShowCurrentState", "Shows the state the version updater is in.", ShowCurrentStateCmd));
                    level.AddCmd(new Cmd("ShowAvailableDownload", string.Format("Shows the file available to be downloaded. Only valid in the {0} state.", UpdaterState.DownloadAvailable), ShowAvailableDownloadCmd));
                    level.AddCmd(new Cmd("ShowReadyInstaller", string.Format("Shows the installer ready to be started. Only valid in the {0} state.", UpdaterState.InstallerReady), ShowReadyInstallerCmd));
                    level.AddCmd(new Cmd("CheckForUpdate", "Checks for an available update. Only possible in a stable state.", CheckForUpdateCmd));
                    level.AddCmd(new Cmd("DownloadInstaller", string.Format("Download the available installer. Only possible in the {0} state.", UpdaterState.DownloadAvailable), StartDownloadingInstallerCmd));
                    level.AddCmd(new Cmd("StartInstaller", string.Format("Start the ready installer. Only possible in the {0} state.", UpdaterState.InstallerReady), StartInstallerCmd));
                }
            }
        }

        private void ShowCurrentVersionCmd()
        {
            Console.WriteLine("Current version: {0}", m_currentVersion.GetValue());
        }

        private void SetCurrentVersionCmd(UserArgumentValues args)
        {
            // When the mandatory "version" argument is absent, the value is left unchanged and
            // only a message is printed.
            if (args.GetValueForArgument(SetCurrentVersionArgName, out string newVersion))
            {
                m_currentVersion.SetValue(newVersion);
                Console.WriteLine("Set current version: {0}", m_currentVersion.GetValue());
            }
            else
            {
                Console.WriteLine("A version must be provided.");
            }
        }

        private void ShowCurrentStateCmd()
        {
            Console.WriteLine("Current state: {0}", m_updaterState.GetValue());
        }

        private void ShowAvailableDownloadCmd()
        {
            if (m_updaterState.GetValue() == UpdaterState.DownloadAvailable)
            {
                Console.WriteLine("Download available: {0}", m_targetInstallerName);
            }
            else
            {
                Console.WriteLine("Cannot show available download in current state ({0})", m_updaterState.GetValue());
            }
        }

        private void ShowReadyInstallerCmd()
        {
            if (m_updaterState.GetValue() == UpdaterState.InstallerReady)
            {
                Console.WriteLine("Ready installer: {0}", GetDownloadedFilePath());
            }
            else
            {
                Console.WriteLine("Cannot show ready installer in current state ({0})", m_updaterState.GetValue());
            }
        }

        private void CheckForUpdateCmd()
        {
            // Refused only in the busy states Checking, Downloading and Installing; from
            // DownloadAvailable or InstallerReady the state is forced back to UpToDate first,
            // because CheckForNewInstaller only acts from UpToDate, and this discards the
            // previously found download.
            if (m_updaterState.GetValue() == UpdaterState.Checking ||
                m_updaterState.GetValue() == UpdaterState.Downloading ||
                m_updaterState.GetValue() == UpdaterState.Installing)
            {
                Console.WriteLine("Cannot check for update in current state ({0})", m_updaterState.GetValue());
            }
            else
            {
                Console.WriteLine("Checking for update with current version {0}", m_currentVersion.GetValue());
                m_updaterState.SetValue(UpdaterState.UpToDate);
                CheckForNewInstaller();
            }
        }

        private void StartDownloadingInstallerCmd()
        {
            if (m_updaterState.GetValue() == UpdaterState.DownloadAvailable)
            {
                StartDownloadingInstaller();
            }
            else
            {
                Console.WriteLine("Cannot download installer in current state ({0})", m_updaterState.GetValue());
            }
        }

        private void StartInstallerCmd()
        {
            if (m_updaterState.GetValue() == UpdaterState.InstallerReady)
            {
                StartInstaller();
            }
            else
            {
                Console.WriteLine("Cannot start installer in current state ({0})", m_updaterState.GetValue());
            }
        }

        private void CheckForNewInstaller()
        {
            // In any other state the call does nothing, so periodic timer checks never overwrite
            // an available download or a ready installer.
            if (m_updaterState.GetValue() == UpdaterState.UpToDate)
            {
                try
                {
                    // ControlRoom and ControlRoomBeta are not members of this SoftwarePlatform (047), so
                    // the platform is compared by its name.
                    if (TalbeVik.ProcessUtil.SoftwarePlatformString == "ControlRoom" ||
                        TalbeVik.ProcessUtil.SoftwarePlatformString == "ControlRoomBeta")
                    {
                        // Reports through UpdateCheckCompleted; if this call throws, the state is
                        // not moved to Checking, stays UpToDate and the error is only traced.
                        TalbeVik.SoftwareUpdate.SoftwareUpdateDownloader.Instance.CheckForUpdateFileAsync(
                            new SoftwareData(TalbeVik.ProcessUtil.SoftwarePlatformString, "ControlRoomCore", m_currentVersion.GetValue(), ProductUserGuidSystem.ProductUserGuid), 
                            UpdateCheckCompleted);
                        m_updaterState.SetValue(UpdaterState.Checking);
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Error attempting to retrieve version information: {0}", e.Message);
                }
            }
        }

        /// <summary>
        /// An OK reply with a plain name stores the name and picks the state by whether the file is
        /// already on disk, e.g. "Setup.exe" present in Installers gives InstallerReady, otherwise
        /// DownloadAvailable; NoContent and every other status return to UpToDate.
        /// </summary>
        private void UpdateCheckCompleted(UpdateCheckCompletedData e)
        {
            if (e.HttpStatusCode == HttpStatusCode.OK)
            {
                // The name is later joined to the Installers directory and launched, so names
                // carrying directory parts, such as "..\x.exe" or "sub/x.exe", are refused and the
                // state returns to UpToDate.
                if (!IsPlainFileName(e.UpdateFileName))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Update check returned an invalid installer name: {0}", e.UpdateFileName);
                    m_updaterState.SetValue(UpdaterState.UpToDate);
                    return;
                }
                m_targetInstallerName = e.UpdateFileName;
                if (File.Exists(GetDownloadedFilePath()))
                {
                    m_updaterState.SetValue(UpdaterState.InstallerReady);
                }
                else
                {
                    m_updaterState.SetValue(UpdaterState.DownloadAvailable);
                }
            }
            else if (e.HttpStatusCode == HttpStatusCode.NoContent)
            {
                m_updaterState.SetValue(UpdaterState.UpToDate);
            }
            else
            {
                m_updaterState.SetValue(UpdaterState.UpToDate);
            }
        }

        /// <summary>
        /// As an action this checks only that a name is stored, not the state; the console command
        /// adds the DownloadAvailable check.
        /// </summary>
        public void StartDownloadingInstaller()
        {
            if (!string.IsNullOrEmpty(m_targetInstallerName))
            {
                try
                {
                    m_updaterState.SetValue(UpdaterState.Downloading);
                    // The whole folder is cleared before the new download starts and the progress
                    // is reset to 0 for the new transfer.
                    ClearDownloadsFolder();
                    m_progressPercentage.SetValue(0);

                    SoftwareUpdateDownloader.Instance.DownloadUpdateFileAsync(m_targetInstallerName, UpdateProgress, InstallerFinishedDownloading);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Error attempting to download a new installer: {0}", e.Message);
                    m_updaterState.SetValue(UpdaterState.UpToDate);
                }
            }
            else
            {
                // Without a name there is nothing to download, so the state resets and a fresh
                // check is run to obtain one.
                s_trace.TraceEvent(TraceEventType.Error, "Error starting to download a new installer: no target installer name", m_targetInstallerName);
                m_updaterState.SetValue(UpdaterState.UpToDate);
                CheckForNewInstaller();
            }
        }

        private void UpdateProgress(DownloadProgressChangedData e)
        {
            m_progressPercentage.SetValue(e.ProgressPercentage);
        }

        /// <summary>
        /// On success the directory is recreated if needed, since the download start deleted it,
        /// and the bytes are written to the path built from the stored name; on failure the state
        /// returns to UpToDate and the folder is removed.
        /// </summary>
        private void InstallerFinishedDownloading(DownloadDataCompletedData e)
        {
            if (e.Succeeded)
            {
                if (!Directory.Exists(GetDownloadedFileDirectory()))
                {
                    Directory.CreateDirectory(GetDownloadedFileDirectory());
                }
                var byteData = e.Data.ToArray();
                var stream = File.Create(GetDownloadedFilePath());
                stream.Write(byteData, 0, byteData.Length);
                stream.Close();
                m_updaterState.SetValue(UpdaterState.InstallerReady);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Error downloading installer {0}: {1}", m_targetInstallerName, e.ErrorString);
                m_updaterState.SetValue(UpdaterState.UpToDate);
                ClearDownloadsFolder();
            }
        }

        /// <summary>
        /// As an action this checks only that the file exists, not the state; the console command
        /// adds the InstallerReady check.
        /// </summary>
        public void StartInstaller()
        {
            if (File.Exists(GetDownloadedFilePath()))
            {
                try
                {
                    m_updaterState.SetValue(UpdaterState.Installing);

                    // UseShellExecute lets the shell open the file by its type, and
                    // EnableRaisingEvents is needed for Exited to fire.
                    m_installProcess = new Process
                    {
                        StartInfo = new ProcessStartInfo(GetDownloadedFilePath()) { UseShellExecute = true },
                        EnableRaisingEvents = true
                    };
                    m_installProcess.Exited += InstallProcessExited;
                    // Start returns false when no new process was started; the object is then
                    // discarded and the state goes back to InstallerReady so the start can be
                    // retried.
                    if (!m_installProcess.Start())
                    {
                        m_installProcess.Dispose();
                        m_installProcess = null;
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Error attempting to run installer {0}", GetDownloadedFilePath());
                        m_updaterState.SetValue(UpdaterState.InstallerReady);
                    }
                }
                catch (Exception e)
                {
                    m_installProcess?.Dispose();
                    m_installProcess = null;
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Error attempting to run installer {0}: {1}", GetDownloadedFilePath(), e.Message);
                    m_updaterState.SetValue(UpdaterState.InstallerReady);
                }
            }
            else
            {
                // With the file gone, the state resets to UpToDate and a new check runs so the
                // installer can be offered again.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Installer could not be found: {0}", GetDownloadedFilePath());
                m_updaterState.SetValue(UpdaterState.UpToDate);
                CheckForNewInstaller();
            }
        }

        /// <summary>
        /// Runs when the installer ends while this process is still alive; the state returns to
        /// InstallerReady so the same file can be launched again.
        /// </summary>
        private void InstallProcessExited(object sender, EventArgs e)
        {
            m_installProcess?.Dispose();
            m_installProcess = null;
            s_trace.TraceEvent(TraceEventType.Error, 0, "Installer {0} exited without closing us.", GetDownloadedFilePath());
            m_updaterState.SetValue(UpdaterState.InstallerReady);
        }

        /// <summary>
        /// Accepts only a bare file name: non-empty, not "." or "..", free of characters invalid in
        /// file names, and unchanged by Path.GetFileName, e.g. "a/b.exe" yields "b.exe" and is
        /// rejected.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".." &&
                name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
                Path.GetFileName(name) == name;
        }

        /// <summary>
        /// Valid only once m_targetInstallerName has been set by a successful check.
        /// </summary>
        private string GetDownloadedFilePath()
        {
            return Path.Combine(GetDownloadedFileDirectory(), m_targetInstallerName);
        }

        private string GetDownloadedFileDirectory()
        {
            return Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, "Installers");
        }

        /// <summary>
        /// The recursive delete removes every file in Installers, including older installers, not
        /// just the current one.
        /// </summary>
        private void ClearDownloadsFolder()
        {
            if (Directory.Exists(GetDownloadedFileDirectory()))
            {
                Directory.Delete(GetDownloadedFileDirectory(), true);
            }
        }

        private void UpdateCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CheckForNewInstaller();
        }

        /// <summary>
        /// Disposing the timer stops further checks; disposing the Process object releases its
        /// handle but does not end a running installer.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (!Disposed)
            {
                if (canDisposeManagedResources)
                {
                    m_updateCheckTimer?.Dispose();
                    m_updateCheckTimer = null;

                    m_installProcess?.Dispose();
                    m_installProcess = null;
                }
            }

            base.Dispose(canDisposeManagedResources);
        }
    }
}
