/*
 * Sets up settings persistence for each control room product, giving each one a named storage
 * registry, a data directory, a file version and optional migration schemes, then connecting it to
 * the storage controller and restoring from disk. The calls need an order. BeginInit creates the
 * shared client set and hooks the console-storage event, and each Init…Storage method records a
 * FileStorageRegistryInfo keyed by file id. FinishInit for that id then registers clients,
 * finishes the registry and requests a restore. ClientRegistryFunctions gives each registry its
 * save, save-as, load and clear functions and tracks the current profile path and whether it needs
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.SettingsFileStorage;
using PRIRORA.SettingsFileStorage.Client;
using FileAssignerArgs = PRIRORA.NetworkTypes.FileAssignerArgs;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class ControlRoomSettings : Singleton<ControlRoomSettings>
    {
        /// <summary>
        /// Passed as the registry's file version, and the Nucleus migration schemes cover the
        /// versions below it.
        /// </summary>
        public const int CurrentNucleusXMementoListVersion = 3;
        public const int CurrentPluginControllerMementoListVersion = 2;
        public const int CurrentPrirora12MementoListVersion = 1;
        public const int CurrentMidiCcMementoListVersion = 1;
        public const int CurrentUf1MementoListVersion = 1;
        /// <summary>
        /// Set from the ConsoleStorageGenericStorage.InitialisedFromFile event and checked by
        /// FinishInit.
        /// </summary>
        private bool m_csgsInitialised;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ControlRoomSettings), SourceLevels.Information);

        /// <summary>
        /// One entry per product file id, filled by AddClientRegistry and read by FinishInit.
        /// </summary>
        private readonly Dictionary<FileStorageFileId, FileStorageRegistryInfo> m_fileStorageToRegistryInfos = new Dictionary<FileStorageFileId, FileStorageRegistryInfo>();

        /// <summary>
        /// Created in BeginInit, so every Init…Storage and FinishInit call must come after it.
        /// </summary>
        private GenericFunctionMementoFileStorageClients m_genericFunctionMementoFileStorageClients;

        public void BeginInit()
        {
            StorageController.BeginInit();

            // Set up all the persistent storage that needs to be referenced by Functions before we enable import-from-export
            // These cannot be auto-registered as they are registered in the constructor to GenericFunctionMementoFileStorageClients
            m_genericFunctionMementoFileStorageClients = new GenericFunctionMementoFileStorageClients();

            // The handler only sets the flag; it is not removed, so a later raise just sets it
            // again.
            ConsoleStorageGenericStorage.InitialisedFromFile += (sender, args) => { m_csgsInitialised = true; };
        }

        /// <summary>
        /// Following on from successful disk access this function registers the singletons with GenericFunction storage
        /// If it isn't called import/export of user-set values will fail.
        /// </summary>
        public void InitMementoStorageGenericStorage()
        {
            // Hands the client set created in BeginInit to the memento storage provider.
            MementoFileStorageGenericStorage.SetMementoFileStorageProvider(m_genericFunctionMementoFileStorageClients);
        }

        public void InitNucleusStorage()
        {
            AddClientRegistry(new FileStorageRegistryInfo(
                id: FileStorageFileId.NucleusGenericFunctions,
                registryName: "NucleusProfilesSettings",
                rootDir: ControlRoomConstants.NucleusXDataDirectoryPath,
                autoSaveName: "UF8 Profiles",
                version: ControlRoomSettings.CurrentNucleusXMementoListVersion,
                mementoDataApplier: null));

            // Both schemes are registered on the Nucleus file's StateClassSpecific category, one
            // before the other.
            m_genericFunctionMementoFileStorageClients.RegisterDataMigrationScheme(FileStorageFileId.NucleusGenericFunctions, FileStorageCategory.StateClassSpecific, new LayerOptionToLayerTargetMigrationScheme());
            m_genericFunctionMementoFileStorageClients.RegisterDataMigrationScheme(FileStorageFileId.NucleusGenericFunctions, FileStorageCategory.StateClassSpecific, new AddProductToSoftKeyFunctionNamesMigrationScheme());
            // Each name keeps its text but moves from NucleusChannelStrip to Layering regularity
            // through its own scheme.
            var migrationArray = new string[] {
                "PanModeAutoFine",
                "SendModeAutoFine",
                "ShowAutoState",
                "LayeringTargetSelection",
            };
            foreach (string s in migrationArray)
            {
                m_genericFunctionMementoFileStorageClients.RegisterDataMigrationScheme(
                    FileStorageFileId.NucleusGenericFunctions,
                    FileStorageCategory.StateClassSpecific,
                    new NameAndRegularityMigrationScheme(s, s, AssignerRegularity.NucleusChannelStrip, AssignerRegularity.Layering, 3));
            }
        }

        public void InitPluginControllerStorage()
        {
            AddClientRegistry(new FileStorageRegistryInfo(
                id: FileStorageFileId.PluginControllerGenericFunctions,
                registryName: "PluginControllerSettings",
                rootDir: ControlRoomConstants.PluginControllerDataDirectoryPath,
                autoSaveName: "UC1 Settings",
                version: ControlRoomSettings.CurrentPluginControllerMementoListVersion,
                mementoDataApplier: null));

            // For memento versions 0 to 1, the stored ShowBusCompPanel value is overwritten with
            // true under the same id.
            m_genericFunctionMementoFileStorageClients.RegisterDataMigrationScheme(FileStorageFileId.PluginControllerGenericFunctions,
                FileStorageCategory.StateClassSpecific,
                new ChangeValueEventArgsMigrationScheme<BoolValueEventArgs>(
                    0,
                    1,
                    "ShowBusCompPanelMigration",
                    new[] { new FunctionId("ShowBusCompPanel", AssignerRegularity.Global, 0, 0) },
                    new[] { BoolValueEventArgs.True }));
        }

        public void InitMidiCcStorage()
        {
            FileStorageRegistryInfo info = new FileStorageRegistryInfo(
                id: FileStorageFileId.MidiCcGenericFunctions,
                registryName: "MidiCcProfileSettings",
                rootDir: ControlRoomConstants.MidiCcDataDirectoryPath,
                autoSaveName: "MidiCc Settings",
                version: ControlRoomSettings.CurrentMidiCcMementoListVersion,
                mementoDataApplier: null);
            AddClientRegistry(info);
        }

        public void InitPrirora12Storage()
        {
            // StateGeneric is the only category in the first list, and the second list is empty.
            StorageCategoryOrderedMementoDataApplier dataApplier = new StorageCategoryOrderedMementoDataApplier(new[] { FileStorageCategory.StateGeneric }, Array.Empty<FileStorageCategory>());

            FileStorageRegistryInfo info = new FileStorageRegistryInfo(
                id: FileStorageFileId.Prirora12GenericFunctions,
                registryName: "Prirora12MixerSettings",
                rootDir: ControlRoomConstants.Prirora12DataDirectoryPath,
                autoSaveName: "PRIRORA12 Settings",
                version: ControlRoomSettings.CurrentPrirora12MementoListVersion,
                mementoDataApplier: dataApplier);
            AddClientRegistry(info);
        }

        public void InitUf1Storage()
        {
            FileStorageRegistryInfo info = new FileStorageRegistryInfo(
                id: FileStorageFileId.Uf1GenericFunctions,
                registryName: "Uf1ProfilesSettings",
                rootDir: ControlRoomConstants.Uf1DataDirectoryPath,
                autoSaveName: "UF1 Settings",
                version: ControlRoomSettings.CurrentUf1MementoListVersion,
                mementoDataApplier: null);
            AddClientRegistry(info);
        }

        /// <summary>
        /// Following on from successful disk access, this function creates the relevant attributes for the registries
        /// which have been registered by now and begin to import disk data, if applicable
        /// If it isn't called then no attempts to save/load will have any effect
        /// </summary>
        public void FinishInit(FileStorageFileId fileId)
        {
            // This is an assert rather than an exception, so if PriroraAssert does not stop
            // execution, the registry still gets finished without the console storage being
            // loaded.
            PriroraAssert.Assert(m_csgsInitialised, "ConsoleStorageGenericStorage must be initialised before we complete init for " + fileId.ToString());

            // An id is only known once its Init…Storage method has run.
            if(m_fileStorageToRegistryInfos.TryGetValue(fileId, out FileStorageRegistryInfo info))
            {
                // The clients come from the shared set and are filtered by this file id.
                IReadOnlyCollection<MementoFileStorageClient> genericFunctionClients = m_genericFunctionMementoFileStorageClients.GetAllRegisteredClientsWithFileId(fileId);

                if (genericFunctionClients.Count > 0)
                {
                    foreach (MementoFileStorageClient client in genericFunctionClients)
                    {
                        // Each client is registered under the registry name with polled autosave.
                        StorageController.TheInstance.RegisterStorageClient(info.RegistryName, client, AutosaveType.Polled);
                    }
                }
                else
                {
                    // A registry without clients is treated as a setup error and never finished.
                    throw new InvalidOperationException("No Generic Function clients with ID " + fileId.ToString());
                }

                // Finishing happens after every client is registered, and the restore request
                // follows it.
                StorageController.TheInstance.FinishInit(info.RegistryName);

                // Trigger attempt to restore from disk when all clients have been registered with the Controller
                info.RegistryFunctions.RestoreFromMostRecentSaved();
            }
            else
            {
                // FinishInit before the matching Init…Storage, or with an unregistered id, ends
                // here.
                throw new InvalidOperationException("Tried to register MementoFileStorageClient with unknown ID " + fileId.ToString());
            }
        }

        /// <summary>
        /// Creates the directory, records the info and creates the controller registry with the
        /// info's OnFileOperationCompleted as its completion callback. A data applier is attached
        /// only when one was given.
        /// </summary>
        private void AddClientRegistry(FileStorageRegistryInfo info)
        {
            // Create directory if it doesn't already exist
            CreateDirIfNotExisting(info.RootDir);

            if (m_fileStorageToRegistryInfos.TryGetValue(info.Id, out FileStorageRegistryInfo _))
            {
                // If the assert doesn't stop execution, Dictionary.Add on the next line throws
                // ArgumentException for the repeated key.
                PriroraAssert.Fail($"The File ID {info.Id} has already been registered.");
            }

            m_fileStorageToRegistryInfos.Add(info.Id, info);

            // Register registry with storage Controller
            StorageController.TheInstance.CreateNewStorageClientRegistry(info.RegistryName, info.AutoSaveDirName, info.RootDir, info.FileVersion, info.RegistryFunctions.OnFileOperationCompleted);

            // Only the PRIRORA12 registry passes an applier here; the others pass null.
            if (info.DataApplier != null)
            {
                StorageController.TheInstance.SetMementoDataApplier(info.RegistryName, info.DataApplier);
            }
        }

        private static void CreateDirIfNotExisting(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(CreateDirIfNotExisting)}: Encountered exception: {e}");

                // Otherwise the failure is only traced, and registry setup carries on without the
                // directory.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }
    }

    //========================================================================================================================================

    /// <summary>
    /// stores the names and directories of the registries that are needer for the storage controller
    /// </summary>
    public class FileStorageRegistryInfo
    {
        /// <summary>
        /// The ClientRegistryFunctions is created here, so building an info also creates all of
        /// that registry's assigner functions.
        /// </summary>
        public FileStorageRegistryInfo(FileStorageFileId id, string registryName, string rootDir, string autoSaveName, int version, MementoDataApplier mementoDataApplier)
        {
            Id = id;
            RegistryName = registryName;
            RootDir = rootDir;
            AutoSaveDirName = autoSaveName;
            FileVersion = version;
            DataApplier = mementoDataApplier;

            RegistryFunctions = new ClientRegistryFunctions(RegistryName, RootDir);
        }

        public FileStorageFileId Id { get; }

        public string RegistryName { get; }

        public string RootDir { get; }

        public string AutoSaveDirName { get; }

        public int FileVersion { get; }

        public MementoDataApplier DataApplier { get; }

        public ClientRegistryFunctions RegistryFunctions { get; }
    }

    ///Name of registry is used to connect to registry controller, root directory is used to store and locate data on disk
    public class ClientRegistryFunctions
    {
        /// <summary>
        /// Every function name is prefixed with the registry name, for example
        /// "NucleusProfilesSettings.Save", so each registry gets its own set. All of them use
        /// Global regularity with indexes 0 and 0.
        /// </summary>
        public ClientRegistryFunctions(string name, string rootDirPath)
        {
            Name = name;
            m_opsHandler = new SettingsFileOperationsHandler(Name, StorageController.TheInstance);

            // Receives failure text from OnFileOperationCompleted.
            m_errorFeedback = new ReadonlyStringAssignerFunction(Name + ".ErrorFeedback",
                AssignerRegularity.Global,
                0,
                0);

            // Writing a path to this function calls SaveProfileAsAction with it.
            m_newSaveAsPathFunction = new TextAssignerFunction(Name + ".SaveAsPath",
                AssignerRegularity.Global,
                0,
                0,
                new TextValueEventArgs(string.Empty),
                SaveProfileAsAction);

            // Writing a path to this function calls LoadAction with it.
            m_newLoadPathFunction = new TextAssignerFunction(Name + ".LoadNewPath",
                AssignerRegularity.Global,
                0,
                0,
                new TextValueEventArgs(string.Empty),
                LoadAction);

            m_needToSaveToProfile = new ReadonlyLedAssignerFunction(Name + ".NeedToSave",
                AssignerRegularity.Global,
                0,
                0,
                LedValueEventArgs.Off);

            // Holds the path that save and restore use. Its storage is a
            // ConsoleStorageGenericStorage, the same type whose initialisation FinishInit asserts
            // before the restore reads this path.
            m_currentUserProfilePath = new SettingsProfilePathNameFunction(new FunctionId(Name + ".CurrentProfile",
                AssignerRegularity.Global,
                0,
                0));


            m_currentProfileNameAndStatus = new ReadonlyStringAssignerFunction(Name + ".ProfileNameAndStatus",
                AssignerRegularity.Global,
                0,
                0);

            // Starts as the registry's root directory.
            m_defaultFileDialogPath = new ReadonlyStringAssignerFunction(Name + ".DefaultFileDialogPath",
                AssignerRegularity.Global,
                0,
                0,
                rootDirPath);


            // Save and Clear are LED trigger switches with the legends "SAVE" and "CLEAR". Each is
            // given Flashing and On statuses and an action to run.
            m_saveProfile = new LedEventTriggerSwitchAssignerFunction(Name + ".Save",
                AssignerRegularity.Global,
                0,
                0,
                "SAVE",
                SaveProfileAction,
                LedStatus.Flashing,
                LedStatus.On);

            m_clearProfile = new LedEventTriggerSwitchAssignerFunction(Name + ".Clear",
                AssignerRegularity.Global,
                0,
                0,
                "CLEAR",
                ClearProfileAction,
                LedStatus.Flashing,
                LedStatus.On);
        }

        public string Name { get; }

        private readonly SettingsFileOperationsHandler m_opsHandler;

        private readonly ReadonlyStringAssignerFunction m_errorFeedback;

        private readonly TextAssignerFunction m_newSaveAsPathFunction;

        private readonly TextAssignerFunction m_newLoadPathFunction;

        private readonly ReadonlyLedAssignerFunction m_needToSaveToProfile;

        private readonly TextGenericFunction m_currentUserProfilePath;

        private readonly ReadonlyStringAssignerFunction m_currentProfileNameAndStatus;

        private readonly ReadonlyStringAssignerFunction m_defaultFileDialogPath;

        private readonly LedEventTriggerSwitchAssignerFunction m_saveProfile;

        private readonly LedEventTriggerSwitchAssignerFunction m_clearProfile;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ClientRegistryFunctions), SourceLevels.Information);


        /// <summary>
        /// An empty path, the initial value of SettingsProfilePathNameFunction, is passed on as it
        /// is.
        /// </summary>
        public void RestoreFromMostRecentSaved()
        {
            string profilePath = m_currentUserProfilePath.CurrentTextValue.TxtValue;
            m_opsHandler.RequestRestoreFromMostRecent(profilePath);
        }

        private void SaveProfileAsAction(string newPath)
        {
            m_opsHandler.RequestSave(newPath);
        }

        private void LoadAction(string newPath)
        {
            m_opsHandler.RequestLoad(newPath);
        }

        private void SaveProfileAction()
        {
            string profilePath = m_currentUserProfilePath.CurrentTextValue.TxtValue;

            // An empty or whitespace path means the Default profile, so saving there is refused
            // and traced instead.
            if (!string.IsNullOrWhiteSpace(profilePath))
            {
                m_opsHandler.RequestSave(profilePath);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SaveProfileAction: Can't save to non-existent user profile.");
            }

        }

        private void ClearProfileAction()
        {
            m_opsHandler.RequestClear();
        }

        /// <summary>
        /// Reaction to expected File operation results
        /// </summary>
        /// <param name="e">The file operation result</param>
        public void OnFileOperationCompleted(FileOperationResultEventArgs e)
        {
            // The callback may receive results for other registries, so those are dropped after
            // tracing.
            if (e.RegistryName != Name)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnFileOperationCompleted bad registry name " + e.RegistryName);
                return;
            }
            if (e.CompletedOk == true)
            {
                bool needToRestoreToUserPath;

                // A save or load adopts e.Path as the current profile, so nothing remains unsaved.
                if (e.Operation == FileAssignerArgs.Commands.FileOperation.Save || e.Operation == FileAssignerArgs.Commands.FileOperation.Load)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"OnOperationCompleted: Registry {Name} {e.Operation} completed OK using \"{e.ResultPathInfo}\"");
                    m_currentUserProfilePath.SetValue(new TextValueEventArgs(e.Path), false);
                    needToRestoreToUserPath = false;
                }
                else if (e.Operation == FileAssignerArgs.Commands.FileOperation.AutoSave)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "OnOperationCompleted: Registry " + Name +
                                                                  " Auto-save completed to \"" + e.ResultPathInfo + "\"");
                    // An autosave leaves the named profile behind the in-memory state, so a save
                    // is still due.
                    needToRestoreToUserPath = true;
                }
                else if (e.Operation == FileAssignerArgs.Commands.FileOperation.RestoreFromMostRecent)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "OnOperationCompleted: Registry " + Name +
                                                                      " restore completed OK from \"" +
                                                                      e.ResultPathInfo + "\"");
                    // if we are using a different restored file then e.Path, refer to last saved Path but don't need to save to user path ever again
                    needToRestoreToUserPath = !Object.Equals(e.Path, e.ResultPathInfo);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"OnOperationCompleted: Registry {Name} {e.Operation} completed");
                    // Any other successful operation, such as clear, also marks the profile as
                    // needing a save.
                    needToRestoreToUserPath = true;
                }

                // Runs only after success; failures leave the name and save state untouched.
                UpdateProfileNameAndStatus(needToRestoreToUserPath);
            }
            else
            {
                // Only these two exact messages reach the error display, and any other failure is
                // traced only.
                if ((e.ErrorMessage == "Cannot read the saved data as its version cannot be read or is too new.") ||
                    (e.ErrorMessage == "Cannot save the data as the folder or device is missing."))
                {
                    m_errorFeedback.SendValue($"{e.Operation} failed with \"{e.ErrorMessage}\"");
                }
                s_trace.TraceEvent(TraceEventType.Error, 0, $"OnOperationCompleted: Registry {Name} Operation {e.Operation} Path \"{e.Path}\" failed with \"{e.ErrorMessage}\"");

            }
            // Runs after every completion, so any failure text is followed at once by an empty
            // string.
            m_errorFeedback.SendValue(string.Empty);
        }

        private void UpdateProfileNameAndStatus(bool needToSaveToUserProfile)
        {
            //if the path is empty then our current profile is 'Default'
            string currentProfilePath = m_currentUserProfilePath.CurrentTextValue.TxtValue;
            // For a path ending in "Studio.xml", the display shows "Studio"; an empty path gives
            // an empty name, which shows "Default".
            string filename = Path.GetFileNameWithoutExtension(currentProfilePath);
            bool isNamedProfile = !String.IsNullOrWhiteSpace(filename);
            string fileNameForDisplay = (!isNamedProfile) ? "Default" : filename;

            // If the last displayed value isn't a TextValueEventArgs, for example when nothing has
            // been displayed, the name is not sent.
            var valueEventArgs = m_currentProfileNameAndStatus.LastDisplayedValue as TextValueEventArgs;

            if ((valueEventArgs != null) && !Object.Equals(valueEventArgs.TxtValue, fileNameForDisplay))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"UpdateProfileNameAndStatus: Registry \"{Name}\" displaying \"{fileNameForDisplay}\"");
                m_currentProfileNameAndStatus.SendValue(fileNameForDisplay);
            }

            // The Default profile never asks to be saved, even after an autosave.
            bool currentlyNeedToSave = (needToSaveToUserProfile & isNamedProfile);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateProfileNameAndStatus: Registry \"{Name}\" Need To Save = {currentlyNeedToSave}");
            m_needToSaveToProfile.SendLedStatusToDisplays(currentlyNeedToSave ? LedStatus.Flashing : LedStatus.On); // LED flashes as a reminder to save
            m_saveProfile.SetInputValidity(currentlyNeedToSave ? InputValidity.Valid : InputValidity.ValidNoHardwareFeedback, true); // Subscription checks this
        }
    }

    internal class SettingsProfilePathNameFunction : TextGenericFunction
    {
        /// <summary>
        /// Starts as an empty path, which means the Default profile until a save, load or restore
        /// sets it.
        /// </summary>
        private static readonly TextValueEventArgs s_initVal = new TextValueEventArgs(string.Empty);
        private static readonly string[] s_legends = new[] { "Prof", "Profile Path" };

        public SettingsProfilePathNameFunction(FunctionId functionId)
            : base(s_initVal, false)
        {
            // Connects this function to its assigner, to console storage and to no grouping.
            SetFunctions(new TextGenericAssignerFunction(functionId, s_legends, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            // Feedback for this Function is a display, which will be implemented separately
        }
    }
}
