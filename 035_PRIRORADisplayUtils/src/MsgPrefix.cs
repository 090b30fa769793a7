/*
 * Looks up the text to put before a message by the message's runtime type, and gives an empty
 * string for any type not in the table.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    public static class MsgPrefix
    {
        public static string GetMsgPrefix(MsgEventArgs msg)
        {
            var prefix = string.Empty;

            // Matching is on the exact type, so a class derived from one of these four gets no
            // prefix.
            if (s_prefixes.TryGetValue(msg.GetType(), out var nxtPre))
            {
                prefix = nxtPre;
            }

            return prefix;
        }

        private static readonly Dictionary<Type, string> s_prefixes = new Dictionary<Type, string>
        {
            { typeof(ErrorMsgEventArgs), "ERROR: " },
            { typeof(WarningMsgEventArgs), "Warning: " },
            { typeof(DebugMsgEventArgs), "Debug: " },
            { typeof(DebugErrorMsgEventArgs), "DEBUG: " },
        };
    }
}
