/*
 * Builds the function a DoublePressRejectSwitch exposes: a switch that accepts input and shows
 * output, starting at the given LED value and colour, and holding the adaptor, the press reject
 * threshold and the legends.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    public partial class DoublePressRejectSwitch
    {
        private partial class DoublePressRejectSwitchFunction
        {
            public DoublePressRejectSwitchFunction(FunctionId functionId, DoublePressRejectSwitch adaptor, ulong pressRejectThresholdMs,
                                                   LedValueEventArgs initialValue, LedColourType baseColour, string[] legends)
                : base(functionId, DisplayAs.Switch, initialValue, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None, baseColour, true)
            {
                m_adaptor = adaptor;
                // The threshold is in milliseconds and is stored as given, with no range check.
                m_pressRejectThresholdMs = pressRejectThresholdMs;
                AddLegends(legends);
            }
        }
    }
}
