/*
 * Keeps console settings for the running executable in one local config file that every instance
 * of this storage shares. The static constructor registers the CSGS LOAD and SAVE interpreter
 * commands, makes sure the config directory exists, and builds the file name from the executable
 * name. Each new instance adds itself to the shared FileStorage, so one load or save covers every
 * registered storage. LoadValuesFromFile and the LOAD command do the same work: they read the file
 * and then raise InitialisedFromFile.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PRIRORA.GenericFunctionLib {
   using CmdInterp;
   using Severity;
   using TalbeVik;
   using UtilsLib;
   using ProcessUtil = UtilsLib.ProcessUtil;

   /// <summary>
   /// A GenericStorage for locally stored console settings, ie. stored/loaded to local file.
   /// </summary>
   public class ConsoleStorageGenericStorage : FileStorageGenericStorage {
      private static readonly SeverityTraceSource s_trace;

      public static event EventHandler InitialisedFromFile;

      private static readonly FileStorage s_fileStorage;

      /// <summary>
      /// s_trace is assigned first because the catch below writes to it. s_fileStorage is assigned
      /// last, and the constructor of every instance then reads it.
      /// </summary>
      static ConsoleStorageGenericStorage() {
         s_trace = new SeverityTraceSource("ConsoleStorageGenericStorage", SourceLevels.Information);
         Initialise();

         try {
            Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
         } catch (Exception ex) {
            // A failure here is only traced, not rethrown. The FileStorage below is still created
            // for a path whose directory may not exist.
            s_trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", ex);
         }
         string execName = ProcessUtil.ExecutableName;
         //Rename some executables to avoid conflicts with actual console file names
         if (string.Equals(execName, "LiveAudioServer", StringComparison.Ordinal)) {
            execName = "AudioServer";
         } else if (string.Equals(execName, "BroadcastFrontPanel", StringComparison.Ordinal)) {
            execName = "MainMenu";
         }
         // For example, an executable named LiveAudioServer gives AudioServerConsoleStorage.cfg
         // inside ConfigFileDir.
         string filename = Path.Combine(SystemFilePaths.ConfigFileDir, execName + "ConsoleStorage" + ".cfg");
         s_fileStorage = new FileStorage(new SeverityTraceSource("ConsoleStorageGenericStorage.FileStorage", SourceLevels.Information), filename);
      }

      private static void Initialise() {
         CmdLevel consoleStorageCmdLevel = new CmdLevel("CSGS", "Console Storage Generic Storage");
         consoleStorageCmdLevel.AddCmd(new Cmd("LOAD", "Loads all settings associated with CSGS", LoadCmd));
         consoleStorageCmdLevel.AddCmd(new Cmd("SAVE", "Saves all settings associated with CSGS", SaveCmd));
         Singleton<Interp>.Instance.AddCmd(consoleStorageCmdLevel);
      }

      public ConsoleStorageGenericStorage(GenericFunction genericFunction)
          : base(genericFunction) {
         // Without this registration, the shared file's LoadValuesFromFile and SaveValuesToFile
         // calls would never reach this storage.
         s_fileStorage.Add(this); //record so we can constantly maintain up-to-date status of and access to all used storages
      }

      protected override FileStorage GetFileStorage() {
         return s_fileStorage;
      }

      /// <summary>
      /// Handlers of InitialisedFromFile run only after the file has been read, so they see the
      /// loaded values.
      /// </summary>
      public static void LoadValuesFromFile() {
         s_fileStorage.LoadValuesFromFile(null);
         InitialisedFromFile?.Invoke(null, EventArgs.Empty);
      }

      public static void PrepareForShutdown() {
         s_fileStorage.PrepareForShutdown();
      }

      /// <summary>
      /// Called to load existing configuration.
      /// </summary>
      private static void LoadCmd() {
         s_fileStorage.LoadValuesFromFile(null);
         InitialisedFromFile?.Invoke(null, EventArgs.Empty);
      }

      /// <summary>
      /// Called to save existing configuration.
      /// </summary>
      private static void SaveCmd() {
         s_fileStorage.SaveValuesToFile(null);
      }
   }
}
