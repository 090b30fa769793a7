namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects how cues are locked, 0 to 2, with Individual first.
    /// </summary>
    public enum CueLockMode
    {
        Individual = 0,
        AllLocked = 1,
        AllUnlocked = 2
    }
}
