/*
 * Saves, loads and restores a registry's settings through one shared DataContract-based storage
 * object. Saves write to a randomly named .tmp file beside the target and then swap it in by
 * renaming, so an interrupted save leaves the old file plus leftovers that later loads and
 * restores delete. On restore, GetRestoreSource picks the newer of the last user file and the
 * autosave file. That file's version is checked with TestIfFileVersionCorrect, and it is either
 * loaded or replaced by a fresh autosave. Errors are traced and rethrown to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.Severity;

namespace PRIRORA.SettingsFileStorage.Storage
{
    internal static class StorageClientFileOperations
    {
        private const string BackupFileExtension = ".bak";
        private const string TempFileExtension = ".tmp";

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(StorageClientFileOperations), SourceLevels.Information);
        /// <summary>
        /// A single storage instance is shared by every method here, so all reads and writes go
        /// through DataContractSerializerFileStorage.
        /// </summary>
        private static readonly SerializerFileStorage s_fileStorage = new DataContractSerializerFileStorage();

        public static void SaveStorageClientData(StorageClientRegistry scRegistry, string saveDestinationPath)
        {
            try
            {
                // Both names add a random segment, e.g. name becomes name.abc12def.xyz.tmp, so
                // they cannot collide with the target. Both end in .tmp, so
                // CleanTempAndBackupsFromDirectory removes them if a save stops midway.
                var tmpFileName = saveDestinationPath + "." + Path.GetRandomFileName() + TempFileExtension;
                var backupFileName = saveDestinationPath + "." + Path.GetRandomFileName() + TempFileExtension;

                // The autosave directory is created on demand and marked hidden, even when the
                // destination is a user file elsewhere.
                var autoSaveDir = new DirectoryInfo(scRegistry.AutoSaveDirPath);
                if (!autoSaveDir.Exists)
                {
                    autoSaveDir = Directory.CreateDirectory(scRegistry.AutoSaveDirPath);
                }

                if ((autoSaveDir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    autoSaveDir.Attributes |= FileAttributes.Hidden;
                }

                // With an existing target, the old file is moved aside before the new one takes
                // its place. The target path is therefore only briefly absent, and the aside copy
                // is deleted only once both renames have succeeded.
                if (File.Exists(saveDestinationPath))
                {
                    // Save to temp file and rename
                    CopyFile(saveDestinationPath, tmpFileName);
                    s_fileStorage.Save(scRegistry, tmpFileName);

                    RenameFile(saveDestinationPath, backupFileName);
                    RenameFile(tmpFileName, saveDestinationPath);
                    File.Delete(backupFileName);
                }
                else
                {
                    // With no existing target, the temp file is written and then renamed into
                    // place; File.Move throws if a file appeared at the target meanwhile.
                    s_fileStorage.Save(scRegistry, tmpFileName);
                    RenameFile(tmpFileName, saveDestinationPath);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SaveStorageClientData threw {e}");
                throw;
            }
        }

        /// <summary>
        /// Loads without any version check, so callers that need one call TestIfFileVersionCorrect
        /// first. If Load throws, the cleanup and autosave deletion below are skipped.
        /// </summary>
        public static void LoadStorageClientData(StorageClientRegistry scRegistry, string filePath)
        {
            s_fileStorage.Load(scRegistry, filePath);

            // There's a chance that a backup or temporary file remains from a failed save
            CleanTempAndBackupsFromDirectory(scRegistry.AutoSaveDirPath);

            // the autosave file is generated afresh from any user file during an operation, so remove it to avoid confusion.
            if (File.Exists(scRegistry.AutoSaveFilePath))
            {
                File.Delete(scRegistry.AutoSaveFilePath);
            }
        }

        /// <summary>
        /// Accepts any file version up to the registry's own. With registry version 3, files at 2
        /// or 3 pass and 4 fails, and an unreadable version (-1) also fails. Exceptions from
        /// GetFileVersion propagate to the caller.
        /// </summary>
        public static bool TestIfFileVersionCorrect(StorageClientRegistry scRegistry, string filePath)
        {
            int fileVersion = s_fileStorage.GetFileVersion(scRegistry, filePath);

            if (fileVersion == SerializerFileStorage.InvalidVersion)
            {
                s_trace.TraceEvent(TraceEventType.Error, "TestIfFileVersionCorrect: Version from file " + filePath + " could not be read.");
                return false;
            }

            // savedDataMementos.FileVersion should have been initialised with the ClientRegistry.FileVersion so this should never be false
            // Gracefully handle this condition, but log and check any code with file version issues.
            if (fileVersion <= scRegistry.FileVersion)
            {
                s_trace.TraceEvent(TraceEventType.Information, $"TestIfFileVersionCorrect: Version \"{fileVersion}\" read from file {filePath} was {(fileVersion == scRegistry.FileVersion ? "correct" : "older but valid")} (Expected \"{scRegistry.FileVersion}\").");
                return true;
            }

            s_trace.TraceEvent(TraceEventType.Error, $"TestIfFileVersionCorrect: Version from file {filePath} was too new! (file was \"{fileVersion}\", we need \"{scRegistry.FileVersion}\").");
            return false;
        }

        /// <summary>
        /// Both out values start empty so each return leaves them defined. restoredDataPath stays
        /// empty when nothing was loaded, and errorMessage is set only for a rejected version.
        /// </summary>
        public static void RestoreClientDataFromMostRecent(StorageClientRegistry scRegistry, string userPath, out string restoredDataPath, out string errorMessage)
        {
            restoredDataPath = string.Empty;
            errorMessage = string.Empty;
            try
            {
                RestoreSource source = GetRestoreSource(scRegistry, userPath, out var autosavePathWritten);
                if (source == RestoreSource.None)
                {
                    // No file to restore so save a first empty file and during a rebuild that might contain expected data
                    SaveStorageClientData(scRegistry, scRegistry.AutoSaveFilePath);
                }
                else
                {
                    // AutoSave uses the path GetRestoreSource resolved, which may be a temp
                    // autosave it renamed into place; otherwise the user path is used.
                    restoredDataPath = source == RestoreSource.AutoSave ? autosavePathWritten : userPath;

                    // Is the file still there?
                    if (!File.Exists(restoredDataPath))
                    {
                        // The file vanished between selection and now; this ends with nothing
                        // loaded and no error message.
                        restoredDataPath = string.Empty;
                    }
                    // Is the file from a version we can understand?
                    else if (TestIfFileVersionCorrect(scRegistry, restoredDataPath))
                    {
                        s_fileStorage.Load(scRegistry, restoredDataPath);
                    }
                    else
                    {
                        // Fail the load and preserve this unknown user file by storing the new autosave to a different filename
                        errorMessage = StorageClientErrorMessages.VersionIncorrectErrorMessage;
                        // A rejected user file is left alone, while a rejected autosave file is
                        // replaced, because the autosave path is the one that source resolves to.
                        SaveStorageClientData(scRegistry, scRegistry.AutoSaveFilePath);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RestoreClientDataFromMostRecent threw {e}");
                throw;
            }
            finally
            {
                // There's a chance that a backup or temporary file remains from a failed save
                CleanTempAndBackupsFromDirectory(scRegistry.AutoSaveDirPath);
            }
        }

        /// <summary>
        /// Chooses the user file when both files exist and it is at least as new, so ties go to the
        /// user file; otherwise the newer autosave wins. With only one file present, that file
        /// wins. For example, a user file written before the autosave gives AutoSave. Calling this
        /// can also rename a stray temp autosave into place.
        /// </summary>
        public static RestoreSource GetRestoreSource(StorageClientRegistry scRegistry, string lastUserFilePath, out string autoSaveFile)
        {
            try
            {
                // An empty or missing lastUserFilePath counts as no user file, since File.Exists
                // returns false for it.
                bool userFileExists = File.Exists(lastUserFilePath);
                autoSaveFile = GetAutoSaveFileToRestore(scRegistry);
                bool autoSaveFileExists = File.Exists(autoSaveFile);

                s_trace.TraceEvent(TraceEventType.Information, 0, "GetRestoreSource getting best restore source for " + scRegistry.Name + " with last user path \"" + lastUserFilePath + "\"");

                // Go with the user file where it is available or is the newest (The user file is authoritaitive and chosen by user).
                if (userFileExists && autoSaveFileExists)
                {
                    FileInfo userFileInfo = new FileInfo(lastUserFilePath);
                    FileInfo autoSaveFileInfo = new FileInfo(autoSaveFile);
                    DateTime userLastWrite = userFileInfo.LastWriteTime;
                    DateTime autoSaveLastWrite = autoSaveFileInfo.LastWriteTime;

                    if (userLastWrite >= autoSaveLastWrite)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "GetRestoreSource " + scRegistry.Name + " from most recent user file \"" + lastUserFilePath + "\"");
                        return RestoreSource.UserFile;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "GetRestoreSource loading " + scRegistry.Name + " from most recent autosave file is it's newest.");
                        return RestoreSource.AutoSave;
                    }
                }
                else if (userFileExists)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "GetRestoreSource loading " + scRegistry.Name + " from \"" + lastUserFilePath + "\"");
                    return RestoreSource.UserFile;
                }
                else if (autoSaveFileExists)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "GetRestoreSource loading " + scRegistry.Name + " from autosave file");
                    return RestoreSource.AutoSave;
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, "GetRestoreSource There was no autosave or user data for " + scRegistry.Name + ".");
                return RestoreSource.None;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"GetRestoreSource threw {e}");
                throw;
            }
        }

        /// <summary>
        /// Returns the autosave path if that file exists. Otherwise it renames the first enumerated
        /// file matching the autosave name plus an extension and ending in .tmp to the autosave
        /// path, and returns that. If neither applies it returns an empty string. Other registries'
        /// temp files do not match the name filter.
        /// </summary>
        public static string GetAutoSaveFileToRestore(StorageClientRegistry scRegistry)
        {
            if (File.Exists(scRegistry.AutoSaveFilePath))
            {
                return scRegistry.AutoSaveFilePath;
            }

            var temporaryFile = scRegistry.AutoSaveFilePath;
            if (Directory.Exists(scRegistry.AutoSaveDirPath))
            {
                // other files might exist with this name e.g. tmp
                foreach (var fileName in Directory.GetFiles(scRegistry.AutoSaveDirPath, scRegistry.AutoSaveFileName + ".*"))
                {
                    // Favour a temp autosave restored
                    if (fileName.EndsWith(TempFileExtension, StringComparison.Ordinal))
                    {
                        RenameFile(fileName, temporaryFile);
                        return temporaryFile;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Both ends are checked first: a bad destination folder raises DirectoryNotFoundException
        /// and a missing source raises FileNotFoundException. Only then does File.Copy overwrite
        /// any existing destination.
        /// </summary>
        public static void CopyFile(string sourceFileName, string destFileName)
        {
            if (string.IsNullOrWhiteSpace(destFileName) || !Directory.Exists(Path.GetDirectoryName(destFileName)))
            {
                throw new DirectoryNotFoundException("Bad destination \"" + destFileName + "\" for copy");
            }

            if (!File.Exists(sourceFileName))
            {
                throw new FileNotFoundException("Missing source file path ", sourceFileName);
            }

            File.Copy(sourceFileName, destFileName, true);

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "CopyFile copied data from \"{0}\" to \"{1}\"", sourceFileName, Path.GetFullPath(destFileName));
        }

        /// <summary>
        /// Moves a file and raises FileNotFoundException naming the missing path when the source is
        /// absent.
        /// </summary>
        private static void RenameFile(string oldPath, string newPath)
        {
            if (File.Exists(oldPath))
            {
                File.Move(oldPath, newPath);
            }
            else
            {
                throw new FileNotFoundException("RenameFile Missing source file path", oldPath);
            }
        }

        /// <summary>
        /// Deletes every .bak and .tmp file in the directory, not only those of one registry. A
        /// missing directory has nothing to clean and is skipped.
        /// </summary>
        private static void CleanTempAndBackupsFromDirectory(string dirPath)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    return;
                }

                var files = Directory.GetFiles(dirPath);
                foreach (var file in files)
                {
                    if (file.EndsWith(BackupFileExtension, StringComparison.InvariantCulture) ||
                        file.EndsWith(TempFileExtension, StringComparison.InvariantCulture))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CleanTempAndBackupsFromDirectory threw {0}", e);
                // Any failure, such as a locked file, is wrapped with the original as the inner
                // exception.
                throw new StorageClientOperationException("Failed to remove some temporary files from a save or load.", e);
            }
        }
    }

    /// <summary>
    /// Exception raised here when leftover temp or backup files cannot be removed after a save or
    /// load.
    /// </summary>
    public class StorageClientOperationException : Exception
    {
        public StorageClientOperationException(string feedbackMessage) : base(feedbackMessage)
        { }

        public StorageClientOperationException() {}
        public StorageClientOperationException(string message, Exception innerException) : base(message, innerException) {}
    }
}
