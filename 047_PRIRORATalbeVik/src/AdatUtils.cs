/*
 * Maps a sample rate to an ADAT channel count: 8 up to 48000, 4 up to 96000, 2 up to 192000 and 0
 * otherwise, so 88200 gives 4.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik
{
    public static class AdatUtils
    {
        public static int NumAdatChannels(this SampleRate sampleRate)
        {
            // A zero rate value returns 0 before SampleRateHelper.Rate is called.
            return sampleRate == 0 ? 0 : NumAdatChannels(SampleRateHelper.Rate(sampleRate));
        }

        public static int NumAdatChannels(double intSampleRate)
        {
            if (intSampleRate <= 1.0)
                return 0;

            if (intSampleRate <= 48000)
            {
                return 8;
            }
            else if (intSampleRate <= 96000)
            {
                return 4;
            }
            else if (intSampleRate <= 192000)
            {
                return 2;
            }

            return 0;
        }
    }
}
