/*
 * Drives the hibernation settings through real save, restore and load operations over a temporary
 * folder, plus two serialization and locale checks. TestMementoFileStorageProvider is installed
 * once as the process-wide provider, and on Restart it hands each new start an empty client set,
 * so functions made afterwards register with new storages and not the previous start's. Each
 * HibernationSettingsLifetime builds the functions, creates a registry, registers the
 * persistent-file clients and finishes init; Run then queues one file operation and blocks on the
 * completion callback. Tests open a lifetime, change values, run an operation, dispose it, and
 * open a second lifetime to check what comes back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Settings;
using PRIRORA.DeviceManagement;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.SettingsFileStorage;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The process's memento file storage provider, which can be set only once: ControlRoomSettings
    /// sets 038's GenericFunctionMementoFileStorageClients, a new one at each start, and this passes
    /// the storages' calls to the current start's clients. Restart is a program start: functions
    /// made after it register with new storages.
    /// </summary>
    internal sealed class TestMementoFileStorageProvider : IMementoFileStorageProvider
    {
        /// <summary>
        /// One lock guards both the lazy creation of the singleton and every read and replacement
        /// of m_clients.
        /// </summary>
        private static readonly object s_lock = new object();
        private static TestMementoFileStorageProvider s_instance;
        /// <summary>
        /// Replaced wholesale by Restart; GetMementoFileStorage and ClientsOf read it through
        /// Clients, so they act on whichever set is current at call time.
        /// </summary>
        private GenericFunctionMementoFileStorageClients m_clients = new GenericFunctionMementoFileStorageClients();

        public static TestMementoFileStorageProvider Instance
        {
            get
            {
                lock (s_lock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new TestMementoFileStorageProvider();
                        // Done inside the lock, so two threads asking for Instance together cannot
                        // both create and register a provider.
                        MementoFileStorageGenericStorage.SetMementoFileStorageProvider(s_instance);
                    }
                    return s_instance;
                }
            }
        }

        public GenericFunctionMementoFileStorageClients Clients
        {
            get
            {
                lock (s_lock)
                {
                    return m_clients;
                }
            }
        }

        public MementoFileStorage GetMementoFileStorage(FileStorageFileId fileId, FileStorageCategory category)
        {
            // Goes through Clients at call time, so a storage requested after Restart comes from
            // the new set.
            return ((IMementoFileStorageProvider)Clients).GetMementoFileStorage(fileId, category);
        }

        public IReadOnlyCollection<MementoFileStorageClient> ClientsOf(FileStorageFileId fileId)
        {
            return Clients.GetAllRegisteredClientsWithFileId(fileId);
        }

        /// <summary>
        /// Nothing is copied from the old set, so ClientsOf lists only functions made since this
        /// call.
        /// </summary>
        public void Restart()
        {
            lock (s_lock)
            {
                m_clients = new GenericFunctionMementoFileStorageClients();
            }
        }
    }

    /// <summary>
    /// One start of the program's hibernation settings: the storage controller, the functions
    /// HibernationFunctions makes (kept in the persistent file) and one registry over a folder.
    /// Dispose ends that start, taking its functions out of the assigner.
    /// </summary>
    internal sealed class HibernationSettingsLifetime : IDisposable
    {
        /// <summary>
        /// The names Dispose deregisters; Function throws on a name that is not found, because it
        /// dereferences the null lookup result.
        /// </summary>
        public static readonly string[] FunctionNames = { "PartialTileHibernationTime", "FullTileHibernationTime", "HibernateScreensOnTimeout" };
        /// <summary>
        /// Filled by the registry's completion callback; Run takes from it with a timeout.
        /// </summary>
        private readonly BlockingCollection<FileOperationResultEventArgs> m_results = new BlockingCollection<FileOperationResultEventArgs>();
        private readonly string m_registryName;

        public HibernationSettingsLifetime(string rootDir, int fileVersion = 1)
        {
            _ = TestAssigner.Instance;
            var provider = TestMementoFileStorageProvider.Instance;
            // The restart must come before MakeFunctions, so the new functions register with the
            // fresh client set that ClientsOf reads below.
            provider.Restart();
            StorageController.BeginInit();
            HibernationFunctions.MakeFunctions();

            // The folder name and version keep registries apart; for example, the folder .../Other
            // with version 1 gives HibernationSettings.Other.1.
            m_registryName = "HibernationSettings." + Path.GetFileName(rootDir) + "." + fileVersion;
            var controller = StorageController.TheInstance;
            controller.CreateNewStorageClientRegistry(m_registryName, "Hibernation", rootDir, fileVersion, m_results.Add);
            // Only this start's persistent-file clients are registered, with event-triggered
            // autosave, before FinishInit closes the registry's setup.
            foreach (var client in provider.ClientsOf(FileStorageFileId.PersistentFile))
            {
                controller.RegisterStorageClient(m_registryName, client, AutosaveType.EventTriggered);
            }
            controller.FinishInit(m_registryName);
        }

        public FileOperationResultEventArgs Run(FileOperation operation, string path)
        {
            // A null return from the queue call means the operation was not accepted, and the test
            // fails here instead of waiting.
            Assert.NotNull(StorageController.TheInstance.QueueFileStorageOperation(m_registryName, path, operation));
            // Results for other operations or paths are discarded until the matching one arrives;
            // each wait is up to ten seconds, and a timeout fails the test.
            while (true)
            {
                Assert.True(m_results.TryTake(out var result, TimeSpan.FromSeconds(10)), $"{operation} did not complete");
                if (result.Operation == operation && result.Path == path)
                {
                    return result;
                }
            }
        }

        public GenericFunction Function(string name)
        {
            // Looks the name up on the local assigner at per-console regularity with indexes 0, 0;
            // the casts throw if that id resolves to something other than a generic assigner
            // function.
            var function = ((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(name, AssignerRegularity.PerConsole, 0, 0);
            return ((GenericAssignerFunction)function).GenericFunction;
        }

        public void Dispose()
        {
            foreach (var name in FunctionNames)
            {
                // Takes this start's functions out of the assigner, so a later lifetime's lookups
                // by the same names reach the functions that lifetime made.
                Assigner.TheAssigner.DeregisterFunction(Function(name).GenericAssignerFunction);
            }
        }
    }

    public class SettingsFileStorageTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own new temporary folder, which Dispose deletes recursively.
        /// </summary>
        private readonly string m_root = Directory.CreateTempSubdirectory("SettingsFileStorageTests").FullName;

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// The casts throw if the function's current value is of another event-args type.
        /// </summary>
        private static double Real(GenericFunction function) => ((RealValueEventArgs)function.CurrentUngroupedValue).RealValue;
        private static bool Bool(GenericFunction function) => ((BoolValueEventArgs)function.CurrentUngroupedValue).BoolValue;

        [Fact]
        public void HibernationSettingsSavedToAFileAreReadBackIntoTheirFunctionsAfterARestart()
        {
            string userFile = Path.Combine(m_root, "Hibernation settings.xml");
            using (var product = new HibernationSettingsLifetime(m_root))
            {
                // No file yet: nothing is restored and a first autosave of the defaults is written.
                var restored = product.Run(FileOperation.RestoreFromMostRecent, userFile);
                Assert.True(restored.CompletedOk, restored.ErrorMessage);
                Assert.Equal(string.Empty, restored.ResultPathInfo);
                Assert.True(File.Exists(Path.Combine(m_root, "AutoSave", "Hibernation.xml")));

                product.Function("PartialTileHibernationTime").SetValue(new RealValueEventArgs(120000));
                product.Function("FullTileHibernationTime").SetValue(new RealValueEventArgs(900000));
                product.Function("HibernateScreensOnTimeout").SetValue(BoolValueEventArgs.True);

                var saved = product.Run(FileOperation.Save, userFile);
                Assert.True(saved.CompletedOk, saved.ErrorMessage);
                Assert.True(File.Exists(userFile));
            }

            // A second lifetime over the same folder is a restart; the 600000 asserted before the
            // restore shows the function starts without the saved 120000.
            using (var product = new HibernationSettingsLifetime(m_root))
            {
                Assert.Equal(600000, Real(product.Function("PartialTileHibernationTime")));

                var restored = product.Run(FileOperation.RestoreFromMostRecent, userFile);

                Assert.True(restored.CompletedOk, restored.ErrorMessage);
                // The restore reports the user file, which was saved after the first autosave, as
                // the one it read.
                Assert.Equal(userFile, restored.ResultPathInfo);
                Assert.Equal(120000, Real(product.Function("PartialTileHibernationTime")));
                Assert.Equal(900000, Real(product.Function("FullTileHibernationTime")));
                Assert.True(Bool(product.Function("HibernateScreensOnTimeout")));
            }
        }

        [Fact]
        public void AnXmlSettingsTypeWrittenWithAnotherAsExtraTypeIsReadBackAsItself_AfterTheSwappedPair()
        {
            using (var first = new MemoryStream())
            {
                // Only writes TileConfiguration with MeterBridgeConfiguration as the extra type,
                // then discards the stream; the block below checks that a swapped-pair round trip
                // still yields a MeterBridgeConfiguration after it.
                FileSerializableObject<TileConfiguration>.SerializeToStreamViaXmlSerializer(new TileConfiguration(), first, new[] { typeof(MeterBridgeConfiguration) });
            }
            using (var second = new MemoryStream())
            {
                FileSerializableObject<MeterBridgeConfiguration>.SerializeToStreamViaXmlSerializer(new MeterBridgeConfiguration(), second, new[] { typeof(TileConfiguration) });
                second.Position = 0;
                Assert.NotNull(FileSerializableObject<MeterBridgeConfiguration>.DeserializeFromStreamViaXmlSerializer(second, new[] { typeof(TileConfiguration) }));
            }
        }

        [Fact]
        public void ADecimalSetInTheIniFileUnderACommaLocaleIsReadBackAsTheSameNumber()
        {
            // The culture is saved and put back in finally, so later tests on this thread keep
            // their culture even if an assert throws.
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE, 1.5 is written as 1,5, so this checks that Set and TryGet agree on the
            // number whatever the locale's decimal separator.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var iniFile = new IniFile("CommaLocale.ini");
                iniFile.Set("Gain", 1.5);
                Assert.True(iniFile.TryGet("Gain", out double gain));
                Assert.Equal(1.5, gain);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LoadingAMissingFileReportsItAndLeavesTheFunctionsAtTheirDefaults()
        {
            string missingFile = Path.Combine(m_root, "never saved.xml");
            using (var product = new HibernationSettingsLifetime(m_root))
            {
                product.Function("FullTileHibernationTime").SetValue(new RealValueEventArgs(900000));

                var loaded = product.Run(FileOperation.Load, missingFile);

                Assert.False(loaded.CompletedOk);
                // The message is the fixed text followed by the full path that was asked for.
                Assert.Equal("Could not find the file " + missingFile, loaded.ErrorMessage);
                Assert.Equal(1800000, Real(product.Function("FullTileHibernationTime")));
            }
        }

        [Fact]
        public void AFileSavedElsewhereLoadsWhereNoAutosaveHasBeenWrittenYet()
        {
            string userFile = Path.Combine(m_root, "from another studio.xml");
            // The file is saved from a lifetime over the Other subfolder; the second lifetime,
            // over Fresh, has no autosave of its own to restore.
            using (var product = new HibernationSettingsLifetime(Path.Combine(m_root, "Other")))
            {
                product.Function("PartialTileHibernationTime").SetValue(new RealValueEventArgs(120000));
                Assert.True(product.Run(FileOperation.Save, userFile).CompletedOk);
            }

            using (var product = new HibernationSettingsLifetime(Path.Combine(m_root, "Fresh")))
            {
                var loaded = product.Run(FileOperation.Load, userFile);

                Assert.True(loaded.CompletedOk, loaded.ErrorMessage);
                Assert.Equal(120000, Real(product.Function("PartialTileHibernationTime")));
            }
        }

        [Fact]
        public void AFileFromANewerVersionIsNotLoadedAndTheValuesStay()
        {
            string userFile = Path.Combine(m_root, "newer.xml");
            // A lifetime with file version 2 writes the file and one with version 1 reads it; the
            // load is rejected, and 300000 stays in place of the file's 120000.
            using (var product = new HibernationSettingsLifetime(m_root, fileVersion: 2))
            {
                product.Function("PartialTileHibernationTime").SetValue(new RealValueEventArgs(120000));
                Assert.True(product.Run(FileOperation.Save, userFile).CompletedOk);
            }

            using (var product = new HibernationSettingsLifetime(m_root, fileVersion: 1))
            {
                product.Function("PartialTileHibernationTime").SetValue(new RealValueEventArgs(300000));

                var loaded = product.Run(FileOperation.Load, userFile);

                Assert.Equal("Cannot read the saved data as its version cannot be read or is too new.", loaded.ErrorMessage);
                Assert.Equal(300000, Real(product.Function("PartialTileHibernationTime")));
            }
        }
    }
}
