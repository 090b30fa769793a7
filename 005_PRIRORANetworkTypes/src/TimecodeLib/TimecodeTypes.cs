/*
 * Timecode frame rates and timecode sources are bit flags, so several can be combined in one
 * value.
 */
using System;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// Each rate has its own bit; for example, FPS25 | FPS30df = 0b00100010 = 34, and None (0)
    /// means no rate is set.
    /// </summary>
    [Flags]
    public enum eFrameRate
    {
        [Description("Unknown")]       None = 0,
        [Description("24fps")]         FPS24 = 0b00000001,
        [Description("PAL")]           FPS25 = 0b00000010,
        [Description("NTSC NDF")]      FPS30 = 0b00000100,
        [Description("24fps DF")]      FPS24df = 0b00001000,
        [Description("PAL DF")]        FPS25df = 0b00010000,
        [Description("NTSC DF")]       FPS30df = 0b00100000
    }

    /// <summary>
    /// There is no zero member, so a value with no sources set formats as "0" instead of as a name.
    /// </summary>
    [Flags]
    public enum TimecodeSourceNames
    {
        RS422   = 0b0001,
        MTC     = 0b0010,
        LTC     = 0b0100,
        Internal = 0b1000
    }
}
