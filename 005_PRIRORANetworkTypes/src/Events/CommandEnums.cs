/*
 * Defines how GPI inputs, GPI outputs and user keys behave when triggered. Each member has a
 * Description attribute that gives its display text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes.Events
{
    public enum GpiInputAction
    {
        [Description("Unknown")] Unknown,
        [Description("Latching")] Latching,
        [Description("Momentary")] Momentary,
        [Description("Latch-On-Hold")] LatchOnHold,
        [Description("Momentary-On-Hold")] MomentaryOnHold
    }

    public enum GpiOutputAction
    {
        [Description("Unknown")] Unknown,
        [Description("Latching")] Latching,
        [Description("Momentary")] Momentary,
        [Description("Pulse")] Pulse,
        [Description("Turn On")] TurnOn,
        [Description("Turn Off")] TurnOff
    }

    /// <summary>
    /// Unlike the two GPI enums, this one has no Unknown member, so a default-valued UserKeyAction
    /// (0) is Latching.
    /// </summary>
    public enum UserKeyAction
    {
        [Description("Latching")] Latching,
        [Description("Momentary")] Momentary,
        [Description("Latch-On-Hold")] LatchOnHold,
        [Description("Momentary-On-Hold")] MomentaryOnHold
    }
}
