/*
 * Builds the directory paths where the application keeps its settings, configuration and log
 * files, per operating system and per product. A product file structure is chosen by the static
 * constructor from Options flags, or later by InitFromProductHardwarePlatform or
 * SetProductFileStructure, and is stored in AppProductFileStructure. Each path property is
 * computed again on every read: a platform root chosen from ProcessUtil.SoftwarePlatform, joined
 * with CompanyName and a product directory name picked from the structure. Reading a product path
 * while the structure is still Unset, or on an unhandled platform, throws
 * InvalidOperationException.
 */
using System;
using System.IO;

using Options;

namespace PRIRORA.TalbeVik
{
    public static class SystemFilePaths
    {
        /// <summary>
        /// Unset is the default value until something is assigned. ProductDirName and
        /// ProductExportDirName throw for it, and ProductFileStructureKnown reports whether a real
        /// value is set.
        /// </summary>
        public enum ProductFileStructure
        {
            Unset,
            TempestLive,
            TempestBroadcast,
            DanteController,
            NetworkIoUpdater,
            XlDeskFirmwareUpdater,
            Exercises,
            GroupSnoop,
            DanteDotNetTest,
            DanteUpdateTest,
            LiveTestHarness,
            BroadcastTestHarness,
            ControlRoomCore
        }

        private const string CompanyName = "PRIRORA";
        /// <summary>
        /// Besides naming folders, the first nine directory names here also serve as the substrings
        /// that InitFromProductHardwarePlatform searches for.
        /// </summary>
        private const string LiveDirName = "L500";
        private const string BroadcastDirName = "TempestBroadcast";
        private const string DanteControllerDirName = "NetworkIOController";
        private const string NetworkIoUpdaterDirName = "NetworkIOUpdater";
        private const string XlDeskFirmwareUpdaterDirName = "XLDeskFirmwareUpdater";
        private const string ExercisesDirName = "Exercises";
        private const string GroupSnoopDirName = "GroupSnoop";
        private const string DanteDotNetTestDirName = "DanteDotNetTest";
        private const string DanteUpdateTestDirName = "DanteUpdateTest";
        private const string ControlRoomCoreDirName = "PRIRORA360";
        public const string CurrentLogFileDirName = "CurrentRun";
        public const string IniSuffix = ".ini";
        public const string ConfigSuffix = ".cfg";
        public const string CsvFileSuffix = ".csv";
        public const string HtmlFileSuffix = ".html";
        public const string HtmFileSuffix = ".htm";


        /// <summary>
        /// Runs before the first use of any member of this class and tests the family flags in a
        /// fixed order, so the first true flag wins. If no flag is true, the structure stays Unset
        /// and product path reads throw until a setter is called.
        /// </summary>
        static SystemFilePaths()
        {
            if (Options.Options.IsBroadcastFamily)
                SetProductFileStructure(ProductFileStructure.TempestBroadcast);
            else if (Options.Options.IsLiveFamily)
                SetProductFileStructure(ProductFileStructure.TempestLive);
            else if (Options.Options.IsDanteControllerFamily)
                SetProductFileStructure(ProductFileStructure.DanteController);
            else if (Options.Options.IsNetworkIoUpdaterFamily)
                SetProductFileStructure(ProductFileStructure.NetworkIoUpdater);
            else if (Options.Options.IsXlDeskFirmwareUpdaterFamily)
                SetProductFileStructure(ProductFileStructure.XlDeskFirmwareUpdater);
            else if (Options.Options.IsExercisesFamily)
                SetProductFileStructure(ProductFileStructure.Exercises);
            else if (Options.Options.IsGroupSnoopFamily)
                SetProductFileStructure(ProductFileStructure.GroupSnoop);
            else if (Options.Options.IsDanteDotNetTestFamily)
                SetProductFileStructure(ProductFileStructure.DanteDotNetTest);
            else if (Options.Options.IsDanteUpdateTestFamily)
                SetProductFileStructure(ProductFileStructure.DanteUpdateTest);
            else if (Options.Options.IsControlRoomCoreFamily)
                SetProductFileStructure(ProductFileStructure.ControlRoomCore);
        }

        #region Initialization methods

        /// <summary>
        /// Assigned only through SetProductFileStructure, so any later call there or in
        /// InitFromProductHardwarePlatform replaces the value the static constructor chose.
        /// </summary>
        public static ProductFileStructure AppProductFileStructure { get; private set; }

        //////////////////////////////////////////////////////////////
        // The following lines of code implement file directory structure

