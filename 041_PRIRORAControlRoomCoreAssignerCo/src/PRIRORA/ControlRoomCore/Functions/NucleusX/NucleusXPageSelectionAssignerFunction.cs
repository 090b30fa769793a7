/*
 * Provides a read-only assigner function for page selection. Values arrive only through
 * SetSelections, which forwards them to displays. Input from controls is ignored.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class NucleusXPageSelectionAssignerFunction : DisableableAssignerFunction
    {
        public NucleusXPageSelectionAssignerFunction(FunctionId functionId, ValueEventArgs initialValue) :
            base(functionId, DisplayAs.NucleusXPageSelectionReadOnly, initialValue, InputValidity.Absolute, OutputValidity.ReadOnly, DisplayUnits.EmphasisBars, LedColourType.None)
        {            
        }

        /// <summary>
        /// The args are sent to displays unchanged, then logged at Verbose level through the class
        /// trace source.
        /// </summary>
        public void SetSelections(LogitonixAssignerArgs.NucleusXPageSelectionValueEventArgs nucleusXPageSelectionValueEventArgs)
        {
            SendToDisplays(nucleusXPageSelectionValueEventArgs);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Updated with {0}", nucleusXPageSelectionValueEventArgs);
        }

        /// <summary>
        /// Left empty because the function is declared OutputValidity.ReadOnly, so control input
        /// changes nothing.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {            
        }

        readonly static SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NucleusXPageSelectionAssignerFunction), SourceLevels.Information);
    }
}
