/*
 * Handles text-entry values. AssignerAction accepts only TextValueEventArgs, returns a new event
 * args object holding the same text and never ignores an accepted input. Any other input type is
 * logged as an error and thrown as an exception.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function to edit text values
    /// </summary>
    public class TextGenericAssignerFunction : GenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TextGenericAssignerFunction");
        public TextGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            TextGenericFunction genFunc)
            : base(
                functionId,
                DisplayAs.DisplayAsTextEntry,
                legends,
                genFunc,
                DisplayUnits.DisplayUnitsText)
        {
        }
        public TextGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            TextGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            ignoreAction = false;
            // A non-text input is logged with its runtime type and then thrown, rather than
            // ignored.
            if (!(linkedRawInputVal is TextValueEventArgs textVal))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not a TextValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a TextValueEventArgs");
            }

            // The text is copied into a new TextValueEventArgs instead of returning the input
            // object itself.
            ValueEventArgs preConvertVal = new TextValueEventArgs(textVal.TxtValue);
            return preConvertVal;
        }
    }
}
