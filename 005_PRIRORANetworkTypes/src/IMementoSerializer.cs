namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// This interface is used by projects to serialise and deserialise their mementos
  /// </summary>
  public interface IMementoSerializer
  {
    /// <summary>
    /// Serialise a project item memento
    /// </summary>
    byte[] Serialize(ProjectItemMemento memento);

    /// <summary>
    /// Deserialise a project item memento
    /// </summary>
    ProjectItemMemento Deserialize(byte[] data);

    /// <summary>
    /// Get the serialization scheme used by this serializer
    /// </summary>
    MementoSerializationScheme Scheme { get; }
  }
}
