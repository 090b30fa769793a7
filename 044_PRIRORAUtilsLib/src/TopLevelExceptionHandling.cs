/*
 * Runs an action or function, either at once or through a deferred wrapper, with an optional
 * thread debug name set for the call and cleared afterwards. Any exception is written to the trace
 * source as an error, labelled with the thread name or a fallback. It is rethrown only when
 * ProcessUtil.UnhandledExceptionsTerminateProcess is set; otherwise it is swallowed.
 */
using System;
using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    public static class TopLevelExceptionHandling
    {
        public static Action Wrap(Action action, TraceSource trace, string threadName = null)
        {
            // Wrap only captures the arguments; nothing runs until the returned delegate is
            // invoked.
            return () => Invoke(action, trace, threadName);
        }

        public static void Invoke(Action action, TraceSource trace, string threadName = null)
        {
            try
            {
                // Explicitly name the thread
                if (threadName != null)
                {
                    ThreadManager.AddAndSetDebugName(threadName);
                }
                action.Invoke();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "{0} failed with {1}", 
                    threadName ?? "Action", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // throw; keeps the original stack trace, and the finally block still clears
                    // the debug name.
                    throw;
                }
            }
            finally
            {
                if (threadName != null)
                {
                    ThreadManager.ClearDebugName();
                }
            }
        }

        public static Func<T> Wrap<T>(Func<T> func, TraceSource trace, string threadName = null)
        {
            return () => Invoke(func, trace, threadName);
        }

        public static T Invoke<T>(Func<T> func, TraceSource trace, string threadName = null)
        {
            try
            {
                // Explicitly name the thread
                if (threadName != null)
                {
                    ThreadManager.AddAndSetDebugName(threadName);
                }
                return func.Invoke();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "{0} failed with {1}", 
                    threadName ?? "Func<T>", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
                // A swallowed failure returns default(T), so the caller sees null for a reference
                // type or 0 for an int instead of an exception.
                return default(T);
            }
            finally
            {
                if (threadName != null)
                {
                    ThreadManager.ClearDebugName();
                }
            }
        }
    }
}
