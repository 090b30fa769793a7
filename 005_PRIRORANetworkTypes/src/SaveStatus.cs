namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Scene and Preset command save and load stsatus
  /// driving the UI on the facia
  /// </summary>
  public enum SaveStatus
  {
    /// <summary>
    /// Unknown at zero; the remaining states follow implicitly in order.
    /// </summary>
    Unknown = 0,
    NoneLoaded,
    Unsaved,
    SavedToBackgroundFile,
    SavedToUserFile,
    SaveOrLoadInProgress
  };
}
