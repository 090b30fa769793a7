namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// A tile that can send media keys (volume and transport) to the computer it is plugged into.
    /// </summary>
    public interface IEmulatesMediaKeys
    {
        void SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport);
    }

    /// <summary>
    /// The volume media key sent with a transport key. No caller names a key yet, and the tile
    /// message that carries them is not known, so only the no-key value stands here.
    /// </summary>
    public enum MediaKeysVolume : byte
    {
        None = 0
    }

    /// <summary>
    /// The transport media key sent with a volume key. Only the no-key value stands here, as for
    /// <see cref="MediaKeysVolume"/>.
    /// </summary>
    public enum MediaKeysTransport : byte
    {
        None = 0
    }
}
