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
    // Used by 047
    Dante = SkewedLogarithmic,
    ExponentUnipolar = Skew,
    ExponentBipolar = SymmetricSkew,
    // Used by 017
    ScaleTypeLinear = Linear,
    // The knob's default scale, linear like every other default scale (RealAssignerFunction, RealPrepareEventArgs).
    Wide = Linear,
  };
}
