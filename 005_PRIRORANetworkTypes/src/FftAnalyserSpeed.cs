namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the FFT analyser speed: Slow 0, Fast 1, Impulse 2.
    /// </summary>
    public enum FftAnalyserSpeed
    {
        Slow = 0,
        Fast = 1,
        Impulse = 2
    }
}
