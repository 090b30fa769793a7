/*
 * Event data carrying a settable percentage, which defaults to 0 and is stored as given without a
 * range check.
 */
using System;
namespace PRIRORA.UtilsLib
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int percentProgress = 0)
        {
            PercentProgress = percentProgress;
        }
        public int PercentProgress { get; set; }
    }
}
