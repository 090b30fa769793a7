namespace PRIRORA.IxmeZo.DspMessages
{
  /// <summary>
  /// Common values
  /// </summary>
  public static class DspConstants
  {
    /// <summary>
    /// The number of bits after the binary point in a Linear Gain format number
    /// </summary>
    public const int LinearGainFractionalBits = 25;
  }
}
