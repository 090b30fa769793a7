using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Firmware versions and updates. A tile is built from firmware modules, each with its own
    /// version; the version a module should have is read from its firmware file, which carries it
    /// after the tile type's search key.
    /// </summary>
    public abstract partial class PriroraDevice
    {
        private const string DefaultTileFirmwareFolder = "TileFirmware";

        private SortedDictionary<byte, uint> m_currentModuleVersions = new SortedDictionary<byte, uint>();
        private SortedDictionary<byte, uint> m_requiredModuleVersions = new SortedDictionary<byte, uint>();

        public uint CachedHardwareVersion { get; private set; }

        /// <summary>
        /// The versions of the tile's modules in module order, such as "25997/25998"; empty until
        /// the tile has reported them.
        /// </summary>
        public string CurrentSwVersion => FormatVersions(m_currentModuleVersions);

        public string RequiredSwVersion => FormatVersions(m_requiredModuleVersions);

        public bool IsDoingFirmwareUpdate { get; private set; }

        public virtual string FirmwareUpdateName => GetType().Name;

        /// <summary>
        /// The firmware modules of the tile, in the order they are updated.
        /// </summary>
        protected abstract List<byte> FirmwareModuleIndexes { get; }

        /// <summary>
        /// The text in a firmware file after which its version stands.
        /// </summary>
        protected abstract string FirmwareVersionSearchKey { get; }

        protected abstract SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection);

        protected abstract uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection);

        /// <summary>
        /// The version each module's firmware file holds.
        /// </summary>
        protected abstract SortedDictionary<byte, uint> GetFirmwareVersions();

        protected abstract bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex);

        protected abstract void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData);

        protected virtual bool ModuleIndexIsMainModule(byte moduleIndex)
        {
            return moduleIndex == 0;
        }

        /// <summary>
        /// The part of a firmware file that is sent to the tile; by default all of it.
        /// </summary>
        protected virtual byte[] GetFirmwareDataFromFirmwareFile(byte[] firmwareData)
        {
            return firmwareData;
        }

        /// <summary>
        /// A version string as read from a firmware file; 0 when it is no number.
        /// </summary>
        protected virtual uint ToVersionNumber(string versionString)
        {
            return uint.TryParse(versionString, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint version) ? version : 0;
        }

        /// <summary>
        /// The firmware file of a module, as a full path or a name in the TileFirmware folder
        /// beside the program; null when the module has none. Tile types give it either here or
        /// through TryGetTileFirmwareFilename.
        /// </summary>
        protected virtual string GetTileFirmwareFilename(byte moduleIndex)
        {
            return TryGetTileFirmwareFilename(moduleIndex, out string firmwareFilename) ? firmwareFilename : null;
        }

        protected virtual bool TryGetTileFirmwareFilename(byte moduleIndex, out string firmwareFilename)
        {
            firmwareFilename = null;
            return false;
        }

        /// <summary>
        /// Whether an update is offered to a tile running this version; by default always.
        /// </summary>
        public virtual bool IsUpdateAllowed(string currentVersion)
        {
            return true;
        }

        public bool GetModuleVersion(byte moduleIndex, out uint version)
        {
            return m_currentModuleVersions.TryGetValue(moduleIndex, out version);
        }

        protected bool IsValidModuleIndex(byte moduleIndex)
        {
            return FirmwareModuleIndexes.Contains(moduleIndex);
        }

        /// <summary>
        /// Up to date when every module runs the version of its firmware file.
        /// </summary>
        public bool IsUpToDate()
        {
            return FirmwareModuleIndexes.All(moduleIndex =>
                m_currentModuleVersions.TryGetValue(moduleIndex, out uint current) &&
                m_requiredModuleVersions.TryGetValue(moduleIndex, out uint required) &&
                current == required);
        }

        public bool IsFirmwarePresentOnDisk()
        {
            return FirmwareModuleIndexes.All(moduleIndex =>
            {
                string path = GetFirmwarePath(moduleIndex);
                return path != null && File.Exists(path);
            });
        }

        /// <summary>
        /// The version in a firmware file: the digits after the search key. 0 when the file or the
        /// key is missing.
        /// </summary>
        protected uint ReadRequiredVersion(string firmwareFileName)
        {
            string path = ToFirmwarePath(firmwareFileName);
            if (path == null || !File.Exists(path))
            {
                return 0;
            }

            byte[] data = File.ReadAllBytes(path);
            byte[] key = StrToByteArray(FirmwareVersionSearchKey);
            int keyIndex = Locate(data, key);
            if (keyIndex < 0)
            {
                return 0;
            }

            int start = keyIndex + key.Length;
            while (start < data.Length && char.IsWhiteSpace((char)data[start]))
            {
                start++;
            }
            int end = start;
            while (end < data.Length && (char.IsDigit((char)data[end]) || data[end] == '.'))
            {
                end++;
            }
            return ToVersionNumber(Encoding.ASCII.GetString(data, start, end - start));
        }

        /// <summary>
        /// The index where the pattern first starts in the data, or -1.
        /// </summary>
        protected static int Locate(byte[] data, byte[] pattern)
        {
            if (pattern.Length == 0)
            {
                return -1;
            }
            for (int i = 0; i <= data.Length - pattern.Length; i++)
            {
                int matched = 0;
                while (matched < pattern.Length && data[i + matched] == pattern[matched])
                {
                    matched++;
                }
                if (matched == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        protected static byte[] StrToByteArray(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        private string GetFirmwarePath(byte moduleIndex)
        {
            return ToFirmwarePath(GetTileFirmwareFilename(moduleIndex));
        }

        private static string ToFirmwarePath(string firmwareFileName)
        {
            if (string.IsNullOrEmpty(firmwareFileName))
            {
                return null;
            }
            return Path.IsPathRooted(firmwareFileName)
                ? firmwareFileName
                : Path.Combine(ProcessUtil.ExecutableDirectory, DefaultTileFirmwareFolder, firmwareFileName);
        }

        private static string FormatVersions(SortedDictionary<byte, uint> versions)
        {
            return string.Join("/", versions.Values);
        }

        /// <summary>
        /// Reads what the tile runs over the connection, and what it should run from the firmware
        /// files.
        /// </summary>
        private void ReadVersions(PriroraDeviceProtocol connection)
        {
            m_currentModuleVersions = GetSoftwareVersion(connection) ?? new SortedDictionary<byte, uint>();
            CachedHardwareVersion = GetHardwareVersion(connection);
            m_requiredModuleVersions = GetFirmwareVersions() ?? new SortedDictionary<byte, uint>();
        }

        /// <summary>
        /// Sends the firmware of every module not at its required version, the main module last
        /// as the tile restarts after it. The communication threads stop for the transfer, which
        /// reads the tile's acknowledgements itself. Blocks until done; false when any module
        /// failed.
        /// </summary>
        internal bool UpdateFirmware(Action<FirmwareUpdateStatus> outputStatus)
        {
            PriroraDeviceProtocol connection = Connection;
            if (!IsConnected || connection == null)
            {
                outputStatus?.Invoke(new FirmwareUpdateStatus($"Tile 0x{TileId:x4} is not connected", 0, false, true));
                return false;
            }

            List<byte> modules = FirmwareModuleIndexes
                .Where(moduleIndex => !(GetModuleVersion(moduleIndex, out uint current) &&
                                        m_requiredModuleVersions.TryGetValue(moduleIndex, out uint required) &&
                                        current == required))
                .OrderBy(moduleIndex => ModuleIndexIsMainModule(moduleIndex))
                .ToList();

            IsDoingFirmwareUpdate = true;
            DeviceManager?.SendTileInfoToFunction();
            StopCommunicationThreads();
            bool succeeded = true;
            try
            {
                for (int i = 0; i < modules.Count && succeeded; i++)
                {
                    byte moduleIndex = modules[i];
                    int percentage = 100 * i / modules.Count;
                    string path = GetFirmwarePath(moduleIndex);
                    if (path == null || !File.Exists(path))
                    {
                        outputStatus?.Invoke(new FirmwareUpdateStatus($"Missing firmware file for module {moduleIndex}", percentage, false, true));
                        succeeded = false;
                        break;
                    }

                    outputStatus?.Invoke(new FirmwareUpdateStatus($"Updating {FirmwareUpdateName} module {moduleIndex}", percentage, true, false));
                    byte[] firmwareData = GetFirmwareDataFromFirmwareFile(File.ReadAllBytes(path));
                    if (!PrepareTileForFirmwareUpdate(connection, moduleIndex))
                    {
                        outputStatus?.Invoke(new FirmwareUpdateStatus($"Tile did not accept the update of module {moduleIndex}", percentage, false, true));
                        succeeded = false;
                        break;
                    }
                    TransmitFirmwareDataToDevice(connection, firmwareData);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4} firmware update failed: {ex}");
                outputStatus?.Invoke(new FirmwareUpdateStatus($"Firmware update failed: {ex.Message}", 0, false, true));
                succeeded = false;
            }
            finally
            {
                IsDoingFirmwareUpdate = false;
                if (connection.ConnectionOpen)
                {
                    StartCommunicationThreads();
                }
                DeviceManager?.SendTileInfoToFunction();
            }

            if (succeeded)
            {
                outputStatus?.Invoke(new FirmwareUpdateStatus($"{FirmwareUpdateName} firmware updated", 100, false, false));
            }
            return succeeded;
        }
    }
}
