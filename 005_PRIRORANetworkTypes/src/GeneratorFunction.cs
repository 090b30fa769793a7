namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists generator signals 0 to 3, plus upper-case aliases of the same values.
    /// </summary>
    public enum GeneratorFunction
    {
        Generate1KTone = 0,
        GenerateVariableTone = 1,
        GenerateWhiteNoise = 2,
        GeneratePinkNoise = 3,
        /// <summary>
        /// SINE is Generate1KTone (0) and WOBBLE is GenerateVariableTone (1), so either name stands
        /// for the same number.
        /// </summary>
        PINK_NOISE = GeneratePinkNoise,
        SINE = Generate1KTone,
        WHITE_NOISE = GenerateWhiteNoise,
        WOBBLE = GenerateVariableTone,
    }
}
