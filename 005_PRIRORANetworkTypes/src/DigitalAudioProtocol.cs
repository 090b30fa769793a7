namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects a digital audio protocol; 0 means none, then Adat is 1 and Spdif is 2.
    /// </summary>
    public enum DigitalAudioProtocol
    {
        NoDigitalAudioProtocol = 0,
        Adat = 1,
        Spdif = 2
    }
}
