using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SettingsFileStorage.Controller
{
    /// <summary>
    /// Add some commands to the interpreter so a user can quickly query and test the state of things easily.
    /// </summary>
    internal class ControllerDiagCmds
    {
        private readonly StorageController m_controller;
        private readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ControllerDiagCmds), SourceLevels.Information);

        public ControllerDiagCmds(StorageController controller)
        {
            m_controller = controller;
            // Registration happens in the constructor, so each instance adds the commands again.
            AddCommands();
        }

        public void AddCommands()
        {
            // Add commands to aid configuration of the storage lib and to see status of the storage system.
            CmdLevel cmdClient = Singleton<Interp>.Instance.FindOrAddLevel("SettingsFileStorage", "Settings storage");

            cmdClient.AddCmd(new Cmd("List", "List all registry info", ListCmd));
            cmdClient.AddCmd(new Cmd("Info", "Info on a registry", InfoCmd, new MandatoryArgument("reg", "registry name")));
            cmdClient.AddCmd(new Cmd("Load", "Load from user file", LoadCmd, new MandatoryArgument("reg", "registry name"), new MandatoryArgument("file", "file path to use")));
            cmdClient.AddCmd(new Cmd("Save", "Save to user file", SaveCmd, new MandatoryArgument("reg", "registry name"), new MandatoryArgument("file", "file path to use")));
            cmdClient.AddCmd(new Cmd("BgndSave", "Save to background file", BgndCmd, new MandatoryArgument("reg", "registry name")));
            cmdClient.AddCmd(new Cmd("Clear", "Clear data", ClearCmd, new MandatoryArgument("reg", "registry name")));
        }

        // Load data from a file for a given Registry NOTE: This will load the data with a FileAssigner operation and block until completion or a timeout.
        private void LoadCmd(UserArgumentValues args)
        {
            // A missing argument returns silently; no operation is queued.
            if (!args.GetValueForArgument("reg", out var regName)) { return; }
            if (!args.GetValueForArgument("file", out var filePath)) { return; }

            // Load is queued only for an existing file; Save, below, has no such check because it
            // creates the file.
            if (File.Exists(filePath))
            {
                ClientRegistryFileOperationData cmd = m_controller.QueueFileStorageOperation(regName, filePath, FileOperation.Load);
                WaitForCmdCompletion(cmd);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{regName} {FileOperation.Load} failed to begin command, file \"{filePath}\" not found.");
            }
        }

        // Save data to a file for a given Registry NOTE: This will save the data with a FileAssigner operation and block until completion or a timeout.
        private void SaveCmd(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("reg", out var regName)) { return; }
            if (!args.GetValueForArgument("file", out var filePath)) { return; }

            ClientRegistryFileOperationData cmd = m_controller.QueueFileStorageOperation(regName, filePath, FileOperation.Save);
            WaitForCmdCompletion(cmd);
        }

        // Save data to a background file for a given Registry NOTE: This will save the data with a FileAssigner operation and block until completion or a timeout.
        private void BgndCmd(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("reg", out var regName)) { return; }

            // Background save and clear take no path, so an empty string is passed.
            ClientRegistryFileOperationData cmd = m_controller.QueueFileStorageOperation(regName, string.Empty, FileOperation.BackgroundSave);
            WaitForCmdCompletion(cmd);
        }

        // Clear all data for a given Registry
        private void ClearCmd(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("reg", out var regName)) { return; }

            ClientRegistryFileOperationData cmd = m_controller.QueueFileStorageOperation(regName, string.Empty, FileOperation.Clear);
            WaitForCmdCompletion(cmd);
        }

        // List summary info for all registries.
        private void ListCmd(UserArgumentValues args)
        {
            m_controller.ShowDiagInfo();
        }

        // Show Detailed information for one registry.
        private void InfoCmd(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("reg", out var regName)) { return; }

            m_controller.ShowDetailedInfo(regName);
        }

        // Wait for the result of the given operation. Blocks until the command has completed or a timeout.
        private void WaitForCmdCompletion(ClientRegistryOperationData cro)
        {
            if (cro == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "WaitForCmdCompletion: invalid or missing command data.");
                return;
            }

            string path = "";
            var froData = cro as ClientRegistryFileOperationData;
            if (froData != null) { path = froData.Path; }

            s_trace.TraceEvent(TraceEventType.Information, $"{cro} waiting {30000}ms for command completion (Path = \"{path}\").");
            // Fixed 30000 ms timeout. A timeout only stops the wait; the queued operation is not
            // cancelled.
            if (cro.WaitForCompletion(30000))
            {
                if (cro.FinishedWithError())
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"{cro} finished with error \"{cro.ErrorStr}\".");
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, $"{cro} finished OK (Path = \"{path}\").");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{cro} timed Out.");
            }
        }
    }
}
