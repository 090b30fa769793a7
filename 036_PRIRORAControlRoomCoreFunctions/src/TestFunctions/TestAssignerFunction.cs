/*
 * Base class for the test assigner functions that fixes the display shape, validity modes, units,
 * LED colour and the final flag passed to AssignerFunction. The first instance finds or adds the
 * TestFunctions console level in the Interp singleton and keeps it in the static RootCmdLevel,
 * which subclasses use in their own constructors.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Functions.TestFunctions
{
    public class TestAssignerFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TestAssignerFunction");

        protected static CmdLevel RootCmdLevel { get; set; }

        public TestAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue = null)
            : base(name, regularity, regular, index, DisplayAs.Circle, initialValue, InputValidity.InputValidityCanBeNoneAndInputValueChangesAreReported,
                   OutputValidity.OutputValidityCanBeNone, DisplayUnits.Decibels, LedColourType.Grn, true)
        {
            if (RootCmdLevel == null)
            {
                RootCmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("TestFunctions", "Access to Test Function Commands.");
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TestFunc {0} {1}", Id.Name, e);
        }
    }
}