        public static void InitFromProductHardwarePlatform(string productHardwarePlatform)
        {
            // Matching is by case-sensitive substring in this order, so the first hit decides: a
            // string holding both "Live" and "Broadcast" becomes TempestLive. ControlRoomCore has
            // no branch here. An unmatched string throws without changing the current structure,
            // and a null argument fails at the first Contains call.
            if (productHardwarePlatform.Contains(LiveDirName) || productHardwarePlatform.Contains("Live"))
                SetProductFileStructure(ProductFileStructure.TempestLive);
            else if (productHardwarePlatform.Contains(BroadcastDirName) || productHardwarePlatform.Contains("SystemT") || productHardwarePlatform.Contains("Broadcast"))
                SetProductFileStructure(ProductFileStructure.TempestBroadcast);
            else if (productHardwarePlatform.Contains(DanteControllerDirName))
                SetProductFileStructure(ProductFileStructure.DanteController);
            else if (productHardwarePlatform.Contains(NetworkIoUpdaterDirName))
                SetProductFileStructure(ProductFileStructure.NetworkIoUpdater);
            else if (productHardwarePlatform.Contains(XlDeskFirmwareUpdaterDirName))
                SetProductFileStructure(ProductFileStructure.XlDeskFirmwareUpdater);
            else if (productHardwarePlatform.Contains(ExercisesDirName))
                SetProductFileStructure(ProductFileStructure.Exercises);
            else if (productHardwarePlatform.Contains(GroupSnoopDirName))
                SetProductFileStructure(ProductFileStructure.GroupSnoop);
            else if (productHardwarePlatform.Contains(DanteDotNetTestDirName))
                SetProductFileStructure(ProductFileStructure.DanteDotNetTest);
            else if (productHardwarePlatform.Contains(DanteUpdateTestDirName))
                SetProductFileStructure(ProductFileStructure.DanteUpdateTest);
            else
                throw new InvalidOperationException("Cannot set product file structure from product string: '" + productHardwarePlatform + "'");
        }

        public static void SetProductFileStructure(ProductFileStructure productFileStructure)
        {
            // Plain assignment with no validation, so Unset can be set again, after which product
            // path reads throw.
            AppProductFileStructure = productFileStructure;
        }

        public static bool ProductFileStructureKnown
        {
            // False until the static constructor or a setter assigns a structure other than Unset.
            // Callers can check it before reading product paths, which throw while it is false.
            get { return AppProductFileStructure != ProductFileStructure.Unset; }
        }

        #endregion Initialization methods

        // aka %LOCALAPPDATA%
        private static string PerUserHiddenDataDir
        {
            get
            {
                // Chooses the per-user hidden root by platform. WindowsEmbedded returns the same
                // fixed drive root as the other two root properties, so on that platform hidden,
                // common and visible data share one base directory.
                switch (ProcessUtil.SoftwarePlatform)
                {
                    case SoftwarePlatform.WindowsEmbedded:
                        return @"D:\";

                    case SoftwarePlatform.Windows:
                        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    case SoftwarePlatform.MacOS:
                        // For example, a MyDocuments folder of /Users/u gives
                        // /Users/u/Library/Application Support.
                        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Library", "Application Support");

                    case SoftwarePlatform.Linux:
                        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    default:
                        throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
                }
            }
        }

        public static string CommonHiddenDataDir
        {
            get
            {
                // Machine-wide root: the common application-data folder on Windows and Linux, and
                // the fixed absolute /Library/Application Support path on MacOS.
                switch (ProcessUtil.SoftwarePlatform)
                {
                    case SoftwarePlatform.WindowsEmbedded:
                        return @"D:\";

                    case SoftwarePlatform.Windows:
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    case SoftwarePlatform.MacOS:
                        return Path.Combine("/Library", "Application Support");

                    case SoftwarePlatform.Linux:
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    default:
                        throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
                }
            }
        }

        private static string PerUserVisibleDataDir
        {
            get
            {
                // Visible per-user root: the Documents folder, taken from MyDocuments on Windows
                // and built as UserProfile plus Documents on MacOS and Linux.
                switch (ProcessUtil.SoftwarePlatform)
                {
                    case SoftwarePlatform.WindowsEmbedded:
                        return @"D:\";

                    case SoftwarePlatform.Windows:
                        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                    case SoftwarePlatform.MacOS:
                        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");

                    case SoftwarePlatform.Linux:
                        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");

                    default:
                        throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
                }
            }
        }

        private static string ApplicationDataDir
        {
            get
            {
                // The Options flag decides whether product application data goes under the
                // per-user hidden root or the machine-wide one. IniFileDir, ConfigFileDir and both
                // log directories follow this choice.
                return Options.Options.ApplicationDataStoredPerUser ? PerUserHiddenDataDir : CommonHiddenDataDir;
            }
        }

