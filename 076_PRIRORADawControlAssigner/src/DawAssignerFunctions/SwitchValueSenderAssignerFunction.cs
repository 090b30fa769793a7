using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// Shows its controls the switch values a SwitchInputNotifierManager passes on; it takes no
    /// input.
    /// </summary>
    public class SwitchValueSenderAssignerFunction : AssignerFunction
    {
        public SwitchValueSenderAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.DisplayAsSwitchInputNotifier, null, InputValidity.Invalid, OutputValidity.Valid)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
        }
    }
}
