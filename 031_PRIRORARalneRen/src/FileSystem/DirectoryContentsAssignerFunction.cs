/*
 * Publishes the list of files and folders directly inside one directory as a read-only assigner
 * value. A FileSystemWatcher is built in the constructor without a path. SetParentDirectoryPath
 * gives it the path and starts event raising. From then on, every change, create, delete, rename
 * or watcher error rescans the whole directory and sends a fresh list. The scan runs under a lock,
 * so overlapping watcher callbacks send complete lists one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using FileAssignerArgs = PRIRORA.NetworkTypes.FileAssignerArgs;

namespace PRIRORA.RalneRen.FileSystem
{
    public class DirectoryContentsAssignerFunction : DisableableAssignerFunction, IDisposable
    {
        // The constructor defaults to watching LastWrite events. This value includes all
        // events we'd be interested in
        private const NotifyFilters DefaultNotifyFilters = NotifyFilters.Attributes | NotifyFilters.CreationTime | NotifyFilters.DirectoryName | NotifyFilters.FileName;

        public DirectoryContentsAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, NotifyFilters? customNotifyFilters = null)
            : base(
                name,
                regularity,
                regular,
                index,
                DisplayAs.FileEntryList,
                new FileAssignerArgs.Display.FileSystemEntryListValueEventArgs(),
                InputValidity.ReadOnly,
                OutputValidity.ReadOnly)
        {
            // The watcher has no path yet, so it raises nothing until SetParentDirectoryPath is
            // called. Only top-level entries are watched, matching the non-recursive enumeration
            // in UpdateAndSendFileDetails.
            m_fileSystemWatcher = new FileSystemWatcher
            {
                IncludeSubdirectories = false,
                NotifyFilter = customNotifyFilters ?? DefaultNotifyFilters
            };

            // All four change kinds share one handler that ignores the event details and rescans
            // the directory. A rename or delete is therefore reported as a whole new list rather
            // than as a single edit.
            m_fileSystemWatcher.Changed += FileSystemWatcherOnChanged;
            m_fileSystemWatcher.Created += FileSystemWatcherOnChanged;
            m_fileSystemWatcher.Deleted += FileSystemWatcherOnChanged;
            m_fileSystemWatcher.Renamed += FileSystemWatcherOnChanged;
            m_fileSystemWatcher.Error += FileSystemWatcherOnError;
        }

        /// <summary>
        /// The filter narrows which names raise events, but the rescan still enumerates every entry
        /// in the directory.
        /// </summary>
        public void SetNameFilter(string nameFilterString)
        {
            m_fileSystemWatcher.Filter = nameFilterString;
        }

        /// <summary>
        /// Calling this again moves the watcher to the new directory. Nothing is sent here; the
        /// first list goes out on the next watcher event.
        /// </summary>
        public void SetParentDirectoryPath(string dirPath)
        {
            m_fileSystemWatcher.Path = dirPath;
            m_fileSystemWatcher.EnableRaisingEvents = true;
        }

        private void FileSystemWatcherOnError(object sender, ErrorEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0,
                $"FileSystemWatcherOnError: encountered a monitoring error: {e.GetException()}");
            // After a watcher error, a rescan resyncs the displays with the directory as it now
            // is, in case events were lost.
            UpdateAndSendFileDetails();
        }

        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs e)
        {
            UpdateAndSendFileDetails();
        }

        /// <summary>
        /// Iterates through the entries (files, folders) in a directory, and sends new values.
        /// </summary>
        private void UpdateAndSendFileDetails()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateAndSendFileDetails Starting...");
            try
            {
                // The debug name set here is cleared in the finally block, so it never outlives
                // this call, even when the scan throws.
                ThreadManager.AddAndSetDebugName("DirectoryContentsAssignerFunction.UpdateAndSendFileDetails");

                // Watcher callbacks may run on different threads. The lock keeps one
                // enumeration-and-send at a time, so lists from two scans are never interleaved.
                lock (m_lock)
                {
                    var fileEntryValues = new List<FileAssignerArgs.Display.FileSystemEntry>();
                    var directoryInfo = new DirectoryInfo(m_fileSystemWatcher.Path);
                    // This yields files and folders one level deep. An empty directory produces an
                    // empty list that is still sent. A missing or inaccessible path throws and
                    // ends in the catch.
                    foreach (var directory in directoryInfo.EnumerateFileSystemInfos())
                    {
                        var fileDetails = new FileAssignerArgs.Display.FileSystemEntry(directory.FullName, directory.Attributes);
                        s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateAndSendFileDetails Adding " + fileDetails.Path + " (" + (fileDetails.IsDirectory ? "D" : "F") + ")");
                        fileEntryValues.Add(fileDetails);
                    }

                    SendToDisplays(new FileAssignerArgs.Display.FileSystemEntryListValueEventArgs(fileEntryValues));
                }
            }
            catch (Exception e)
            {
                // A failed scan is logged and sends nothing, so displays keep the last list they
                // received.
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateAndSendFileDetails Exception : {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Incoming values are ignored, consistent with the read-only input validity passed to the
        /// base.
        /// </summary>
        protected internal override void Input(ValueEventArgs e) { }

        #region IDisposable Support
        /// <summary>
        /// Disposing the watcher stops further events, so no rescans start after Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_fileSystemWatcher?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        private readonly FileSystemWatcher m_fileSystemWatcher;
        // Used to synchronise the sending of file entries, to avoid collisions with the directory contents
        private readonly object m_lock = new object();
        private static SeverityTraceSource s_trace = new SeverityTraceSource("DirectoryContentsAssignerFunction", SourceLevels.Warning);
    }
}
