/*
 * Defines the TfAnalyser settings: averaging mode, FFT length, which graph to show and how to draw
 * the impulse response, each member with its display text in a DescriptionAttribute.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum TfAnalyserAveragingMode
    {
        [Description("Magnitude")]
        Polar = 0,
        [Description("Magn. & Phase")]
        Complex,
    }

    public enum TfAnalyserFftLength
    {
        [Description("128")]
        Fft128 = 0,
        [Description("256")]
        Fft256,
        [Description("512")]
        Fft512,
        [Description("1k")]
        Fft1K,
        [Description("2k")]
        Fft2K,
        [Description("4k")]
        Fft4K,
        [Description("8k")]
        Fft8K,
        [Description("16k")]
        Fft16K,
        [Description("32k")]
        Fft32K,
        [Description("64k")]
        Fft64K,
        [Description("128k")]
        Fft128K,
        [Description("256k")]
        Fft256K,
        [Description("512k")]
        Fft512K,
        /// <summary>
        /// lg1024 and lg262144 are second names for Fft1K (3) and Fft256K (11) with the same
        /// descriptions, so a description lookup gives "1k" or "256k" whichever name Enum.ToString
        /// returns. Lengths double per step, e.g. 128 × 2^3 = 1024 for Fft1K and 128 × 2^11 =
        /// 262144 for Fft256K.
        /// </summary>
        [Description("1k")] lg1024 = Fft1K,
        [Description("256k")] lg262144 = Fft256K,
    }

    public enum TfAnalyserGraph
    {
        /// <summary>
        /// None is 0, so default(TfAnalyserGraph) is the no-graph choice.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("Magnitude")]
        Mag,
        [Description("Phase")]
        Phase,
        [Description("Impulse Response")]
        Ir,
    }

    public enum TfAnalyserIrDisplayMode
    {
        [Description("Linear")]
        Linear = 0,
        [Description("Log")]
        Log,
        [Description("ETC")]
        Etc,
    }
}
