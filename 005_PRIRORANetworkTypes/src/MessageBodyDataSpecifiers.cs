/*
 * Extension helpers that map configuration enums to numbers and related enums. They convert sample
 * rates to and from hertz through an index table and map video formats to timecode frame rates.
 * They also decide whether a solo feed reaches a given solo, AFL or PFL bus, place a solo feed
 * point before or after the fader, and check and size transfer-function FFT lengths.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    // ReSharper disable BitwiseOperatorOnEnumWithoutFlags
    public static class SampleRateHelper
    {
        /// <summary>
        /// Indexes s_rate by the enum's integer value, so the enum's values must stay in step with
        /// the table's order. A value past the table's end throws IndexOutOfRangeException.
        /// </summary>
        public static double Rate(this SampleRate sampleRate)
        {
            return s_rate[(int) sampleRate];
        }

        /// <summary>
        /// Linear search whose tolerance is double.Epsilon, so only an exact match succeeds.
        /// 48000.0 finds index 1 and returns (SampleRate)1, while 48000.5 returns null.
        /// </summary>
        public static SampleRate? ConvertToSampleRate(double rateInHz)
        {
            for (int i = 0; i < s_rate.Length; ++i)
            {
                if (Math.Abs(s_rate[i] - rateInHz) <= double.Epsilon)
                {
                    return (SampleRate)i;
                }
            }
            return null;
        }

        /// <summary>
        /// NoSampleRate yields one legend; every other rate yields two, the short description and
        /// then the full one.
        /// </summary>
        public static string[] ToLegends(this SampleRate sampleRate)
        {
            if (sampleRate == SampleRate.NoSampleRate)
            {
                return new[] {"None"};
            }
            return new[]
                   {
                       sampleRate.ToShortDescription(),
                       sampleRate.ToDescription()
                   };
        }

        private static readonly double[] s_rate = new[]
                                                  {
                                                      (double)1, (double)48000, (double)96000,
                                                      (double)32000, (double)38400, (double)44100,
                                                      (double)64000, (double)88200, (double)176400,
                                                      (double)192000,
                                                  };
    }
    public static class VideoFormatHelper
    {
        /// <summary>
        /// Frame rates are grouped by timecode base, so 50 and 60 frame formats map to the 25 and
        /// 30 fps rates. For example, Prog1080_50 gives FPS25 and NTSC60DF gives FPS30df. None and
        /// any unlisted format give null.
        /// </summary>
        public static TimecodeLib.eFrameRate? GetFrameRate(this VideoFormat videoFormat)
        {
            switch (videoFormat)
            {
                case VideoFormat.None:
                    return null;
                case VideoFormat.PAL24:
                case VideoFormat.Prog720_24:
                case VideoFormat.Prog1080_24:
                    return TimecodeLib.eFrameRate.FPS24;
                case VideoFormat.PAL25:
                case VideoFormat.Prog720_25:
                case VideoFormat.Prog1080_25:
                case VideoFormat.PAL50:
                case VideoFormat.Prog720_50:
                case VideoFormat.Prog1080_50:
                    return TimecodeLib.eFrameRate.FPS25;
                case VideoFormat.Prog720_30:
                case VideoFormat.Prog1080_30:
                case VideoFormat.Prog720_60:
                case VideoFormat.Prog1080_60:
                    return TimecodeLib.eFrameRate.FPS30;
                case VideoFormat.PAL24DF:
                case VideoFormat.Prog720_24DF:
                case VideoFormat.Prog1080_24DF:
                    return TimecodeLib.eFrameRate.FPS24df;
                case VideoFormat.NTSC30DF:
                case VideoFormat.Prog720_30DF:
                case VideoFormat.NTSC60DF:
                case VideoFormat.Prog1080_30DF:
                case VideoFormat.Prog720_60DF:
                case VideoFormat.Prog1080_60DF:
                    return TimecodeLib.eFrameRate.FPS30df;
                default:
                    return null;
            }
        }
    }

    #region Solo/PFL
    public static class SoloFeedHelpers
    {
        /// <summary>
        /// SoloBusToFeed.SoloBusNone counts as feeding every solo bus. Otherwise both the bus kind and the
        /// bus number (1 or 2) must match the regularity and regular.
        /// </summary>
        public static bool FeedsSoloBus(this SoloBusToFeed soloBusToFeed, AssignerRegularity soloBusRegularity, int soloBusRegular)
        {
            if(soloBusToFeed == SoloBusToFeed.SoloBusNone)
            {
                return true;
            }
            
            bool feedsSoloBus = false;
            // Only the three bus regularities are checked. Any other regularity, or a regular
            // other than 1 or 2, returns false. Example: PflBus2 with PerPflBus and 2 is true, but
            // PflBus2 with PerAflBus and 2 is false.
            if(soloBusRegularity == AssignerRegularity.PerSoloBus)
            {
                feedsSoloBus = (soloBusToFeed == SoloBusToFeed.SoloBus1 && soloBusRegular == 1)
                    || (soloBusToFeed == SoloBusToFeed.SoloBus2 && soloBusRegular == 2);
            }
            else if (soloBusRegularity == AssignerRegularity.PerAflBus)
            {
                feedsSoloBus = (soloBusToFeed == SoloBusToFeed.AflBus1 && soloBusRegular == 1)
                    || (soloBusToFeed == SoloBusToFeed.AflBus2 && soloBusRegular == 2);
            }
            else if (soloBusRegularity == AssignerRegularity.PerPflBus)
            {
                feedsSoloBus = (soloBusToFeed == SoloBusToFeed.PflBus1 && soloBusRegular == 1)
                    || (soloBusToFeed == SoloBusToFeed.PflBus2 && soloBusRegular == 2);
            }
            return feedsSoloBus;
        }

        /// <summary>
        /// UseBusDefault is not resolved here, so it and any unlisted value give Unknown.
        /// </summary>
        public static BusFeedRelativeToFader SoloFeedPointRelativeToFader(this PathMainSoloFeedPoint pathMainSoloFeedPoint)
        {
            switch (pathMainSoloFeedPoint)
            {
                case PathMainSoloFeedPoint.PreFader: return BusFeedRelativeToFader.BeforeFader;
                case PathMainSoloFeedPoint.PostAll:
                case PathMainSoloFeedPoint.PreToneTbInject: return BusFeedRelativeToFader.AfterFader;
                case PathMainSoloFeedPoint.UseBusDefault:
                default: return BusFeedRelativeToFader.Unknown;
            }
        }
    }
    #endregion
    public static class TfAnalyserEx
    {
        /// <summary>
        /// Relies on the enum's declaration order: every value declared between Fft1K and Fft256K
        /// is permitted.
        /// </summary>
        public static bool IsPermittedIrFftLength(this TfAnalyserFftLength fftLen)
        {
            return TfAnalyserFftLength.Fft1K <= fftLen && fftLen <= TfAnalyserFftLength.Fft256K;
        }

        /// <summary>
        /// The length is 128 times 2 to the enum's integer value, so a value of 3 gives 128 * 8 =
        /// 1024 samples. Math.Pow returns a double, which is exact for these powers of two before
        /// the cast to int.
        /// </summary>
        public static int LengthInSamples(this TfAnalyserFftLength fftLen)
        {
            return 128 * (int) Math.Pow(2, (int) fftLen);
        }
    }
}
