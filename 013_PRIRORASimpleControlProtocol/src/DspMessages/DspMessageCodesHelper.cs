/*
 * Holds the accepted byte lengths for each DSP message code and checks received buffers against
 * them. MinMessageSize and MaxMessageSize return null for codes absent from the tables.
 * ValidMessageSize accepts a length only when both bounds exist and the length lies between them,
 * inclusive; message creators call it before parsing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;


namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   public static class DspMessageCodesHelper
   {
      #region For performing array data sanity checks

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspMessageCodesHelper", SourceLevels.Information);

      /// <summary>
      /// Lengths are in bytes for the whole message, message code included. Where minimum and
      /// maximum are equal, as for most codes, only that exact length passes. RESET has 0 in both
      /// tables, so only an empty buffer passes for it.
      /// </summary>
      private static readonly Dictionary<DspMessageCodes, Int32> s_minimumMessageSizes = new Dictionary<DspMessageCodes, int>()
      {
         { DspMessageCodes.RESET, 0},
         { DspMessageCodes.REQUEST_PROTOCOL_VERSION, 2},
         { DspMessageCodes.PROTOCOL_VERSION_INFORMATION, 6},
         { DspMessageCodes.RESEND_COEFFICIENT, 6},
         { DspMessageCodes.COEFFICIENT_UPDATE_BOOL, 7},
         { DspMessageCodes.RESEND_METER_VALUES, 9},
         { DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, 10},
         { DspMessageCodes.RESEND_ALL_PARAMETERS, 7},
         { DspMessageCodes.COEFFICIENT_UPDATE_SELECTION, 8},
         { DspMessageCodes.METER_VALUE_TABLE_15BIT, 10},
         { DspMessageCodes.COEFFICIENT_UPDATE_INTEGER, 8},
         { DspMessageCodes.COEFFICIENT_UPDATE_RAMPING_LINEAR_GAIN, 10},
         { DspMessageCodes.COEFFICIENT_UPDATE_GAIN_LINK, 10},
         { DspMessageCodes.COEFFICIENT_UPDATE_GAIN_SAMPLE, 24},
         { DspMessageCodes.REQUEST_DSP_VERSION, 2},
         { DspMessageCodes.DSP_VERSION_INFORMATION, 6},
         { DspMessageCodes.METER_VALUE_TABLE_CONFIGURATION, 10},
         { DspMessageCodes.METER_VALUE_TABLE_12BIT, 24},
         // The parameter value replies: code, number and index, then the fields their messages read.
         { DspMessageCodes.PARAM_VALUE_BOOL, 9},
         { DspMessageCodes.PARAM_VALUE_SELECTION, 10},
         { DspMessageCodes.PARAM_VALUE_LINEAR_GAIN, 24},
         { DspMessageCodes.PARAM_VALUE_INT, 24},
      };


      // Maximum Sizes are used to determine the expected lengths of potentially
      // variable messages.
      private static readonly Dictionary<DspMessageCodes, Int32> s_maximumMessageSizes = new Dictionary<DspMessageCodes, int>()
      {
         { DspMessageCodes.RESET, 0},
         { DspMessageCodes.REQUEST_PROTOCOL_VERSION, 2},
         { DspMessageCodes.PROTOCOL_VERSION_INFORMATION, 6},
         { DspMessageCodes.RESEND_COEFFICIENT, 6},
         { DspMessageCodes.COEFFICIENT_UPDATE_BOOL, 7},
         { DspMessageCodes.RESEND_METER_VALUES, 9},
         { DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, 10},
         { DspMessageCodes.RESEND_ALL_PARAMETERS, 7},
         { DspMessageCodes.COEFFICIENT_UPDATE_SELECTION, 8},
         { DspMessageCodes.METER_VALUE_TABLE_15BIT, UInt16.MaxValue},
         { DspMessageCodes.COEFFICIENT_UPDATE_INTEGER, 8},
         { DspMessageCodes.COEFFICIENT_UPDATE_RAMPING_LINEAR_GAIN, 10},
         { DspMessageCodes.COEFFICIENT_UPDATE_GAIN_LINK, 10},
         { DspMessageCodes.COEFFICIENT_UPDATE_GAIN_SAMPLE, 24},
         { DspMessageCodes.REQUEST_DSP_VERSION, 2},
         { DspMessageCodes.DSP_VERSION_INFORMATION, 6},
         { DspMessageCodes.METER_VALUE_TABLE_CONFIGURATION, 10},
         { DspMessageCodes.METER_VALUE_TABLE_12BIT, 24},
         // The parameter value replies: code, number and index, then the fields their messages read.
         { DspMessageCodes.PARAM_VALUE_BOOL, 9},
         { DspMessageCodes.PARAM_VALUE_SELECTION, 10},
         { DspMessageCodes.PARAM_VALUE_LINEAR_GAIN, 24},
         { DspMessageCodes.PARAM_VALUE_INT, 24},
      };



      /// <summary>
      /// Extension method on the code; null means no minimum is known, not a minimum of zero.
      /// </summary>
      public static Int32? MinMessageSize(this DspMessageCodes messageCode)
      {
         return s_minimumMessageSizes.TryGetValue(messageCode, out Int32 size) ? size : (Int32?)null;
      }


      /// <summary>
      /// Only METER_VALUE_TABLE_15BIT has a maximum above its minimum: 10 up to UInt16.MaxValue
      /// (65535), because its meter table varies in length.
      /// </summary>
      public static Int32? MaxMessageSize(this DspMessageCodes messageCode)
      {
         return s_maximumMessageSizes.TryGetValue(messageCode, out Int32 size) ? size : (Int32?)null;
      }


      /// <summary>
      /// Example: DSP_VERSION_INFORMATION has 6 and 6, so a 6-byte buffer passes and 5 or 7 bytes
      /// fail; a 14-byte METER_VALUE_TABLE_15BIT passes.
      /// </summary>
      public static bool ValidMessageSize(this DspMessageCodes messageCode, Int32 messageLenth)
      {
         // NB: Are both min and max defined?
         if (messageCode.MinMessageSize() != null && messageCode.MaxMessageSize() != null)
         {
            // Both bounds are known to be non-null here, so the lifted nullable comparisons
            // compare the actual numbers.
            return messageLenth >= messageCode.MinMessageSize() && messageLenth <= messageCode.MaxMessageSize();
         }

         // A code missing from either table is logged and always rejected, so a new message code
         // needs entries in both tables before its creator accepts anything.
         s_trace.TraceEvent(TraceEventType.Error, 0, $"ValidMessageSize: Both minimum and maximum messages sizes must be defined for message {messageCode}");
         return false;
      }

      #endregion
   }
}
