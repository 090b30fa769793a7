namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Project server acting on behalf of other entities
  /// can use this interface to manage one of their .ident items
  /// the entity can then implement a class matching this interfaces dehaviour
  /// </summary>
  public interface IProjectItem
  {
    /// <summary>
    /// Get the item name
    /// </summary>
    string Name();

    /// <summary>
    /// Added Dec 2015 for reliability 
    /// </summary>
    string FileName();

    /// <summary>
    /// Added Dec 2015 for reliability 
    /// </summary>
    int DataMajorVersion();

    /// <summary>
    /// Added Dec 2015 for reliability 
    /// </summary>
    int DataMinorVersion();

    /// <summary>
    /// Added Dec 2015 for reliability 
    /// </summary>
    bool UnsavedData();

    /// <summary>
    /// Added Dec 2015 for reliability 
    /// </summary>
    void ClearUnsavedDataFlag();

    /// <summary>
    /// Save out the data in this project item
    /// </summary>
    void Save(out ProjectItemMemento itemMemento);

    /// <summary>
    /// Load a project item
    /// </summary>
    void Load(ProjectItemMemento itemMemento);

    /// <summary>
    /// test for and wait until load completion (or timeout/ error)
    /// </summary>
    void WaitForLoadCompletion();

    /// <summary>
    /// Request that the project resets itself
    /// </summary>
    void Clear();
    
    /// <summary>
    /// Request the project shuts down
    /// </summary>
    void SafeShutdown();

    /// <summary>
    /// Wait ffor a safe shutdown to complete
    /// </summary>
    void WaitForSafeShutdownCompletion();

    /// <summary>
    /// check to see if an item is a valid data version before loading
    /// </summary>
    bool CheckValidDataVersion (int dataMajorVer);
  }
}
