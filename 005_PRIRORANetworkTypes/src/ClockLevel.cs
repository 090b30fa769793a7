namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the Main (0) or Fallback (1) clock level.
    /// </summary>
    public enum ClockLevel
    {
        Main,
        Fallback
    }
}
