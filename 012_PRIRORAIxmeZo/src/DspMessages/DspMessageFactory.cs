/*
 * Turns a raw byte array from the DSP into a typed message: it reads the code from the first two
 * bytes and calls the creator registered for that code. Message classes register their creators
 * from static constructors, so a class's Initialise must run before its messages arrive, or no
 * creator is found. Every failure path logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspMessages
{
    // This factory creates DSP messages from a byte array
    internal static class DspMessageFactory
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspMessageFactory));

        /// <summary>
        /// The first registration for a code wins; a later one is logged and ignored.
        /// </summary>
        internal static void RegisterCreator(DspMessageCodes messageCode, Func<byte[], DspMessage> creator)
        {
            lock (s_creators)
            {
                if (s_creators.ContainsKey(messageCode))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RegisterCreator: Creator already registered for Message Code {0}", messageCode);
                }
                else
                {
                    s_creators.Add(messageCode, creator);
                }
            }
        }

        internal static DspMessage CreateMessage(byte[] rawDspMessage)
        {
            // Fewer than two bytes cannot hold a code, so the buffer is rejected before
            // BitConverter reads it.
            if (rawDspMessage.Length < 2)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CreateMessage: Message too short at {0} bytes. A message must contain at least a 2 byte message code.", rawDspMessage.Length);

                return null;
            }

            // Decode the message code from the  (little endian) first two bytes.
            UInt16 messageCodeUInt16 = BitConverter.ToUInt16(rawDspMessage, 0);

            // Rejects values outside DspMessageCodes before they are cast and looked up.
            if (!Enum.IsDefined(typeof(DspMessageCodes), messageCodeUInt16))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CreateMessage: Invalid Message Code {0}", messageCodeUInt16);

                return null;
            }

            // The creator runs while the lock is held, so it must not register creators itself. A
            // creator may return null, for example on a bad size, and that null is passed on to
            // the caller.
            lock (s_creators)
            {
                if (s_creators.TryGetValue((DspMessageCodes)messageCodeUInt16, out var creator))
                {
                    // Now create the correct object from the message byte array
                    return creator(rawDspMessage);
                }
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "CreateMessage: No creator registered for Message Code {0}", messageCodeUInt16);

            return null;
        }

        /// <summary>
        /// Shared by all threads, so each access is wrapped in a lock.
        /// </summary>
        private static Dictionary<DspMessageCodes, Func<byte[], DspMessage>> s_creators = new Dictionary<DspMessageCodes, Func<byte[], DspMessage>>();
    }
}
