using System;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    public static class ProcessingBlockUtils
    {
        /// <summary>
        /// dB to a linear gain factor: 0 dB gives 1, -6 dB about 0.5, and the fader-off -10000 dB
        /// a factor of 0.
        /// </summary>
        public static double DBToGain(double db)
        {
            return Math.Pow(10.0, db / 20.0);
        }
    }
}
