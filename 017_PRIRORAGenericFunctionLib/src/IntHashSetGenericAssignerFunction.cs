/*
 * Turns a linked raw input that carries an integer hash set into this assigner's value, displayed
 * as an int hash set with no units. AssignerAction ignores the current display and ungrouped
 * values. For any input that is not an IntHashSetValueEventArgs, it traces the actual type and the
 * current stack trace, then throws ArgumentOutOfRangeException.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class IntHashSetGenericAssignerFunction : GenericAssignerFunction
    {
        public IntHashSetGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            IntHashSetGenericFunction genFunc)
                : base(functionId, DisplayAs.IntHashSet, legends, genFunc, DisplayUnits.None) { }

        public IntHashSetGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            IntHashSetGenericFunction genFunc)
                : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            if(!(linkedRawInputVal is IntHashSetValueEventArgs intHashSetValEventArgs))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an IntHashSetValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not an IntHashSetValueEventArgs");
            }

            // Wraps the input's IntHashSetValue in a new IntHashSetValueEventArgs, and
            // ignoreAction stays false on this path.
            return new IntHashSetValueEventArgs(intHashSetValEventArgs.IntHashSetValue);
        }


        /// <summary>
        /// Static, so every instance writes to one trace source named after the class.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(IntHashSetGenericAssignerFunction));
    }
}
