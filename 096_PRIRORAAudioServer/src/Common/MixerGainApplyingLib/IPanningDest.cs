using PRIRORA.AudioServer.Common.AudioUtils;

namespace PRIRORA.AudioServer.Common.MixerGainApplyingLib
{
    /// <summary>
    /// A destination whose mixer gains a PanSection shapes, e.g. one bus feed.
    /// </summary>
    public interface IPanningDest
    {
        /// <summary>
        /// The pan section's gains changed: the destination re-applies its gains.
        /// </summary>
        void PanGainsChanged();

        /// <summary>
        /// The destination's format, or, for a destination spanning several formats, those in
        /// formats (format is then null).
        /// </summary>
        void GetDestFormats(out Format format, out Format[] formats);
    }
}
