/*
 * Runs the plug-in controller settings through a save and a load made the way the GUI makes them,
 * and checks a migration scheme that moves a per-channel-strip value to a layering function.
 * PluginControllerSettingsStart restarts the storage provider, rebuilds the plug-in mixer GUI
 * functions, builds the registry and waits for its start-up restore. It then sends paths into the
 * registry's path functions through a freshly assigned control. Each result reaches the registry
 * functions first and is then queued for Next. The migration tests bypass the registry and apply a
 * memento dictionary straight to a storage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Functions;
using PRIRORA.ControlRoomCore.Functions.PluginMixerGui;
using PRIRORA.ControlRoomCore.Settings;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.SettingsFileStorage;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// One start of the program's plug-in controller (UC1) settings: the plug-in mixer GUI settings
    /// the program builds, and the product's registry set up as ControlRoomSettings'
    /// InitPluginControllerStorage and FinishInit do, over a folder of the test's own in place of
    /// the user's documents. Files are saved and loaded through the registry's own functions, as
    /// the GUI does. Dispose ends the start, taking its functions out of the assigner.
    /// </summary>
    internal sealed class PluginControllerSettingsStart : IDisposable
    {
        /// <summary>
        /// Registry functions are named with this prefix and a dot, for example
        /// PluginControllerSettings.SaveAsPath, which Request assigns to and Dispose deregisters.
        /// </summary>
        public const string RegistryName = "PluginControllerSettings";
        private static readonly string[] s_registryFunctionNames =
            { "ErrorFeedback", "SaveAsPath", "LoadNewPath", "NeedToSave", "CurrentProfile", "ProfileNameAndStatus", "DefaultFileDialogPath", "Save", "Clear" };
        private static readonly string[] s_guiSettingNames =
        {
            "ShowChannelStripOutputMeters", "ShowBusCompPanel", "ZoomPluginMixerPage", "ShowPluginMixerTransportBar",
            "AutoSelectChannelStrip", "IsFollowingSelectedChannelStrip", "PluginMixerMetersExpanded", "PluginMixerInputExpanded",
            "PluginMixerDynamicsExpanded", "PluginMixerFiltersExpanded", "PluginMixerEQExpanded", "PluginMixerTrackExpanded",
            "PluginMixerFadersExpanded", "PluginMixerSendsExpanded", "PluginMixerShowTrackColours", "ShowPluginMixerPageOptions"
        };
        /// <summary>
        /// Shared by all starts, so each Request's control gets a distinct id such as
        /// SettingsProductFileTests.Gui1, then Gui2; Interlocked keeps the ids distinct across
        /// threads.
        /// </summary>
        private static int s_controlNumber;

        private readonly BlockingCollection<FileOperationResultEventArgs> m_results = new BlockingCollection<FileOperationResultEventArgs>();

        public PluginControllerSettingsStart(string rootDir)
        {
            // The settings folders among the constants need the platform the program sets at start.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == PRIRORA.TalbeVik.SoftwarePlatform.Unset)
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Linux);
            _ = TestAssigner.Instance;
            var provider = TestMementoFileStorageProvider.Instance;
            // The restart must precede BuildFunctions, so the mixer GUI functions register with
            // the new client set that ClientsOf lists below.
            provider.Restart();
            StorageController.BeginInit();

            PluginMixerGuiFunctionsBuilder.BuildFunctions();

            // Only the name, autosave folder, root and version reach the controller; the info's
            // RegistryFunctions are what the callback and the restore request go through.
            var info = new FileStorageRegistryInfo(FileStorageFileId.PluginControllerGenericFunctions, RegistryName, rootDir,
                "UC1 Settings", ControlRoomSettings.CurrentPluginControllerMementoListVersion, null);
            var controller = StorageController.TheInstance;
            // Each result reaches the registry functions before it is queued, so by the time a
            // test receives it, those functions have already updated (the profile name check
            // relies on this).
            controller.CreateNewStorageClientRegistry(info.RegistryName, info.AutoSaveDirName, info.RootDir, info.FileVersion, result =>
            {
                info.RegistryFunctions.OnFileOperationCompleted(result);
                m_results.Add(result);
            });
            foreach (var client in provider.ClientsOf(FileStorageFileId.PluginControllerGenericFunctions))
            {
                // Polled autosave, where the hibernation lifetime uses event-triggered autosave.
                controller.RegisterStorageClient(info.RegistryName, client, AutosaveType.Polled);
            }
            controller.FinishInit(info.RegistryName);

            // The constructor blocks until the restore reports, for up to ten seconds before the
            // test fails, so requests start only after the restore.
            info.RegistryFunctions.RestoreFromMostRecentSaved();
            Next(FileOperation.RestoreFromMostRecent, null);
        }

        /// <summary>
        /// Types the path into the registry's SaveAsPath or LoadNewPath function. The registry
        /// runs one request at a time and drops one made while another is finishing, so the path
        /// is typed again until the operation reports.
        /// </summary>
        public FileOperationResultEventArgs Request(string pathFunction, FileOperation operation, string path)
        {
            // Each call makes a new control and binds it by id to the global registry path
            // function; controls from earlier calls stay assigned.
            var control = new EventAssignerControl(new ControlId("SettingsProductFileTests.Gui" + Interlocked.Increment(ref s_controlNumber), AssignerRegularity.PerConsole));
            Assigner.TheAssigner.AssignById(control, new FunctionId(RegistryName + "." + pathFunction, AssignerRegularity.Global));
            // At most 20 attempts of about one second each, so a request gives up with
            // TimeoutException after about 20 seconds.
            for (int attempt = 0; attempt < 20; attempt++)
            {
                control.Send(new TextValueEventArgs(path));
                // With an explicit wait, Next returns null instead of failing, and the loop sends
                // the path again.
                var result = Next(operation, path, TimeSpan.FromSeconds(1));
                if (result != null)
                {
                    return result;
                }
            }
            throw new TimeoutException($"{operation} of {path} did not complete");
        }

        private FileOperationResultEventArgs Next(FileOperation operation, string path, TimeSpan? wait = null)
        {
            // The deadline is fixed once, so skipped results do not extend the wait; the remaining
            // time is clamped at zero because TryTake rejects negative timeouts.
            var until = DateTime.UtcNow + (wait ?? TimeSpan.FromSeconds(10));
            while (m_results.TryTake(out var result, until - DateTime.UtcNow > TimeSpan.Zero ? until - DateTime.UtcNow : TimeSpan.Zero))
            {
                // A null path matches any path, which the constructor uses for the start-up
                // restore.
                if (result.Operation == operation && (path == null || result.Path == path))
                {
                    return result;
                }
            }
            // Only a call with the default wait fails the test on timeout; a call with an explicit
            // wait returns null.
            Assert.True(wait != null, $"{operation} did not complete");
            return null;
        }

        public static AssignerFunction Function(string name)
        {
            return (AssignerFunction)((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(name, AssignerRegularity.PerConsole, 0, 0);
        }

        public static GenericFunction Setting(string name) => ((GenericAssignerFunction)Function(name)).GenericFunction;

        public void Dispose()
        {
            foreach (var name in s_guiSettingNames)
            {
                Assigner.TheAssigner.DeregisterFunction(Function(name));
            }
            foreach (var name in s_registryFunctionNames)
            {
                Assigner.TheAssigner.DeregisterFunction(Function(RegistryName + "." + name));
            }
        }
    }

    public class SettingsProductFileTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own new temporary folder, which Dispose deletes recursively.
        /// </summary>
        private readonly string m_root = Directory.CreateTempSubdirectory("SettingsProductFileTests").FullName;

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        private static bool Bool(GenericFunction function) => ((BoolValueEventArgs)function.CurrentUngroupedValue).BoolValue;

        [Fact]
        public void ThePluginMixerSettingsSavedToAProfileAreLoadedBackIntoTheirFunctionsAfterARestart()
        {
            string profile = Path.Combine(m_root, "Studio A.xml");
            using (var start = new PluginControllerSettingsStart(m_root))
            {
                PluginControllerSettingsStart.Setting("ShowBusCompPanel").SetValue(BoolValueEventArgs.False);
                PluginControllerSettingsStart.Setting("PluginMixerTrackExpanded").SetValue(BoolValueEventArgs.True);

                var saved = start.Request("SaveAsPath", FileOperation.Save, profile);

                Assert.True(saved.CompletedOk, saved.ErrorMessage);
                Assert.True(File.Exists(profile));
            }

            using (var start = new PluginControllerSettingsStart(m_root))
            {
                // The start restores the autosave; the profile is what the user loads.
                var loaded = start.Request("LoadNewPath", FileOperation.Load, profile);

                Assert.True(loaded.CompletedOk, loaded.ErrorMessage);
                Assert.False(Bool(PluginControllerSettingsStart.Setting("ShowBusCompPanel")));
                Assert.True(Bool(PluginControllerSettingsStart.Setting("PluginMixerTrackExpanded")));
                // This setting was not changed before the save; the check is that it reads true
                // after the load.
                Assert.True(Bool(PluginControllerSettingsStart.Setting("ShowPluginMixerPageOptions")));
                // The registry now shows the loaded profile by name.
                var profileName = PluginControllerSettingsStart.Function(PluginControllerSettingsStart.RegistryName + ".ProfileNameAndStatus");
                // The displayed name is the profile's file name without the .xml extension.
                Assert.Equal("Studio A", ((TextValueEventArgs)profileName.LastDisplayedValue).TxtValue);
            }
        }

        /// <summary>
        /// Builds a layering function at index 2 and its Nucleus storage with a scheme that maps
        /// the same name from NucleusChannelStrip to Layering for files before version 3. It
        /// returns the signature an older file would have used for that function.
        /// </summary>
        private static (BoolSettingGenericFunction, MementoFileStorage, string) ShowAutoStateMovedToTheLayering(string name)
        {
            _ = TestAssigner.Instance;
            var provider = TestMementoFileStorageProvider.Instance;
            // The restart makes the new function register with a fresh client set, so the storage
            // fetched below is the one holding it.
            provider.Restart();
            // Older UF8 files kept it per Nucleus channel strip; it is now per layering layer.
            var function = new BoolSettingGenericFunction(name, AssignerRegularity.Layering, 2, 0, new[] { "ShAu" }, false,
                FileStorageFileId.NucleusGenericFunctions, FileStorageCategory.StateClassSpecific);
            var storage = provider.GetMementoFileStorage(FileStorageFileId.NucleusGenericFunctions, FileStorageCategory.StateClassSpecific);
            storage.RegisterMigrationScheme(new NameAndRegularityMigrationScheme(name, name, AssignerRegularity.NucleusChannelStrip, AssignerRegularity.Layering, 3));
            return (function, storage, new FunctionId(name, AssignerRegularity.NucleusChannelStrip, 2).SignatureString());
        }

        [Fact]
        public void AValueSavedPerChannelStripInAnOlderFileMovesToTheSameLayersFunction()
        {
            var (function, storage, oldSignature) = ShowAutoStateMovedToTheLayering("SettingsProductFileTests.ShowAutoState");

            // File version 2 is below the scheme's 3, so the per-strip signature is mapped to the
            // layering id and the function reads true.
            storage.ApplyLoadDataFromMemento(new Dictionary<string, ValueEventArgs> { { oldSignature, BoolValueEventArgs.True } }, 2, ControlRoomSettings.CurrentNucleusXMementoListVersion);

            Assert.True(Bool(function));
        }

        [Fact]
        public void AFileOfTheCurrentVersionIsNotMigrated()
        {
            var (function, storage, oldSignature) = ShowAutoStateMovedToTheLayering("SettingsProductFileTests.ShowAutoStateCurrent");

            // Version 3 is not migrated, so the old signature matches no function and the value
            // stays false.
            storage.ApplyLoadDataFromMemento(new Dictionary<string, ValueEventArgs> { { oldSignature, BoolValueEventArgs.True } }, 3, ControlRoomSettings.CurrentNucleusXMementoListVersion);

            Assert.False(Bool(function));
        }
    }
}
