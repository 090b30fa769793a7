/*
 * Asks an update service for the latest software, starting the request in the constructor with OS,
 * product, version and user GUID in the query. Whatever comes back is turned into one
 * UpdateCheckCompletedData for the callback. Cancellation, transport errors, an unparseable reply
 * and a missing status or body all become BadRequest with a message, and a timeout becomes
 * RequestTimeout. A reported OK puts the body in the file-name slot, and any other status puts it
 * in the error slot. Exceptions from the callback are traced, not propagated.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
   internal sealed class UpdateFileCheckWorker : SoftwareUpdateWorker
   {
      private UpdateCheckCompletedCallback UpdateCheckCompleted { get; }

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UpdateFileCheckWorker", SourceLevels.Information);

      public UpdateFileCheckWorker(SoftwareUpdateDownloader softwareUpdateDownloader, SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted)
      :  base(softwareUpdateDownloader)
      {
         UpdateCheckCompleted = updateCheckCompleted;

         // UpdateCheckCompleted is assigned before this call because the download starts inside
         // the constructor.
         DownloadStringAsync(
            new Uri("https://api.example-vendor.example/software/latest?" +
                    $"os={softwareData.OS}&" +
                    $"product={softwareData.Product}&" +
                    $"version={softwareData.Version}&" +
                    $"guid={softwareData.ProductUserGuid}"));
      }

      protected override void DownloadStringCompletedImpl(DownloadStringCompletedEventArgs e)
      {
         if (e.Cancelled)
         {
            // Every path except a parsed OK passes an empty file name, so a consumer tells success
            // by the OK code and a non-empty name.
            TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Request was cancelled.", string.Empty);
            return;
         }

         if (e.Error != null)
         {
            TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, e.Error.Message, string.Empty);
            return;
         }

         string httpStatusString;
         string bodyString;
         if (!TryParseJson(e.Result, out httpStatusString, out bodyString))
         {
            TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse response.", string.Empty);
            return;
         }

         if (string.IsNullOrEmpty(httpStatusString))
         {
            TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response status code found.", string.Empty);
            return;
         }

         if (string.IsNullOrEmpty(bodyString))
         {
            TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response body found.", string.Empty);
            return;
         }

         HttpStatusCode httpStatusCode;
         // Enum.TryParse accepts member names or numeric text: "200" parses to OK and "404" to
         // NotFound.
         if (!Enum.TryParse(httpStatusString, out httpStatusCode))
         {
            TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse HTTP status code.", string.Empty);
            return;
         }

         // Under OK the body is treated as the update file name; under any other code the body
         // text becomes the error message.
         if (httpStatusCode == HttpStatusCode.OK)
            TryInvokeUpdateCheckCompleted(HttpStatusCode.OK, string.Empty, bodyString);
         else
            TryInvokeUpdateCheckCompleted(httpStatusCode, bodyString, string.Empty);
      }

      /// <summary>
      /// Scans the text by hand rather than parsing JSON. The status is the text between
      /// "statusCode": and the next comma. The body is the text between the following "body": and
      /// the next closing brace, trimmed of whitespace and then quotes. Example: {"statusCode":
      /// 200, "body": "pkg.zip"} yields "200" and pkg.zip.
      /// </summary>
      private static bool TryParseJson(string json, out string httpStatusString, out string bodyString)
      {
         httpStatusString = string.Empty;
         bodyString = string.Empty;

         // A null json makes IndexOf throw, and the catch turns that, like any other exception,
         // into a false return.
         try
         {
            var statusStart = json.IndexOf("\"statusCode\":", StringComparison.OrdinalIgnoreCase);
            if (statusStart < 0)
               return false;

            statusStart += "\"statusCode\":".Length;

            var statusEnd = json.IndexOf(',', statusStart);
            if (statusEnd < 0)
               return false;

            // An empty span, such as a comma straight after "statusCode":, is rejected.
            if (statusStart >= statusEnd)
               return false;

            httpStatusString = json.Substring(statusStart, statusEnd - statusStart).Trim();

            // The search starts at statusEnd, so the body key is only matched after the status
            // field.
            var bodyStart = json.IndexOf("\"body\":", statusEnd, StringComparison.OrdinalIgnoreCase);
            if (bodyStart < 0)
               return false;

            bodyStart += "\"body\":".Length;

            var bodyEnd = json.IndexOf('}', bodyStart);
            if (bodyEnd < 0)
               return false;

            if (bodyStart >= bodyEnd)
               return false;

            bodyString = json.Substring(bodyStart, bodyEnd - bodyStart).Trim().Trim('"');
            
            return true;
         }
         catch (Exception ex)
         {
            s_trace.TraceEvent(TraceEventType.Error, "TryParseJson failed with {0}", ex);
            return false;
         }
      }
      
      /// <summary>
      /// An exception thrown by the consumer, or a null callback, is traced here instead of
      /// propagating out of this worker.
      /// </summary>
      private void TryInvokeUpdateCheckCompleted(HttpStatusCode httpStatusCode, string errorString, string updateFileName)
      {
         try
         {
            UpdateCheckCompleted(new UpdateCheckCompletedData(httpStatusCode, errorString, updateFileName));
         }
         catch (Exception ex)
         {
            s_trace.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", ex);
         }
      }

      /// <summary>
      /// Same guard as TryInvokeUpdateCheckCompleted, written inline, reporting RequestTimeout.
      /// </summary>
      protected override void DownloadTimedOutImpl()
      {
         try
         {
            UpdateCheckCompleted(new UpdateCheckCompletedData(HttpStatusCode.RequestTimeout, "Timed out waiting for data.", string.Empty));
         }
         catch (Exception ex)
         {
            s_trace.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", ex);
         }
      }
   } // End of class UpdateFileCheckWorker
} // End of namespace PRIRORA.TalbeVik.SoftwareUpdate
