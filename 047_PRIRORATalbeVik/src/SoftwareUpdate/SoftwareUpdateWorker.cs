/*
 * Runs one asynchronous WebClient download, either a string or raw bytes, guarded by a one-shot
 * watchdog timer that cancels it if no progress or completion arrives in time. A subclass starts
 * the transfer with DownloadStringAsync or DownloadDataAsync and overrides the Impl hooks to
 * receive the result, progress or a timeout. The WebClient events, the timer callback and Dispose
 * all take the same lock and check the disposed flag first, so once disposed, later events are
 * ignored. After completion or timeout the worker passes itself to
 * SoftwareUpdateDownloader.DisposeOf.
 */
using System;
using System.Net;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
   internal abstract class SoftwareUpdateWorker : IDisposable
   {
      /// <summary>
      /// Watchdog period. Starting a download or any progress event rearms the timer this many
      /// milliseconds ahead, so the limit is 10 s of silence, not total download time.
      /// </summary>
      private const int MaxDataWaitTimeMs = 10000;

      private SoftwareUpdateDownloader SoftwareUpdateDownloader { get; }

      private readonly object m_downloadEventLock = new object();
      private Timer m_downloadWatchdogTimer;
      private WebClient m_webClient;

      private bool m_disposed;

      // ========= Static Methods ===================================================================

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SoftwareUpdateWorker", System.Diagnostics.SourceLevels.Information);

      // ========= Constructors ======================================================================

      protected SoftwareUpdateWorker(SoftwareUpdateDownloader softwareUpdateDownloader)
      {
         SoftwareUpdateDownloader = softwareUpdateDownloader;

         // Created with no due time, so it stays idle until a download call arms it.
         m_downloadWatchdogTimer = new Timer(DownloadDataWatchdogTimerTimedOut);

         m_webClient = new WebClient();
         m_webClient.DownloadStringCompleted += DownloadStringCompleted;
         m_webClient.DownloadDataCompleted += DownloadDataCompleted;
         m_webClient.DownloadProgressChanged += DownloadProgressChanged;
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Only the managed path does work. The disposed check under the lock makes a second call
      /// return early instead of disposing the timer and client twice.
      /// </summary>
      protected virtual void Dispose(bool canDisposeManagedObjects)
      {
         if (canDisposeManagedObjects)
            lock (m_downloadEventLock)
            {
               if (m_disposed)
                  return;

               m_downloadWatchdogTimer.Dispose();
               m_downloadWatchdogTimer = null;
               m_webClient.Dispose();
               m_webClient = null;
               m_disposed = true;
            }
      }

      // ========= Protected Functions ===============================================================

      protected void DownloadStringAsync(Uri uri)
      {
         lock (m_downloadEventLock)
         {
            if (m_disposed)
               return; // No work to do

            // Due time 10000 with period -1 arms a single shot; calling again restarts the 10 s
            // countdown rather than adding a second one.
            m_downloadWatchdogTimer.Change(MaxDataWaitTimeMs, -1);
            m_webClient.DownloadStringAsync(uri);
         }
      }

      protected void DownloadDataAsync(Uri uri)
      {
         lock (m_downloadEventLock)
         {
            if (m_disposed)
               return; // No work to do

            m_downloadWatchdogTimer.Change(MaxDataWaitTimeMs, -1);
            m_webClient.DownloadDataAsync(uri);
         }
      }

      protected virtual void DownloadStringCompletedImpl(DownloadStringCompletedEventArgs e)
      {
      }

      protected virtual void DownloadDataCompletedImpl(DownloadDataCompletedEventArgs e)
      {
      }

      protected virtual void DownloadProgressChangedImpl(DownloadProgressChangedEventArgs e)
      {
      }

      protected virtual void DownloadTimedOutImpl()
      {
      }

      // ========= Private Functions =================================================================

      private void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
      {
         lock (m_downloadEventLock)
         {
            if (m_disposed)
               return; // No work to do

            // The watchdog is stopped before the hook runs, so it cannot fire for a download that
            // has already finished.
            m_downloadWatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
            DownloadStringCompletedImpl(e);
            // Runs after the hook while the lock is still held, so no other event for this worker
            // interleaves with the handoff.
            SoftwareUpdateDownloader.DisposeOf(this);
         }
      }

      private void DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
      {
         lock (m_downloadEventLock)
         {
            if (m_disposed)
               return; // No work to do

            m_downloadWatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
            DownloadDataCompletedImpl(e);
            SoftwareUpdateDownloader.DisposeOf(this);
         }
      }

      private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
      {
         lock (m_downloadEventLock)
         {
            if (m_disposed)
               return; // No work to do

            // Each progress report pushes the deadline back, e.g. progress at 9 s moves the
            // timeout to 19 s.
            m_downloadWatchdogTimer.Change(MaxDataWaitTimeMs, -1);
            DownloadProgressChangedImpl(e);
         }
      }

      private void DownloadDataWatchdogTimerTimedOut(object state)
      {
         try
         {
            ThreadManager.AddAndSetDebugName("SoftwareUpdateWorker.DownloadDataWatchdogTimerTimedOut");

            lock (m_downloadEventLock)
            {
               if (m_disposed)
                  return; // No work to do

               // The download is cancelled before the timeout hook runs and the worker is handed
               // back to its owner.
               m_webClient.CancelAsync();
               DownloadTimedOutImpl();
               SoftwareUpdateDownloader.DisposeOf(this);
            }
         }
         catch (Exception ex)
         {
            ((System.Diagnostics.TraceSource)s_trace).TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
               $"DownloadDataWatchdogTimerTimedOut failed with {ex}");
            // The error is always traced. It is rethrown only when the process setting says
            // unhandled exceptions terminate the process; otherwise it is swallowed on the timer
            // thread.
            if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
               throw;
         }
         finally
         {
            // Runs on every exit, including the early return when already disposed.
            ThreadManager.ClearDebugName();
         }
      }
   } // End of class SoftwareUpdateWorker
} // End of namespace PRIRORA.TalbeVik.SoftwareUpdate
