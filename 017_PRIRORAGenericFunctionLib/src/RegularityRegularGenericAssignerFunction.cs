/*
 * Handles assigner values that select a regularity together with a regular. AssignerAction accepts
 * only RegularityRegularValueEventArgs and returns a fresh copy of its two fields. Any other type
 * is logged with a stack trace and then thrown as an exception. CollatePrepareData creates a
 * RegularityRegularPrepareEventArgs when none exists and copies the generic function's valid
 * regularities into it before the base collation runs.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function to select between regularities and regulars
    /// </summary>
    public class RegularityRegularGenericAssignerFunction : GenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RegularityRegularGenericAssignerFunction");
        public RegularityRegularGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            RegularityRegularGenericFunction genFunc,
            DisplayAs displayAs = DisplayAs.DisplayAsList)
            : base(
                functionId,
                displayAs,
                legends,
                genFunc,
                DisplayUnits.DisplayUnitsText)
        {
        }
        public RegularityRegularGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            RegularityRegularGenericFunction genFunc,
            DisplayAs displayAs = DisplayAs.DisplayAsList)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs)
        {
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            ignoreAction = false;
            // Wrong input types are treated as a hard error rather than an ignored action: two
            // error traces are written, the second with the stack trace, and then the exception is
            // thrown.
            if (!(linkedRawInputVal is RegularityRegularValueEventArgs raw))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an RegularityRegularValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a RegularityRegularValueEventArgs");
            }

            AssignerRegularity curRegularity = raw.Regularity;
            int curRegular = raw.Regular;
            // Only the regularity and regular are carried over, into a new event args object, and
            // ignoreAction stays false for every accepted input.
            ValueEventArgs preConvertVal = new RegularityRegularValueEventArgs(curRegularity, curRegular);
            return preConvertVal;
        }

        protected override void CollatePrepareData()
        {
            // A missing prepare data object is created here, so the valid regularities have
            // somewhere to go.
            if (PrepareData == null)
            {
                PrepareData = new RegularityRegularPrepareEventArgs();
            }
            var rrPrepData = PrepareData as RegularityRegularPrepareEventArgs;
            var rrgFunc = GenericFunction as RegularityRegularGenericFunction;
            // The valid regularities are copied from the generic function each time collation
            // runs, and then the base collation runs on the same prepare data object.
            rrPrepData.ValidRegularities = rrgFunc.ValidRegularities;
            base.CollatePrepareData();
        }
    }
}
