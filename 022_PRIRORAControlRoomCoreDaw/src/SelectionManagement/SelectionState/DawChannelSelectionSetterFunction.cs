/*
 * Assigner function that takes an integer channel regular as input and passes it to a shared
 * DawChannelSelectionSetter, which taps that channel's selection.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState
{
    public class DawChannelSelectionSetterFunction : AssignerFunction
    {
        private readonly DawChannelSelectionSetter m_dawChannelSelectionSetter;

        public DawChannelSelectionSetterFunction(string functionName, int dawRegular, DawChannelSelectionSetter selectionSetter) : base(new FunctionId(functionName, AssignerRegularity.Dynamic8BitType, dawRegular, 0), DisplayAs.ContinuousValue, null, InputValidity.ContinuousValue, OutputValidity.ContinuousValue,
            DisplayUnits.Integer, LedColourType.Off, true)
        {
            m_dawChannelSelectionSetter = selectionSetter;
        }

        /// <summary>
        /// Only IntValueEventArgs inputs are acted on; any other type fails an assert and selects
        /// nothing.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            if (e is IntValueEventArgs selectionArgs)
            {
                m_dawChannelSelectionSetter.SendSelectionOnValueForChannel(selectionArgs.IntValue);
            }
            else
            {
                PriroraAssert.Fail($"{nameof(DawChannelSelectionSetter)}: Bad {nameof(Input)}() type" + e.GetType());
            }
        }
    }
}
