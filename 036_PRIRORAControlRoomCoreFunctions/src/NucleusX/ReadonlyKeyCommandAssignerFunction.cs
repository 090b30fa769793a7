/*
 * Defines a disableable assigner function that shows a key-command value with no label, dialog or
 * units and with its LEDs off, and refuses input. Each Input call only writes an error trace and
 * does not change the value.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class ReadonlyKeyCommandAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// The trace source is named after PredefinedShortcuts, so this class's messages appear
        /// under that name.
        /// </summary>
        private static SeverityTraceSource s_trace = new SeverityTraceSource(typeof(PredefinedShortcuts).Name, SourceLevels.Information);

        public ReadonlyKeyCommandAssignerFunction(string name,
                                                  AssignerRegularity regularity,
                                                  int regular,
                                                  int index,
                                                  KeyCommandValueEventArgs initialValue) :
        base(name, regularity, regular, index, DisplayAs.NoLabelNoDialog, initialValue, 
             InputValidity.Ignored, OutputValidity.Always, DisplayUnits.NoUnits, LedColourType.Off)
        { 
        }

        protected internal override void Input(ValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "Read-only function cannot accept input.");
        }
    }
}
