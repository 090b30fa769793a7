using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;


namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Size related definitions of files.
    /// </summary>
    public static class FileSizeUtils
    {        
        /// <summary>
        /// Xml files on the server will be reported as larger than their actual FileInfo.Length because of the
        /// nature of how the file systems work.
        /// 
        /// 5% increase is determined by research on the data.
        /// </summary>
        /// <param name="fileLength">Length of the file in bytes.</param>

        public static long FileLengthToDiskSize(long fileLength)
        {
            // Adds 5% and truncates. For example, 1000 bytes gives 1050 and 999 gives 1048.
            return (long)(fileLength * (1 + 5.0 / 100));
        }
    }

    /// <summary>
    /// Interface knowledge of files sizes
    /// </summary>
    public class FileSizeMonitor : Singleton< FileSizeMonitor >
    {
        /// <summary>
        /// Trace source object to diagnose the polling thread.
        /// </summary>
        private TraceSource m_traceSource;

        // NOTE: Locking order is: Lock monitor before locking monitors.

        /// <summary>
        /// The lock object for <see cref="m_monitors"/>.
        /// </summary>
        private readonly object m_monitorLock = new object();

        /// <summary>
        /// The list of file and directory monitors for which to poll for file size consumption.
        /// </summary>
        private readonly List<IMonitors> m_monitors = new List<IMonitors>();

        /// <summary>
        /// The thread for polling the files and directories for size breaches.
        /// </summary>
        private Thread m_pollingThread;

        /// <summary>
        /// Going through the polling thread every 10 seconds should be roughly what we get
        /// for many files, and few resources.
        /// </summary>
        private const int ThreadPollingPeriodMs = 10000;

        /// <summary>
        /// Sets the trace source object used for diagnosing this Singleton at runtime.
        /// </summary>
        /// <param name="traceSource">Trace source used to report polling errors.</param>
        public void SetTraceSource(TraceSource traceSource)
        {
            m_traceSource = traceSource;
        }

        /// <summary>
        /// Adds a file to the polling for file size.
        /// </summary>
        /// <param name="filePath">File to monitor.</param>
        /// <param name="maxSize">Maximum size of the file.</param>
        /// <param name="maxSizeExceededEventHandler">Event for when the file exceeds the <paramref name="maxSize"/>.</param>
        public void StartMonitoringFile(string filePath, long maxSize, EventHandler maxSizeExceededEventHandler)
        {
            // The thread is started before the monitor is added. Its first pass may therefore miss
            // the new monitor until the next poll.
            CreatePollingThreadIfNecessary();

            lock (m_monitorLock)
            {
                // Duplicate registrations are allowed, and each is polled separately.
                // StopMonitoringFile removes every monitor with the same path.
                m_monitors.Add(new FileMonitor(filePath, maxSize, maxSizeExceededEventHandler));
            }
        }

        /// <summary>
        /// Adds directory to the polling for directory size.
        /// </summary>
        /// <param name="directoryPath">Directory to montior.</param>
        /// <param name="maxSize">Maximum size of directory.</param>
        /// <param name="maxSizeExceededEventHandler">Event for when the directory exceeds the <paramref name="maxSize"/>.</param>
        public void StartMonitoringDirectory(string directoryPath, Func<FileInfo, bool> fileShouldBeIncluded, long maxSize, EventHandler maxSizeExceededEventHandler)
        {
            CreatePollingThreadIfNecessary();

            lock (m_monitorLock)
            {
                m_monitors.Add(new DirectoryMonitor(directoryPath, fileShouldBeIncluded, maxSize, maxSizeExceededEventHandler));
            }
        }

        /// <summary>
        /// Removes file from the polling for file size.
        /// </summary>
        /// <param name="filePath">File to no longer monitor.</param>
        public void StopMonitoringFile(string filePath)
        {
            lock (m_monitorLock)
            {
                m_monitors.RemoveAll(monitor =>
                    {
                        FileMonitor fileMonitor = monitor as FileMonitor;
                        // The path must match the string given at start ordinally. Another
                        // spelling of the same path removes nothing.
                        return fileMonitor != null && string.Equals(fileMonitor.FilePath, filePath, StringComparison.Ordinal);
                    });
            }
        }

        /// <summary>
        /// Removes directory from the polling for directory size.
        /// </summary>
        /// <param name="directoryPath">Directory to no longer monitor.</param>
        public void StopMonitoringDirectory( string directoryPath )
        {
            lock ( m_monitorLock )
            {
                m_monitors.RemoveAll( monitor =>
                {
                    DirectoryMonitor directoryMonitor = monitor as DirectoryMonitor;
                    // The path must match the string given at start ordinally. Another spelling of
                    // the same path removes nothing.
                    return directoryMonitor != null && string.Equals( directoryMonitor.DirectoryPath, directoryPath, StringComparison.Ordinal );
                } );
            }
        }

        /// <summary>
        /// Thread in which monitor all files and directories in the size list.
        /// </summary>
        private void PollingThread()
        {
            try
            {
                // This is a secondary thread, but this call is made just in case the thread is terminated while
                // performing an antomic operation.
                ThreadManager.Add((string)null);
                // Shutdown is noticed only between passes, so stopping can take up to one poll
                // period.
                while ( false == LifetimeManagement.ApplicationHasBegunShuttingDown && false == LifetimeManagement.ApplicationIsShuttingDown )
                {
                    // Make a copy of the monior list to allow us to add monitors while monitoring.
                    List<IMonitors> monitors = new List<IMonitors>( m_monitors.Count );
                    // Monitors run against a snapshot taken under the lock, so other threads can
                    // add or remove monitors during a pass. A monitor removed after the snapshot
                    // may still fire once.
                    lock ( m_monitorLock )
                    {
                        monitors.AddRange( m_monitors );
                    }

                    foreach ( IMonitors monitor in monitors )
                    {
                        // Each monitor catches its own exceptions, so one failing path does not
                        // stop the loop.
                        monitor.PerformMonitoring();
                    }
                    // The first check runs immediately, then every 10 seconds after each completed
                    // pass.
                    Thread.Sleep(ThreadPollingPeriodMs);
                }
            }
            catch (Exception e)
            {
                // Reaching here ends polling. The error is reported only if a trace source has
                // been set.
                if (m_traceSource != null)
                {
                    m_traceSource.TraceEvent(TraceEventType.Error, 0, "FileSizeMonitor polling thread exception: {0}", e);
                }
            }
        }

        /// <summary>
        /// Creates the polling thread if it does not already exist.
        /// </summary>
        private void CreatePollingThreadIfNecessary()
        {
            if (m_pollingThread == null)
            {
                // A background thread does not keep the process alive at exit.
                m_pollingThread = new Thread(PollingThread) { IsBackground = true, Name = "File Size Monitor Polling Thread" };
                m_pollingThread.Start();
            }
        }

	    /// <summary>
	    /// Class to monitor file against
	    /// </summary>
        private class FileMonitor : IMonitors
        {
            /// <summary>
            /// File being monitored
            /// </summary>
            public string FilePath { get; }
            
            /// <summary>
            /// Maximum size of the file. Usually set to the size limit of how large a given log file will grow.
            /// </summary>
            private long MaxSize { get; }

            /// <summary>
            /// Event to raise if the maximum size of the file has been exceeded
            /// </summary>
            private EventHandler MaxSizeExceededEventHandler { get; }

            /// <summary>
            /// Initializer for this file monitor to setup keep track to file size.
            /// </summary>
            /// <param name="filePath">Path of the file to monitor.</param>
            /// <param name="maxSize">Maximum size of the file</param>
            /// <param name="maxSizeExceededEventHandler">Handler for what should happen if the max-size gets exceeded</param>
            public FileMonitor(string filePath, long maxSize, EventHandler maxSizeExceededEventHandler)
            {
                FilePath = filePath;
                MaxSize = maxSize;
                MaxSizeExceededEventHandler = maxSizeExceededEventHandler;
            }

            /// <summary>
            /// Checks for amount of disk space used by the file and reports if it is
            /// over the maxSize.
            /// 
            /// Note: that if the file doesn't exist, then that's allowed.
            /// </summary>
            public void PerformMonitoring()
            {
                // Errors such as a file being replaced mid-check are ignored. The check is retried
                // on the next pass.
                try
                {
                    // A missing file counts as 0 and never fires. Otherwise the estimated disk
                    // size, 5% above Length, is compared.
                    long currentFileSize = File.Exists(FilePath) ? FileSizeUtils.FileLengthToDiskSize(new FileInfo(FilePath).Length) : 0;
                    if (currentFileSize > MaxSize)
                    {
                        // Fires on every pass, every 10 seconds, for as long as the file stays
                        // over the limit. The sender is null.
                        MaxSizeExceededEventHandler(null, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {

                }
            }
        }
	    
        /// <summary>
        /// Class to monitor a directory against
        /// </summary>
        private class DirectoryMonitor : IMonitors
        {
            /// <summary>
            /// The exact path string that StopMonitoringDirectory compares against.
            /// </summary>
            public string DirectoryPath { get; }
            
            /// <summary>
            /// Decides which files of this directory are considered when tallying the size.
            /// </summary>
            private Func<FileInfo, bool> FileShouldBeIncluded { get; }
            private long MaxSize { get; }
            private EventHandler MaxSizeExceededEventHandler { get; }

            public DirectoryMonitor( string directoryPath, Func<FileInfo, bool> fileShouldBeIncluded, long maxSize, EventHandler maxSizeExceededEventHandler )
            {
                DirectoryPath = directoryPath;
                FileShouldBeIncluded = fileShouldBeIncluded;
                MaxSize = maxSize;
                MaxSizeExceededEventHandler = maxSizeExceededEventHandler;
            }

            /// <summary>
            /// Checks for amount of disk space used by all to all files in the directory being
            /// monitored and reports if it is over the maxSize.
            /// </summary>
            /// <remarks>
            /// For all files in the monitored directory, we check for the determined "disk size" of each file.
            /// see <see cref="FileSizeUtils.FileLengthToDiskSize"/>
            /// </remarks>
            public void PerformMonitoring()
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(DirectoryPath);
                    // A missing directory is skipped without firing.
                    if (di.Exists)
                    {
                        // Only top-level files are summed, filtered by FileShouldBeIncluded. The
                        // 5% factor is applied to the total, not to each file.
                        long currentDiretoryDiskSize = FileSizeUtils.FileLengthToDiskSize(di.EnumerateFiles().Where(FileShouldBeIncluded).Sum(fileInfo => fileInfo.Length));
                        if (currentDiretoryDiskSize > MaxSize)
                        {
                            // Fires on every pass while the directory stays over the limit. The
                            // sender is null.
                            MaxSizeExceededEventHandler(null, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        
        /// <summary>
        /// Interface to all files types that one must be able to monitor file size against.
        /// </summary>
        private interface IMonitors
        {
            /// <summary>
            /// Method to monitor the file against.
            /// </summary>
            void PerformMonitoring();
        }
    }
}
