/*
 * Runs software-update checks and downloads as worker objects tracked by one shared downloader.
 * Each Async call wraps its arguments and callbacks in a new worker and adds it to the active list
 * under a lock. The worker receives the downloader, so it can later call DisposeOf, which removes
 * and disposes it. Dispose copies and clears the list inside the lock, then disposes those workers
 * outside it. The small data classes are immutable carriers for the values handed to the
 * callbacks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public class SoftwareData
    {
        public string OS { get; }
        public string Product { get; }
        public string Version { get; }
        public string ProductUserGuid { get; }

        public SoftwareData(string os, string product, string version, string productUserGuid)
        {
            OS = os;
            Product = product;
            Version = version;
            ProductUserGuid = productUserGuid;
        }
    }

    public class UpdateCheckCompletedData
    {
        public HttpStatusCode HttpStatusCode { get; }

        public string ErrorString { get; }

        public string UpdateFileName { get; }

        public UpdateCheckCompletedData(HttpStatusCode httpStatusCode, string errorString, string updateFileName)
        {
            HttpStatusCode = httpStatusCode;
            ErrorString = errorString;
            UpdateFileName = updateFileName;
        }
    }

    public class DownloadProgressChangedData
    {
        public int ProgressPercentage { get; }

        public DownloadProgressChangedData(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }
    }

    public class DownloadDataCompletedData
    {
        public bool Succeeded { get; }
        public string ErrorString { get; }

        private readonly byte[] m_data;

        /// <summary>
        /// Each read builds a new read-only wrapper over the same stored array, not a copy, so
        /// callers cannot replace elements through it.
        /// </summary>
        public ReadOnlyCollection<byte> Data => new ReadOnlyCollection<byte>(m_data);

        public DownloadDataCompletedData(bool succeeded, string errorString, byte[] data)
        {
            Succeeded = succeeded;
            ErrorString = errorString;
            m_data = data;
        }
    }

    public sealed class SoftwareUpdateDownloader : System.IDisposable
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance on the first read of
        /// Instance, and concurrent first readers get the same object.
        /// </summary>
        private static readonly System.Lazy<SoftwareUpdateDownloader> s_lazy = new System.Lazy<SoftwareUpdateDownloader>(() => new SoftwareUpdateDownloader());

        public static SoftwareUpdateDownloader Instance => s_lazy.Value;

        /// <summary>
        /// Holds every worker created by the two Async methods until DisposeOf or Dispose drops it;
        /// every access locks on this list itself.
        /// </summary>
        private readonly List<SoftwareUpdateWorker> m_activeWorkers = new List<SoftwareUpdateWorker>();

        public void CheckForUpdateFileAsync(SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted)
        {
            lock (m_activeWorkers)
            {
                m_activeWorkers.Add(new UpdateFileCheckWorker(this, softwareData, updateCheckCompleted));
            }
        }

        public void DownloadUpdateFileAsync(string fileName, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted)
        {
            lock (m_activeWorkers)
            {
                m_activeWorkers.Add(new UpdateFileDownloadWorker(this, fileName, downloadProgressChanged, downloadDataCompleted));
            }
        }

        public void Dispose()
        {
            SoftwareUpdateWorker[] workers;
            lock (m_activeWorkers)
            {
                // Copying then clearing inside the lock lets the workers be disposed without
                // holding it, and a later DisposeOf call from one of them finds nothing left to
                // remove.
                workers = m_activeWorkers.ToArray();
                m_activeWorkers.Clear();
            }

            foreach (SoftwareUpdateWorker worker in workers)
            {
                worker.Dispose();
            }
        }

        internal void DisposeOf(SoftwareUpdateWorker softwareUpdateWorker)
        {
            lock (m_activeWorkers)
            {
                m_activeWorkers.Remove(softwareUpdateWorker);
                softwareUpdateWorker.Dispose();
            }
        }
    }
}
