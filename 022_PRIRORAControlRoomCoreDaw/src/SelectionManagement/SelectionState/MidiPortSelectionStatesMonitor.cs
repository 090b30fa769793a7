/*
 * Supplies the regularities and control regulars that let SelectionStatesMonitor track per-channel
 * selection for one DAW control MIDI port.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState
{
    public class MidiPortSelectionStatesMonitor : SelectionStatesMonitor
    {
        public MidiPortSelectionStatesMonitor(string functionName, string listenerControlName, int regular) : base(functionName, listenerControlName, regular)
        {
        }

        /// <summary>
        /// These are fixed values, not constructor state, so they can be read safely while the base
        /// constructor is running.
        /// </summary>
        protected override AssignerRegularity FunctionRegularity => AssignerRegularity.Dynamic16BitType;
        protected override AssignerRegularity ControlRegularity => AssignerRegularity.NonRelativeNotANumberType;

        protected override IEnumerable<int> GetAssignerControlRegulars(int regular) =>
            RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(regular);
    }
}