        public static string ProductPerUserHiddenDataDir
        {
            // Each of these four properties joins one root with the company and product directory
            // pair. They differ only in the root, and they all throw the same way when the
            // structure is Unset.
            get { return Path.Combine(PerUserHiddenDataDir, CompanyProductDirName); }
        }

        public static string ProductCommonHiddenDataDir
        {
            get { return Path.Combine(CommonHiddenDataDir, CompanyProductDirName); }
        }

        public static string ProductPerUserVisibleDataDir
        {
            get { return Path.Combine(PerUserVisibleDataDir, CompanyProductDirName); }
        }

        public static string ProductApplicationDataDir
        {
            get { return Path.Combine(ApplicationDataDir, CompanyProductDirName); }
        }

        private static string ProductDirName
        {
            get
            {
                 // Maps the structure to its on-disk folder name. Unset, or any value without a
                 // case, falls out of the switch to the throw below.
                 switch (AppProductFileStructure)
                {
                     case ProductFileStructure.TempestLive:
                         return LiveDirName;

                     case ProductFileStructure.TempestBroadcast:
                         return BroadcastDirName;

                     case ProductFileStructure.DanteController:
                         return DanteControllerDirName;

                     case ProductFileStructure.NetworkIoUpdater:
                         return NetworkIoUpdaterDirName;

                     case ProductFileStructure.XlDeskFirmwareUpdater:
                         return XlDeskFirmwareUpdaterDirName;

                     case ProductFileStructure.Exercises:
                         return ExercisesDirName;

                     case ProductFileStructure.GroupSnoop:
                         return GroupSnoopDirName;

                     case ProductFileStructure.DanteDotNetTest:
                         return DanteDotNetTestDirName;

                     case ProductFileStructure.DanteUpdateTest:
                         return DanteUpdateTestDirName;

                     case ProductFileStructure.ControlRoomCore:
                         return ControlRoomCoreDirName;
                }
                throw new InvalidOperationException($"Unhandled application product file structure ({AppProductFileStructure}).");
            }
        }

        private static string ProductExportDirName
        {
            get
            {
                 // Same mapping as ProductDirName except for the first two cases, which return
                 // separate export names instead of LiveDirName and BroadcastDirName.
                 switch (AppProductFileStructure)
                {
                     case ProductFileStructure.TempestLive:
                         return "Live";

                     case ProductFileStructure.TempestBroadcast:
                         return "SystemT";

                     case ProductFileStructure.DanteController:
                         return DanteControllerDirName;

                     case ProductFileStructure.NetworkIoUpdater:
                         return NetworkIoUpdaterDirName;

                     case ProductFileStructure.XlDeskFirmwareUpdater:
                         return XlDeskFirmwareUpdaterDirName;

                     case ProductFileStructure.Exercises:
                         return ExercisesDirName;

                     case ProductFileStructure.GroupSnoop:
                         return GroupSnoopDirName;

                     case ProductFileStructure.DanteDotNetTest:
                         return DanteDotNetTestDirName;

                     case ProductFileStructure.DanteUpdateTest:
                         return DanteUpdateTestDirName;

                     case ProductFileStructure.ControlRoomCore:
                         return ControlRoomCoreDirName;
                }
                throw new InvalidOperationException($"Unhandled application product file structure ({AppProductFileStructure}).");
            }
        }

        private static string CompanyProductDirName
        {
            // Relative path made of the company folder and then the product folder. For
            // TempestLive it is CompanyName joined with LiveDirName, using the platform's
            // directory separator.
            get { return Path.Combine(CompanyName, ProductDirName); }
        }

        /// <summary>
        /// This returns a relative path, such as "PRIRORA/Live", with no base directory. The
        /// caller must root it.
        /// </summary>
        public static string ProductExportRootDirName
        {
            get { return Path.Combine(CompanyName, ProductExportDirName); }
        }

        public static string IniFileDir
        {
            // Example, Windows with ApplicationDataStoredPerUser false and the TempestBroadcast
            // structure: the common application-data folder, then CompanyName, then
            // BroadcastDirName, then IniFiles.
            get { return Path.Combine(ProductApplicationDataDir, "IniFiles"); }
        }

        public static string ConfigFileDir
        {
            get { return Path.Combine(ProductApplicationDataDir, "ConfigFiles"); }
        }

        public static string BaseLogFileDir
        {
            get { return Path.Combine(ProductApplicationDataDir, "LogFiles"); }
        }

        /// <summary>
        /// For example, &lt;app data&gt;/PRIRORA/L500/LogFiles/CurrentRun for TempestLive.
        /// </summary>
        public static string CurrentLogFileDir
        {
            // Adds the CurrentLogFileDirName subfolder under BaseLogFileDir; the path is only
            // composed here, not created.
            get { return Path.Combine(BaseLogFileDir, CurrentLogFileDirName); }
        }
    }
}
