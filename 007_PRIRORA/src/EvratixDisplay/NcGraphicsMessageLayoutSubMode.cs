namespace PRIRORA.EvratixDisplay {
/// <summary>
///  NetConfig Graphics Message Layout SubMode
/// </summary>
public enum NcGraphicsMessageLayoutSubMode{
  /// <summary> Blank </summary>
  Blank = 0,
  /// <summary> Waiting for Connection </summary>
  WaitingForDaw = 1,
  /// <summary> Layer is Set to None </summary>
  LayerSetToNone = 2,
  /// <summary> Waiting for Configuration </summary>
  WaitingForConfig = 3,
  /// <summary> All blank </summary>
  AllBlank = 255,
}
}
