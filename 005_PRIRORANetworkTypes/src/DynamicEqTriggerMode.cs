using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects when a dynamic EQ triggers: Above is 0, then Below is 1 and Auto is 2 by position.
    /// </summary>
    public enum DynamicEqTriggerMode
    {
        [Description("Above")] Above = 0,
        [Description("Below")] Below,
        [Description("Auto")] Auto
    }
}
