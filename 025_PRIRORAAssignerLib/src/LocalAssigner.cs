/*
 * LocalAssigner resolves functions only from the base class's own registry, never through a remote
 * assigner, and times every assignment. FindFunction logs an error when handed a network id that
 * points elsewhere, but still looks it up locally by hash. AssignByIdOrByReference delegates to
 * the base, logs failures, and adds elapsed Stopwatch ticks and a call count to the totals that
 * the stats command averages.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A local only version of the Assigner.
    /// </summary>
    public class LocalAssigner : Assigner
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("LocalAssigner", SourceLevels.Information);

        protected LocalAssigner(int controlDictionarySize,
           int functionDictionarySize, 
           IAssignerLatencyManager latencyManager = null,
           bool singleThreadInput = false)
            : base(controlDictionarySize, functionDictionarySize, latencyManager, singleThreadInput)
        {
        }
        public override ServerLocation Location => ServerLocation.LocalServer;


        /// <summary>
        /// Look for the function locally and return it if found. Don't look via a remote assigner
        /// server.
        /// </summary>
        protected internal override AssignableFunction FindFunction(FunctionId functionId)
        {
            // Only a NetworkFunctionId with a non-local location is reported; a plain FunctionId
            // passes without a message.
            if((functionId is NetworkFunctionId networkFunctionId) &&
               (networkFunctionId.Location != AssignerFunctionLocation.LocalServer))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                  $"FindFunction for function [{functionId}] passed location [{networkFunctionId.Location}]" +
                                  $" but expected [{AssignerFunctionLocation.LocalServer}].");
            }

            // The lookup is by hash alone, so a function registered with a different location is
            // still returned; an unregistered id yields null.
            return ((IAssignerInternals) this).FindFunctionLocally(functionId);
        }

        protected override void AssignByIdOrByReference(ControlId controlId,
                                                        FunctionId functionId,
                                                        AssignableControl control = null,
                                                        AssignableFunction assignableFunction = null)
        {
            // Raw Stopwatch ticks; StatsCmd converts the summed ticks to milliseconds.
            var startTime = Stopwatch.GetTimestamp();
            try
            {
                base.AssignByIdOrByReference(controlId, functionId, control, assignableFunction);
                return;
            }
            catch(Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                  "AssignByIdOrByReference FAILED assigning Function:[{0}] -> Control:[{1}]",
                                  functionId, controlId);
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0}", e);

                // Rethrow only when the process is set to terminate on unhandled exceptions;
                // otherwise the failure is logged and swallowed.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }

                return;
            }
            finally
            {
                // Runs on success, on a swallowed failure and on a rethrow alike, so failed calls
                // also count toward the average time.
                RecordAssignMetrics(startTime);
            }
        }
    }
} //PRIRORA.AssignerLib
