/*
 * Stores function values in one per-user file rather than a show file. Every instance adds itself
 * to a single static FileStorage, which loads and saves values for all of them. The static
 * constructor creates the USGS LOAD and SAVE interpreter commands, tries to create the per-user
 * data directory, and then creates that shared store. The runtime runs it before the first
 * instance constructor, so s_fileStorage is set before Add is called.
 */
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;


namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// A FileStorageGenericStorage that stores its values in a file in the
/// user's CWD.  It is used for functions that are associated with
/// applications rather than show files.
/// </summary>
//============================================================================
    public class UserStorageGenericStorage: FileStorageGenericStorage
{
        private static readonly SeverityTraceSource s_trace;
        private static readonly FileStorage s_fileStorage;
        

        public UserStorageGenericStorage(GenericFunction genericFunction)
        : base(genericFunction)
    {
        s_fileStorage.Add(this);
    }


        static UserStorageGenericStorage()
        {
            s_trace = new SeverityTraceSource(nameof(UserStorageGenericStorage), SourceLevels.Information);
            Initialise();

            // A failure to create the directory is only logged, so type initialisation still
            // finishes and the FileStorage is created with the same path.
            try
            {
                Directory.CreateDirectory(SystemFilePaths.ProductPerUserHiddenDataDir);
            }
            catch (System.Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create product user data directory with {0}", ex);
            }

            // The file name is the executable name followed by "UserStorage.cfg", so each
            // executable has its own file inside the shared per-user directory.
            s_fileStorage = new FileStorage(new SeverityTraceSource("UserStorageGenericStorage.FileStorage", SourceLevels.Information),
                Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, ProcessUtil.ExecutableName + "UserStorage" + ".cfg"));
        }


        private static void Initialise()
        {
            CmdLevel cmdLevel = new CmdLevel("USGS", "User Storage Generic Storage");
            cmdLevel.AddCmd(new Cmd("LOAD", "Loads all settings associated with USGS", LoadCmd));
            cmdLevel.AddCmd(new Cmd("SAVE", "Saves all settings associated with USGS", SaveCmd));
            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }
        
        /// <summary>
        /// The base class reads and writes through this, so every instance shares one file.
        /// </summary>
        protected override FileStorage GetFileStorage()
        {
            return s_fileStorage;
        }
        

        public static void LoadValuesFromFile()
        {
            s_fileStorage.LoadValuesFromFile();
        }


        /// <summary>
        /// The USGS LOAD command does the same as LoadValuesFromFile, and SAVE writes the values of
        /// every registered instance.
        /// </summary>
        private static void LoadCmd()
        {
            s_fileStorage.LoadValuesFromFile();

        }

        private static void SaveCmd()
        {
            s_fileStorage.SaveValuesToFile();
        }


}
}
