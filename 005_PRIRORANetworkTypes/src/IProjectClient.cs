namespace PRIRORA.NetworkTypes
{
  using System;
  using System.Collections.Generic;
  using ProtoBuf;
  using ProtoBuf.Meta;

  /// <summary>
  /// Added to clean up interfaces 
  /// </summary> 
  public interface IProjectClient
  {
    /// <summary>
    /// returns if the project client is ready for load or save
    /// </summary>
    bool ReadyForLoadOrSave { get; }
    
    /// <summary>
    /// event when state of <c>ReadyForLoadOrSave</c> changes  
    /// </summary>
    event EventHandler ReadyStateChanged;

    /// <summary>
    /// event when command mode change notification is recieved from front panel 
    /// </summary>
    event EventHandler<CommandModeChangedEventArgs> CommandModeChanged;

    /// <summary>
    /// index project item so we can track status requests
    /// but keep items stored in an index as they are likely to require
    /// and progromatically generate / route management requests
    /// </summary>
    void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme,
      bool datalessItem = false);

    /// <summary>
    /// Register a request to the server to manage a new indexed item
    /// Possibly for audio server to evaluate display name and populate map
    /// </summary>
    void RequestAddIndexedProjectItem(IProjectItem indexedItem);

    /// <summary>
    /// Request removal of index in the server side map of setups - called after item has been deleted on client side
    /// </summary>
    void RequestRemoveIndexedProjectItem(IProjectItem indexedItem);

    /// <summary>
    /// Adds Data Contract Serilaization setup with Lz4
    /// this is the default setup and should be set up BEFORE calling <c>AddProjectItem</c>
    /// </summary>
    /// <param name="item">project item to set mode on</param>
    /// <param name="knownTypes">list of data contract know types</param>
    void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);

    /// <summary>
    /// Adds ProtoBuf serialization setup
    /// this should be set up BEFORE calling <c>AddProjectItem</c>
    /// </summary>
    void AddProtoBufSerialization(IProjectItem item, RuntimeTypeModel typeData);

    /// <summary>
    /// If we want a current serialization selection  
    /// to be active before calling <c>AddProjectItem</c>
    /// </summary>
    void SetIndexedItemDefaultSerializationScheme(IProjectItem item, MementoSerializationScheme scheme);

    /// <summary>
    /// Adds Data Contract Serilaization setup with Lz4
    /// without setting it as the active serialization scheme
    /// </summary>
    void AddIndexedItemDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);

    /// <summary>
    /// Adds ProtoBuf setup 
    /// without setting it as the active serialization scheme
    /// </summary>
    void AddIndexedItemProtoBufSerialization(IProjectItem item, RuntimeTypeModel typeData);

    /// <summary>
    /// Get the names of the project items we contain
    /// </summary>
    IEnumerable<string> GetPermanentProjectItemsNames();

    /// <summary>
    /// Get status of all project items
    /// </summary>
    IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests);

    /// <summary>
    /// Get unsaved status fo an indexed project item
    /// </summary>
    bool GetUnsavedStatus(string projectItemName);

    /// <summary>
    /// Clear the unsaved status flag
    /// </summary>
    void ClearUnsavedStatusFlag(string projectItemName);

    /// <summary>
    /// Save one item to its representation as bytes
    /// </summary>
    byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode saveMode);

    /// <summary>
    /// Load one item and request that it starts a load - which may be async in implementation
    /// </summary>
    void LoadProjectItem(string projectItemName, byte[] dataBytes);

    /// <summary>
    /// Check that load data versions are OK
    /// </summary>
    void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes);

    /// <summary>
    /// Wait until load is complete - and indicate failure if this does not happen
    /// within a time limit
    /// </summary>
    void WaitForLoadCompletion(string projectItemName);

    /// <summary>
    /// Request that an indexed object resets to default clear state
    /// </summary>
    void ClearProjectItem(string projectItemName);

    /// <summary>
    /// Request safe shutdown of one item
    /// </summary>
    void SafeShutdownProjectItem (string projectItemName);

    /// <summary>
    /// Wait until safe shutdown is completed. normally or by timeout
    /// </summary>
    void WaitForSafeShutdownCompletion(string projectItemName);

    /// <summary>
    /// inform the project of a command mode change
    /// </summary>
    void NotifyCommandModeChange(CommandMode newMode);

    /// <summary>
    /// Registers a callback for an item serialization scheme
    /// multiple callbacks permissable for each project item
    /// </summary>
    void RegisterItemSerializationSchemeCallback (IProjectItem item, SerializationSchemeDelegate callback);

    /// <summary>
    /// set the client to 'interactive' garbage collection - throughput optimized
    /// </summary>
    void SetInteractiveGcMode();

    /// <summary>
    /// set the client to low latency gargbage collection
    /// </summary>
    void SetLowLatencyGcMode();

    /// <summary>
    /// in a combined c++/dot net application it is necesary to disable the initial restore
    /// so that the GC heap can be set up.
    /// Then re-enable it so client status can be set up
    /// call this first with a max time of 0
    /// then again later with whatever time is required
    /// to wait for network messages to arrive
    /// </summary>
    bool WaitForInitialClientRestore(TimeSpan maxWaitTime);
  }
}
