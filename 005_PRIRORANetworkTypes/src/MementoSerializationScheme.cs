namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Serialization schemes available for project item mementos
  /// </summary>
  public enum MementoSerializationScheme
  {
    /// <summary>
    /// Explicit values keep the wire and stored meaning of each scheme fixed, so existing numbers
    /// must not be reused or reordered.
    /// </summary>
    DataContractLz4 = 0,
    ProtocolBuffers = 1,

    // Names the later parts (017) use: XML is a scheme of its own; 017 names it and then asks
    // for data contract lz4, as XML serialization cannot take its generic items.

    XML = 2
  }

  /// <summary>
  /// Callback that selects the serialization scheme for a given data major version
  /// </summary>
  public delegate MementoSerializationScheme SerializationSchemeDelegate(int majorVer);
}
