/*
 * Lists ratio choices numbered 0 to 9 by position, each with a Description giving its display
 * text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum BlitzerNominalRatio
    {
        /// <summary>
        /// One is 0 and Blitz is 9; inserting a member renumbers every member after it.
        /// </summary>
        [Description("1:1")] One,
        [Description("1.5:1")] OneFive,
        [Description("2:1")] Two,
        [Description("3:1")] Three,
        [Description("4:1")] Four,
        [Description("6:1")] Six,
        [Description("8:1")] Eight,
        [Description("10:1")] Ten,
        [Description("20:1")] Twenty,
        [Description("BLITZ!")] Blitz
    }
}
