/*
 * Downloads one named update file, starting the transfer in the constructor, and relays progress
 * and completion to two callbacks. Completion reports success with the received bytes.
 * Cancellation, transport errors and timeouts report failure with a message and an empty array.
 * Progress is reported as a running maximum, so it never goes down. Exceptions thrown by either
 * callback are traced, not propagated.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
   internal sealed class UpdateFileDownloadWorker : SoftwareUpdateWorker
   {
      private int m_progressPercentage;

      private DownloadProgressChangedCallback DownloadProgressChanged { get; }
      private DownloadDataCompletedCallback DownloadDataCompleted { get; }

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UpdateFileDownloadWorker", SourceLevels.Information);

      public UpdateFileDownloadWorker(SoftwareUpdateDownloader softwareUpdateDownloader, string fileName, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted)
      :  base(softwareUpdateDownloader)
      {
         m_progressPercentage = 0;
         DownloadProgressChanged = downloadProgressChanged;
         DownloadDataCompleted = downloadDataCompleted;

         // Both callbacks are stored before this call because the download begins here. The file
         // name is appended to the base address as given.
         DownloadDataAsync(new Uri("https://softwareupdate.example-vendor.example/" + fileName));
      }

      protected override void DownloadDataCompletedImpl(DownloadDataCompletedEventArgs e)
      {
         if (e.Cancelled)
         {
            // Failures pass an empty array, not null, so the consumer can read the data length
            // without a null check.
            TryInvokeDownloadDataCompleted(false, "Cancelled", Array.Empty<byte>());
            return;
         }

         if (e.Error != null)
         {
            TryInvokeDownloadDataCompleted(false, e.Error.Message, Array.Empty<byte>());
            return;
         }

         // Reached only when the transfer was neither cancelled nor failed; e.Result then holds
         // the downloaded bytes.
         TryInvokeDownloadDataCompleted(true, string.Empty, e.Result);
      }

      private void TryInvokeDownloadDataCompleted(bool succeeded, string errorString, byte[] data)
      {
         try
         {
            DownloadDataCompleted(new DownloadDataCompletedData(succeeded, errorString, data));
         }
         catch (Exception ex)
         {
            s_trace.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", ex);
         }
      }

      protected override void DownloadProgressChangedImpl(DownloadProgressChangedEventArgs e)
      {
         try
         {
            // WebClient can call this out of order, and hence where progress can move backwards
            // before going forwards again... so always use the highest progress percentage seen.
            m_progressPercentage = Math.Max(m_progressPercentage, e.ProgressPercentage);

            // If events arrive as 40, 35, 60, the callback sees 40, 40, 60.
            DownloadProgressChanged(new DownloadProgressChangedData(m_progressPercentage));
         }
         catch (Exception ex)
         {
            s_trace.TraceEvent(TraceEventType.Error, "DownloadProgressChanged invocation failed with {0}", ex);
         }
      }

      /// <summary>
      /// A timeout is reported through the completion callback as a failure, leaving the progress
      /// value where it was.
      /// </summary>
      protected override void DownloadTimedOutImpl()
      {
         try
         {
            DownloadDataCompleted(new DownloadDataCompletedData(false, "Timed out waiting for data.", Array.Empty<byte>()));
         }
         catch (Exception ex)
         {
            s_trace.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", ex);
         }
      }
   } // End of class UpdateFileDownloadWorker
} // End of namespace PRIRORA.TalbeVik.SoftwareUpdate
