namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// How a tile shows its time display (the tile timecode display mode setting).
    /// </summary>
    public enum TileObjectDisplayMode
    {
        Smpte
    }
}
