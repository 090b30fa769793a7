/*
 * Converts a linked raw input into an enum value for an assigner whose generic function is an
 * EnumGenericFunction<TEnum>, and adds that function's valid entries to the prepare data.
 * AssignerAction accepts only an EnumValueEventArgs<TEnum>; for any other input it traces the
 * actual type, TEnum and the stack trace, then throws. CollatePrepareData makes sure PrepareData
 * holds an EnumPrepareEventArgs<TEnum> before the base class collates the rest.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics;

namespace PRIRORA.GenericFunctionLib
{
    public class EnumGenericAssignerFunction<TEnum> : GenericAssignerFunction
        where TEnum : struct
    {
        public EnumGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            EnumGenericFunction<TEnum> genFunc,
            DisplayAs displayAs = DisplayAs.EnumList)
                : base(functionId, displayAs, legends, genFunc, DisplayUnits.None) { }

        public EnumGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            EnumGenericFunction<TEnum> genFunc,
            DisplayAs displayAs = DisplayAs.EnumList)
                : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs) { }

        /// <summary>
        /// The current display and ungrouped values are ignored, so the result depends only on the
        /// linked input, and ignoreAction is false whenever a value is returned.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            if(!(linkedRawInputVal is EnumValueEventArgs<TEnum> enumValEventArgs))
            {
                EnumGenericAssignerFunctionTrace.s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an EnumValueEventArgs, it is {0}, TEnum is {1}", linkedRawInputVal.GetType(), typeof(TEnum));
                EnumGenericAssignerFunctionTrace.s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not an EnumValueEventArgs");
            }

            // A new EnumValueEventArgs is built from the input's EnumValue rather than handing
            // back the incoming object.
            return new EnumValueEventArgs<TEnum>(enumValEventArgs.EnumValue);
        }

        protected override void CollatePrepareData()
        {
            // PrepareData is created only on the first call, and later calls refresh
            // ValidEnumEntries on that same object.
            if(PrepareData == null)
            {
                PrepareData = new EnumPrepareEventArgs<TEnum>();
            }

            EnumPrepareEventArgs<TEnum> enumPrepEventArgs = PrepareData as EnumPrepareEventArgs<TEnum>;
            EnumGenericFunction<TEnum> enumGenericFunction = GenericFunction as EnumGenericFunction<TEnum>;
            enumPrepEventArgs.ValidEnumEntries = enumGenericFunction.ValidEntries;

            // Runs last, so ValidEnumEntries is already set when the base collates its part.
            base.CollatePrepareData();
        }
    }
}
