/*
 * Lists the sync sources, numbered from 0 for Internal up to 11 in declaration order. The aliases
 * after the last member only add spellings, e.g. SuperClock is Word (1), and PAL and Pal are
 * VideoPal (3).
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum SyncSource
    {
        Internal = 0,
        Word,
        Aes,
        VideoPal,
        VideoNtsc,
        Madi,
        Ocp,
        Blacklight,
        Dante,
        MadiOnBlacklight,
        Video,
        [Description("ADAT")]
        Adat,
        [Description("ADAT")] ADAT = Adat,
        AES = Aes,
        BliiMadi = MadiOnBlacklight,
        BliiXLight = Blacklight,
        DanteExpander = Dante,
        MADI = Madi,
        NTSC = VideoNtsc,
        Ntsc = VideoNtsc,
        PAL = VideoPal,
        Pal = VideoPal,
        SuperClock = Word,
    }
}
