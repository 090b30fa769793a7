namespace PRIRORA.Severity
{
    /// <summary>
    /// Event ids passed to SeverityTraceSource.TraceEvent.
    /// </summary>
    public static class SeverityCategories
    {
        public const int None = 0;
    }
}
