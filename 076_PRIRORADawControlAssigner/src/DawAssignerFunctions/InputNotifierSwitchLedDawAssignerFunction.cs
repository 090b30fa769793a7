using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A DAW key whose switch input is also passed to a switch input notifier manager, after it
    /// has gone to the DAW.
    /// </summary>
    public class InputNotifierSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        private readonly SwitchInputNotifierManager m_switchInputNotifierManager;

        public InputNotifierSwitchLedDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage,
                                                         SwitchInputNotifierManager switchInputNotifierManager)
            : base(functionId, legends, dawControlMessage)
        {
            m_switchInputNotifierManager = switchInputNotifierManager;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            base.Input(e);
            if (e is SwitchValueEventArgs switchArgs)
            {
                m_switchInputNotifierManager.NotifySwitchInput(Port, switchArgs);
            }
        }
    }
}
