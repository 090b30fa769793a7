/*
 * Identifies the DSP host hardware, with explicit values 0 to 15 and a Description giving display
 * text for each.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum DspHardwareVariant
    {
        /// <summary>
        /// Unknown is 0, the default for an unset value; because every value is explicit,
        /// reordering the lines keeps each member's number.
        /// </summary>
        [Description("Unknown")] Unknown = 0 ,
        [Description("Single Xeon E5-1650 (6-Core)")] SingleIntelXeonE51650 = 1,
        [Description("Single Xeon E5-2697 v2 (12-Core)")] SingleIntelXeonE52697V2 = 2,
        [Description("Single Xeon E5-1650 v2 (6-Core)")] SingleIntelXeonE51650V2 = 3,
        [Description("Dual Xeon E5-2697 v2 (Dual 12-Core)")] DualIntelXeonE52697V2 = 4,
        [Description("Dual Xeon E5-2687W v3 (Dual 10-Core)")] DualIntelXeonE52687WV3 = 5,
        [Description("Dual Xeon E5-2680 v2 (Dual 10-Core)")] DualIntelXeonE52680V2 = 6,
        /// <summary>
        /// SingleIntelXeonE52618LV4 (7) and SingleIntelXeonE52618LV4_MoboX10SRWF (13) differ only
        /// in the board named in their descriptions.
        /// </summary>
        [Description("Single Xeon E5-2618L v4 (10-Core) on X10SRi-F motherboard")] SingleIntelXeonE52618LV4 = 7,
        [Description("Single Xeon E5-2680 v4 (14-Core)")] SingleIntelXeonE52680V4 = 8,
        [Description("Single Xeon Silver 4110 (8-Core)")] SingleIntelXeonSilver4110 = 9,
        [Description("Single Atom E3845 (4-Core)")] SingleIntelAtomE3845 = 10,
        [Description("Single Xeon E5-2695 v4 (18-Core)")] SingleIntelXeonE52695V4 = 11,
        [Description("Dual Xeon E5-2650 v4 (12-Core)")] DualIntelXeonE52650V4 = 12,
        [Description("Single Xeon E5-2618L v4 (10-Core) on X10SRW-F motherboard")] SingleIntelXeonE52618LV4_MoboX10SRWF = 13,
        [Description("Single Xeon Gold 6230R (26-Core)")] SingleIntelXeonGold6230R = 14,
        [Description("Single Xeon Silver 4210R (10-Core)")] SingleIntelXeonSilver4210R = 15
    }
}
