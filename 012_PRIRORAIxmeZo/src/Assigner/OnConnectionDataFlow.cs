namespace PRIRORA.IxmeZo.Assigner
{
  /// <summary>
  /// Selects which side's value wins when the DSP connects.
  /// </summary>
  public enum OnConnectionDataFlow
  {
    DoNothing,              // Used when the value to be set is constant (i.e. same as the DSP)
    RequestValueFromDsp,    // Typical case where C# would ask the DSP and set it's exposed funciton value
    /// <summary>
    /// Pushes the current local value through UpdateHardware when the DSP connects.
    /// </summary>
    SendOurValueToDsp,      // When the DSP is unpowered the DspHasConnected() will get called with a valid value
                            // This would occur when we have a constant known default value, and want to ensure the C# and DSP agree
  }
}
