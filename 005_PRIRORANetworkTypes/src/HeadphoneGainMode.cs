using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Headphone gain trim. Standard = no trim, High Sensitivity = +10 dB, High Impedance = -10 dB
    /// </summary>
    public enum HeadphoneGainMode
    {
        /// <summary>
        /// Standard is 0 and applies no trim. The numbers are explicit and the Description is the
        /// label shown.
        /// </summary>
        [Description("Standard")] Standard = 0,
        [Description("High Sensitivity")] HighSensitivity = 1,
        [Description("High Impedance")] HighImpedance = 2,

        // Names the later parts (033) use for the three written modes.

        [Description("Standard")] Mode0_10dB = Standard,
        [Description("High Sensitivity")] Mode0_20dB = HighSensitivity,
        [Description("High Impedance")] Mode0_40dB = HighImpedance,
    }
}
