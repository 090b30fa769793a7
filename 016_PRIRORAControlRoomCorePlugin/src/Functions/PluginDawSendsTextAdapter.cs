/*
 * Shows a DAW send's on/off state as text. The constructor creates a read-only string function and
 * assigns an event control to the sends function, whose Prepare and Display events drive the text.
 * Prepare decides whether input is valid, and Display writes text only while it is.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginDawSendsTextAdapter
    {
        private readonly ReadonlyStringAssignerFunction m_stringAssignerFunction;
        /// <summary>
        /// Starts false and becomes true only after a Prepare whose input is not Invalid, so
        /// Display values that arrive first are ignored.
        /// </summary>
        private bool m_isInputValid;

        /// <summary>
        /// The <see cref="ReadonlyStringAssignerFunction"/> for the String Adapter
        /// </summary>
        public ReadonlyStringAssignerFunction PluginDawSendsTextAdapterFunction => m_stringAssignerFunction;

        public PluginDawSendsTextAdapter(FunctionId sendsFuncId, FunctionId textAdapterFuncId)
        {
            m_stringAssignerFunction = new ReadonlyStringAssignerFunction(textAdapterFuncId.Name, textAdapterFuncId.Regularity, textAdapterFuncId.Regular);

            m_isInputValid = false;

            var eventControl = new EventAssignerControl(sendsFuncId.Name + ".AdapterControl", sendsFuncId.Regularity, sendsFuncId.Regular, 0);
            eventControl.PrepareChanged += UpdateTextFromPrepare;
            eventControl.DisplayChanged += UpdateTextFromDisplay;

            Assigner.TheAssigner.AssignById(eventControl, sendsFuncId);
        }

        private void UpdateTextFromPrepare(object sender, PrepareEventArgs e)
        {
            // Invalid input blanks the text and blocks later Display updates until a Prepare with
            // valid input arrives.
            if (e.InputValid == InputValidity.Invalid)
            {
                m_stringAssignerFunction.SendValue("");
                m_isInputValid = false;
            }
            else
            {
                m_isInputValid = true;
            }
        }

        private void UpdateTextFromDisplay(object sender, ValueEventArgs e)
        {
            if (e is LedValueEventArgs led && m_isInputValid)
            {
                // An LED status of On gives "SEND ON" and any other status "SEND OFF"; non-LED
                // values leave the text unchanged.
                m_stringAssignerFunction.SendValue(led.LedStatus == LedStatus.On ? "SEND ON" : "SEND OFF");
            }
        }
    }
}
