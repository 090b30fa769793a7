/*
 * Two states; the other four names are aliases equal to Disabled or Enabled.
 */
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public enum FunctionEnableState
    {
        Disabled,
        Enabled,
        Disable = Disabled,
        Enable = Enabled,
        FullyDisabled = Disabled,
        FullyEnabled = Enabled,
    };
}
