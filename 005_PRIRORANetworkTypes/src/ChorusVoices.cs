namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Maps chorus voice counts to 0 to 3, so Two is stored as 0.
    /// </summary>
    public enum ChorusVoices
    {
        Two = 0,
        Four = 1,
        Six = 2,
        Eight = 3
    }
}
