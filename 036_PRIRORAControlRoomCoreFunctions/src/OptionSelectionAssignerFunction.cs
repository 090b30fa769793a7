/*
 * Integer assigner function shown as a number button, limited to min..max and starting at min.
 * Each input it receives is recorded in m_selection and echoed to the displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions
{
    internal class OptionSelectionAssignerFunction : IntAssignerFunction
    {
        private int m_selection;

        public OptionSelectionAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, int min = 0, int max = int.MaxValue) : base(name, 
            regularity, regular, index, DisplayAs.NumberButton, new IntValueEventArgs(min), min, max, InputValidity.Validate, OutputValidity.Validate)
        {
            // Matches the initial event value that is passed to the base constructor.
            m_selection = min;
        }

        protected override void IntInput(IntValueEventArgs e)
        {
            m_selection = e.IntValue;
            SendToDisplays(e);
        }
    }
}
