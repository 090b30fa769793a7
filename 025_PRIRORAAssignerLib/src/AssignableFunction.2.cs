using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public enum FunctionEnableState
    {
        Disabled,
        Enabled
    };

    /// <summary>
    /// Raised with a variable's name and its new value.
    /// </summary>
    public delegate void AssignerVariableValueChanged<T>(string name, T value);
}
