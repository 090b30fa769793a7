/*
 * Passes a function-id value from a linked input straight through as this assigner's value,
 * displayed as a function id with no units. AssignerAction accepts only a
 * FunctionIdValueEventArgs; for any other type it traces the type and throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class FunctionIdGenericAssignerFunction : GenericAssignerFunction
    {
        public FunctionIdGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            FunctionIdGenericFunction genFunc)
                : base(functionId, DisplayAs.FunctionId, legends, genFunc, DisplayUnits.None) { }

        public FunctionIdGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            FunctionIdGenericFunction genFunc)
                : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            if(!(linkedRawInputVal is FunctionIdValueEventArgs functionIdValEventArgs))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an FunctionIdValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a FunctionIdValueEventArgs");
            }

            // Unlike the enum and int-hash-set assigners, this returns the incoming object itself
            // rather than a new one, so the caller gets back the same instance it passed in.
            return functionIdValEventArgs;
        }


        /// <summary>
        /// Static, so all instances share one trace source, which this class uses only for the
        /// type-mismatch error.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FunctionIdGenericAssignerFunction));
    }
}
