/*
 * Selects broadband (0) or band-split (1) de-essing.
 */
namespace PRIRORA.NetworkTypes
{
    public enum DeEsserCompressionMode
    {
        BroadBand = 0,
        BandSplit = 1
    }
}
