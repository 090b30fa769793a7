/*
 * Flag values for the six frame rates, with masks that group the drop-frame and standard rates,
 * plus helpers that test whether a value holds a single rate or includes another.
 */
using System;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [Flags]
    public enum eFrameRate
    {
        None            = 0x00,

        // specific values
        FPS24           = 0x01,
        FPS24df         = 0x08,
        FPS25           = 0x02,
        FPS25df         = 0x10,
        FPS30           = 0x04,
        FPS30df         = 0x20,

        // all drop frame rates
        Dropframes = FPS24df|FPS25df|FPS30df,
        // all standard rates
        Standard   = FPS24|FPS25|FPS30,
    }

    public static class eFrameRateHelper
    {
        public const eFrameRate Default = eFrameRate.FPS25;
        public static bool HasSingleValue(this eFrameRate frameRate)
        {
            // x & (x-1) clears the lowest set bit, so the result is None for a single flag or for
            // None itself: FPS25df (0x10) passes, while FPS24|FPS25 (0x03) gives 0x02 and fails.
            return ((frameRate & (frameRate-1)) == (eFrameRate.None));
        }


        public static bool HasValue(this eFrameRate frameRate, eFrameRate requestedValue)
        {
            // True when every bit of requestedValue is set in frameRate; asking for None always
            // gives true.
            return ((requestedValue & frameRate) == requestedValue);
        }
    }
}
