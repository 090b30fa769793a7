/*
 * Reports broken invariants without throwing. Every Assert overload funnels into Assert(bool,
 * string). On a false condition it builds a message that includes the current stack trace and
 * writes it to the registered TraceSource as an Error event, or to the console when no source is
 * registered. Execution always continues after a failed assert. ForAll, ForAny and Any are
 * separate null-checked wrappers over LINQ.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class PriroraAssert
    {
        private static TraceSource s_traceSource;

        public static void RegisterTraceSource(TraceSource traceSource)
        {
            // A second registration only logs a failure through the first source, then replaces
            // that source anyway.
            Assert(s_traceSource == null, "Assert TraceSource already set.");
            s_traceSource = traceSource;
        }

        /// <summary>
        /// The compiler removes calls wherever the caller is built without DEBUG, so the argument
        /// expressions are not evaluated there either.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugOnlyAssert(bool condition)
        {
            Assert(condition);
        }

        [Conditional("DEBUG")]
        public static void DebugOnlyAssert(bool condition, string message)
        {
            Assert(condition, message);
        }

        public static void Fail(string message)
        {
            Assert(false, message);
        }

        public static void Assert(bool condition)
        {
            Assert(condition, null);
        }

        public static void Assert(bool condition, string message)
        {
            bool hasMessage = !string.IsNullOrEmpty(message);
            if (condition == false)
            {
                // For a false condition with message "x" this yields "Assert failure: x" followed
                // by a newline and Environment.StackTrace; a null or empty message leaves off the
                // colon part.
                string msg ="Assert failure";
                if( hasMessage)
                {
                    msg += ": " + message;
                }
                msg += Environment.NewLine + Environment.StackTrace;
                if( s_traceSource != null)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, msg );
                }
                else
                {
                    Console.WriteLine(msg);
                }
            }           
        }

        /// <summary>
        /// Empty input returns true, as Enumerable.All does, while ForAny on empty input returns
        /// false.
        /// </summary>
        public static bool ForAll<T>( IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            if (enumerable==null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }
            if (predicate==null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }
            return enumerable.All(predicate);
        }

        public static bool ForAny<T>(IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }
            return enumerable.Any(predicate);
        }

        public static bool Any<T>(IEnumerable<T> enumerable)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }
            return enumerable.Any();
        }
    }
}
