/*
 * Assigner function that forwards NucleusX page-selection values to its displays. Values reach it
 * in two ways: through SetSelections, which pushes the value and logs it at verbose level, or
 * through Input, which first checks the argument type.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class UfPageSelectionAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Passes fixed settings to the base: shown as a V-pot, all input and output values valid,
        /// units in points, and no LED colour.
        /// </summary>
        public UfPageSelectionAssignerFunction(FunctionId functionId, ValueEventArgs initialValue) :
        base(functionId, DisplayAs.DisplayVpot, initialValue, InputValidity.AllValidValues, OutputValidity.AllValidValues, DisplayUnits.Points, LedColourType.None)
        {
        }

        public void SetSelections(LogitonixAssignerArgs.NucleusXPageSelectionValueEventArgs ufPageSelectionValueEventArgs)
        {
            // Sends to the displays before logging, so the log line records a value that has
            // already been sent.
            SendToDisplays(ufPageSelectionValueEventArgs);
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Updated with {0}", ufPageSelectionValueEventArgs);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Page selections arrive only as NucleusXPageSelectionValueEventArgs; any other argument
            // type is logged and dropped rather than forwarded.
            var args = e as  LogitonixAssignerArgs.NucleusXPageSelectionValueEventArgs;
            if(args != null)
            {
                SendToDisplays(args);
            }
            else
            {
                // Logs the runtime type of the argument that arrived, which shows which sender
                // passed the wrong type.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("Input expected ValueEventArgs of type NucleusXPageSelectionValueEventArgs, instead received {0}.", e.GetType()));
            }
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(UfPageSelectionAssignerFunction), System.Diagnostics.SourceLevels.Information);
    }
}
