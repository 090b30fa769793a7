namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// How project item data is requested on save
  /// </summary>
  public enum SaveRequestDataMode
  {
    /// <summary>
    /// These values travel between server and clients, so each number must stay stable once in use.
    /// </summary>
    SaveData = 0,
    SaveOnlyChangedData = 1,
    CopyData = 2
  }

  /// <summary>
  /// Lifetime and indexing of a project item
  /// </summary>
  public enum ProjectItemType
  {
    /// <summary>
    /// Indexing items are the ones tracked through the indexed add and remove requests on the
    /// project client.
    /// </summary>
    PermanentNonIndexing = 0,
    PermanentIndexing = 1,
    TemporaryIndexed = 2
  }

  /// <summary>
  /// Kind of client taking part in a project
  /// </summary>
  public enum ProjectClientType
  {
    Unknown = 0,
    AudioServer = 1,
    FrontPanel = 2,
    Laptop = 3
  }

  /// <summary>
  /// How merged values are applied
  /// </summary>
  public enum MergeType
  {
    /// <summary>
    /// Zero is the default, so an unset merge type reads as absolute.
    /// </summary>
    MergeAbsolute = 0,
    MergeRelative = 1
  }

  /// <summary>
  /// Whether query results are compressed or expanded
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum QueryMode
  {
    /// <summary>
    /// Excluded from renaming, so the member names themselves survive and can be matched by name.
    /// </summary>
    Compressed = 0,
    Expanded = 1
  }
}
