using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Settings {
  /// <summary>
  /// Holds fixed names for one storage client; every value is set once in the constructor and
  /// exposed read-only.
  /// </summary>
  public class StorageClientConfigInfo {
    public StorageClientConfigInfo(
      string registryName,
      string rootDirName,
      string autoSaveFileName,
      string[] genericFunctionStorageNames,
      int fileVersion) {
      RegistryName = registryName;
      RootDirName = rootDirName;
      AutoSaveFileName = autoSaveFileName;
      // The array is copied into a new list, so later changes to the caller's array do not reach
      // this config; a null array throws ArgumentNullException here.
      GenericFunctionStorageNames = genericFunctionStorageNames.ToList();
      FileVersion = fileVersion;
    }

    /// <summary>
    /// FileVersion is kept exactly as passed; the constructor applies no range check to it.
    /// </summary>
    public int FileVersion { get; }

    /// <summary>
    /// Name in the Windows system registry for storing
    /// paths to the stored individual saved instances.
    /// </summary>
    public string RegistryName { get; }

    /// <summary>
    /// Name of root folder for storing saved instances.
    /// </summary>
    public string RootDirName { get; }

    /// <summary>
    /// File to use for automatic save and reload of most recently saved instance.
    /// </summary>
    public string AutoSaveFileName { get; }

    /// <summary>
    /// Secondary file names for Generic Functions that belong to the primary file name.
    /// These need to be saved and loaded together.
    /// </summary>
    public IReadOnlyList<string> GenericFunctionStorageNames { get; }
  }
}
