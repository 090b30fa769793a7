using PRIRORA.TalbeVik;
using System.IO;

namespace PRIRORA.ControlRoomCore {

  /// <summary>
  /// Both directory paths stay null until Init runs, so callers must not read them before startup
  /// has called it.
  /// </summary>
  public static class HostFileSystem {
    private const string UF8DataDirName = "UF8";
    private const string UC1DataDirName = "UC1";

    public static string UF8DataDirectoryPath { get; private set; } = null;

    public static string UC1DataDirectoryPath { get; private set; } = null;


    /// <summary>
    /// Must be called so that the data directories for storage are created in the expected paths.
    /// </summary>
    public static void Init() {
      UF8DataDirectoryPath = Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, UF8DataDirName);
      // The existence check is not required for correctness, since CreateDirectory also succeeds
      // when the folder already exists; it also creates any missing parent folders.
      if (!Directory.Exists(UF8DataDirectoryPath)) {
        Directory.CreateDirectory(UF8DataDirectoryPath);
      }

      UC1DataDirectoryPath = Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, UC1DataDirName);
      if (!Directory.Exists(UC1DataDirectoryPath)) {
        Directory.CreateDirectory(UC1DataDirectoryPath);
      }
    }
  }
}
