namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the de-noiser attack: Slow 0, Fast 1.
    /// </summary>
    public enum DeNoiserAttack
    {
        Slow = 0,
        Fast = 1
    }
}
