/*
 * Maps a meter level to a segment count by binary search over an ascending array of segment
 * thresholds, with the display direction deciding how an exact threshold match is counted.
 */
using System;

namespace PRIRORA.DeviceManagement
{
    public abstract class SegmentedMeterDriver : TileMeterDriver, IDrivesSegmentedMeter
    {
        protected double[] SegmentLevels { get; }

        protected bool ReversedDisplay { get; }

        protected SegmentedMeterDriver(double[] segmentLevels, bool reversedDisplay)
        {
            SegmentLevels = segmentLevels;
            ReversedDisplay = reversedDisplay;
        }

        public int NumSegments => SegmentLevels.Length;

        /// <summary>
        /// SegmentLevels must be sorted ascending. With levels {-40, -20, 0}, -30 returns 1, -50
        /// returns 0 and 5 returns 3. An exact -20 returns 2 bottom-up and 1 top-down. The topDown
        /// argument overrides ReversedDisplay when supplied.
        /// </summary>
        protected ushort LevelToSegmentNum(double level, bool? topDown = null)
        {
            bool td = topDown ?? ReversedDisplay;

            int i = Array.BinarySearch(SegmentLevels, level);

            if (i == ~0)
            {
                i = 0;
            }
            else if (i >= 0)
            {
                if (!td)
                {
                    i++;
                }
            }
            else
            {
                i = ~i;
            }

            return (ushort)i;
        }
    }
}
