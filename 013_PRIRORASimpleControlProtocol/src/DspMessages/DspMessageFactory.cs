/*
 * Maps each DSP message code to a function that builds a typed message from a raw received buffer.
 * Message classes register their creators. CreateMessage reads the 2-byte code at the start of the
 * buffer, checks it against DspMessageCodes and calls the matching creator; every failure is
 * traced and yields null.
 */
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   internal static class DspMessageFactory
   {
      #region Message Creation

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspMessageFactory", SourceLevels.Information);
      /// <summary>
      /// Shared across threads; every read and write locks the dictionary.
      /// </summary>
      private static Dictionary<DspMessageCodes, Func<byte[], DspMessage>> s_creators = new Dictionary<DspMessageCodes, Func<byte[], DspMessage>>();


      internal static void RegisterCreator(DspMessageCodes messageCode, Func<byte[], DspMessage> creator)
      {
         lock (s_creators)
         {
            // The first creator registered for a code wins; a second registration is logged and
            // dropped.
            if (s_creators.ContainsKey(messageCode))
            {
               s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterCreator: Creator already registered for Message Code {messageCode}");
               return;
            }

            s_creators.Add(messageCode, creator);
         }
      }

      // Messages are comprised of an msg code and zero to many parameters packed into a byte array
      // This method picks the registered creator for the message code to build the message
      internal static DspMessage CreateMessage(byte[] rawDspMessage)
      {
         // An empty or 1-byte buffer cannot hold a message code.
         if (rawDspMessage.Length < 2)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, $"CreateMessage: Message too short at {rawDspMessage.Length} bytes. A message must contain at least a 2 byte message code.");
            return null;
         }

         // extract the message code
         UInt16 messageCode = BitConverter.ToUInt16(rawDspMessage, 0);
         // Rejects numbers that have no DspMessageCodes member before the creator lookup.
         if (!Enum.IsDefined(typeof(DspMessageCodes), messageCode))
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, $"CreateMessage: Invalid Message Code {messageCode}");
            return null;
         }

         lock (s_creators)
         {
            if (s_creators.TryGetValue((DspMessageCodes)messageCode, out var creator))
            {
               // The creator runs inside the lock and may itself return null when its size check
               // fails.
               return creator(rawDspMessage);
            }
         }

         s_trace.TraceEvent(TraceEventType.Error, 0, $"CreateMessage: No creator registered for Message Code {messageCode}");
         return null;
      }

      #endregion

   }
}
