/*
 * Key command assigner function shown as a button description; its value comes from the
 * constructor, and its Input logs an error instead of applying anything.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    ///     A read-only key command function that rejects any input.
    /// </summary>
    internal class ReadonlyKeyCommandAssignerFunction : DisableableAssignerFunction
    {
        private static SeverityTraceSource s_trace = new SeverityTraceSource("PredefinedShortcuts", SourceLevels.Information);

        public ReadonlyKeyCommandAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, KeyCommandValueEventArgs initialValue) : base(name, regularity, regular, index, DisplayAs.ButtonDescription, initialValue)
        {
        }

        /// <summary>
        /// Every input is dropped; the error is logged under the PredefinedShortcuts trace source.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "Read-only function cannot accept input.");
        }
    }
}
