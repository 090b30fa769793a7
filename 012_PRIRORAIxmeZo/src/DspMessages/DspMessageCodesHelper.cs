/*
 * Extension methods on DspMessageCodes that give each message's allowed byte length, counting the
 * two-byte code, from two lookup tables. Message creators call ValidMessageSize on a received
 * buffer before parsing it. A code missing from either table has no valid size, so its messages
 * are always rejected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspMessages
{
    public static class DspMessageCodesHelper
    {
        /// <summary>
        /// Null means the code has no entry in the minimum table.
        /// </summary>
        public static int? MinMessageSize(this DspMessageCodes messageCode)
        {
            int size;
            if (s_minimumMessageSizes.TryGetValue(messageCode, out size))
            {
                return size;
            }
            else
            {
                return null;
            }
        }

        public static int? MaxMessageSize(this DspMessageCodes messageCode)
        {
            int size;
            if (s_maximumMessageSizes.TryGetValue(messageCode, out size))
            {
                return size;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The nullable results compare false against 0 when null, so a code missing from either
        /// table goes to the error branch. Example: COEFFICIENT_UPDATE_BOOL has 9 for both bounds,
        /// so only 9 bytes pass. METER_VALUE_TABLE_15BIT accepts 10 through 65535.
        /// </summary>
        public static bool ValidMessageSize(this DspMessageCodes messageCode, int messageLenth)
        {
            if (messageCode.MinMessageSize() >= 0 && messageCode.MaxMessageSize() >= 0)
            {                
                return messageLenth >= messageCode.MinMessageSize() && messageLenth <= messageCode.MaxMessageSize();
            }
            else
            {
                // Logged on every call for such a code, not once.
                s_trace.TraceEvent(TraceEventType.Error, 0, "ValidMessageSize: Both minimum and maximum messages sizes must be defined for message {0}", messageCode);
                return false;
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspMessageCodesHelper));

        /// <summary>
        /// Each code here needs a matching entry in s_maximumMessageSizes, or ValidMessageSize
        /// rejects all its messages. Example: DSP_VERSION_INFORMATION is 6 bytes: the 2-byte code
        /// and two 16-bit version fields.
        /// </summary>
        private static readonly Dictionary<DspMessageCodes, int> s_minimumMessageSizes = new Dictionary<DspMessageCodes, int>
        {
            { DspMessageCodes.NONE, 0 },
            { DspMessageCodes.DSP_BUILD_ID, 2 },
            { DspMessageCodes.METER_VALUE_TABLE_15BIT, 10 },
            { DspMessageCodes.METER_VALUE_TABLE_7BIT, 6 },
            { DspMessageCodes.METER_VALUE_TABLE_3BIT, 7 },
            { DspMessageCodes.COEFFICIENT_UPDATE_BOOL, 9 },
            { DspMessageCodes.COEFFICIENT_UPDATE_SELECTION, 10 },
            { DspMessageCodes.COEFFICIENT_ACKNOWLEDGE_BOOL, 7 },
            { DspMessageCodes.COEFFICIENT_ACKNOWLEDGE_SELECTION, 8 },
            { DspMessageCodes.CONFIGURATION_UPLOAD_REQUEST, 10 },
            { DspMessageCodes.CONFIGURATION_DOWNLOAD, 8 },
            { DspMessageCodes.ZERO_CAL_REQUEST, 10 },
            { DspMessageCodes.ZERO_CAL_COMPLETE, 10 },
            { DspMessageCodes.ZERO_CAL_VALUES, 24 },
            { DspMessageCodes.GUI_VERSION_CHECK, 2 },
            { DspMessageCodes.SYSTEM_STATUS, 6 },
            { DspMessageCodes.DSP_VERSION_INFORMATION, 6 },
            { DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, 24 },
            // The version and parameter value replies: the code, then the fields their messages read.
            { DspMessageCodes.PROTOCOL_VERSION_INFORMATION, 6 },
            { DspMessageCodes.PARAM_VALUE_BOOL, 9 },
            { DspMessageCodes.PARAM_VALUE_SELECTION, 10 },
            { DspMessageCodes.PARAM_VALUE_LINEAR_GAIN, 24 },
            { DspMessageCodes.PARAM_VALUE_INT, 24 }
        };

        /// <summary>
        /// Most entries equal their minimum, so those messages must have an exact size.
        /// CONFIGURATION_UPLOAD_REQUEST and METER_VALUE_TABLE_15BIT accept 10 to 65535 bytes.
        /// </summary>
        private static readonly Dictionary<DspMessageCodes, int> s_maximumMessageSizes = new Dictionary<DspMessageCodes, int>
        {
            { DspMessageCodes.NONE, 0 },
            { DspMessageCodes.DSP_BUILD_ID, 2 },
            { DspMessageCodes.METER_VALUE_TABLE_15BIT, UInt16.MaxValue }, // Variable length message
            { DspMessageCodes.METER_VALUE_TABLE_7BIT, 6 },
            { DspMessageCodes.METER_VALUE_TABLE_3BIT, 7 },
            { DspMessageCodes.COEFFICIENT_UPDATE_BOOL, 9 },
            { DspMessageCodes.COEFFICIENT_UPDATE_SELECTION, 10 },
            { DspMessageCodes.COEFFICIENT_ACKNOWLEDGE_BOOL, 7 },
            { DspMessageCodes.COEFFICIENT_ACKNOWLEDGE_SELECTION, 8 },
            { DspMessageCodes.CONFIGURATION_UPLOAD_REQUEST, UInt16.MaxValue }, // Variable length message 
            { DspMessageCodes.CONFIGURATION_DOWNLOAD, 8 },
            { DspMessageCodes.ZERO_CAL_REQUEST, 10 },
            { DspMessageCodes.ZERO_CAL_COMPLETE, 10 },
            { DspMessageCodes.ZERO_CAL_VALUES, 24 },
            { DspMessageCodes.GUI_VERSION_CHECK, 2 },
            { DspMessageCodes.SYSTEM_STATUS, 6 },
            { DspMessageCodes.DSP_VERSION_INFORMATION, 6 },
            { DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, 24 },
            // The version and parameter value replies: the code, then the fields their messages read.
            { DspMessageCodes.PROTOCOL_VERSION_INFORMATION, 6 },
            { DspMessageCodes.PARAM_VALUE_BOOL, 9 },
            { DspMessageCodes.PARAM_VALUE_SELECTION, 10 },
            { DspMessageCodes.PARAM_VALUE_LINEAR_GAIN, 24 },
            { DspMessageCodes.PARAM_VALUE_INT, 24 }
        };
    }
}
