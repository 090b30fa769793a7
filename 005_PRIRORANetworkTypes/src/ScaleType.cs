namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Scaling applied to a control value
  /// </summary>
  public enum ScaleType
  {
    /// <summary>
    /// Linear at zero is the default scale; the explicit values keep stored scale types stable.
    /// </summary>
    Linear = 0,
    Logarithmic = 1,
    Skew = 2,
    SymmetricSkew = 3,
    SkewedLogarithmic = 4,

    // Names the later parts (017, 033, 047) use for the written scales.

    Wide = Linear,
    ScaleTypeLinear = Linear,
    Log = Logarithmic,
    Dante = SkewedLogarithmic,
    ExponentUnipolar = Skew,
    ExponentBipolar = SymmetricSkew,
  };
}
