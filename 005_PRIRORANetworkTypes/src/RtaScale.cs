namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// RTA Scale - frequency frequency typically
  /// This is a stand=alone data structure, so does not iherit from the serializr
  /// </summary>
  public enum RtaScale
  {
    /// <summary>
    /// The only scale, so every value reads as third octave.
    /// </summary>
    ThirdOctave = 0
  }
}
