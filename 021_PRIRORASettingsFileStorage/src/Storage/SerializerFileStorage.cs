/*
 * Base for the registry storage formats. Subclasses supply Save, Load and GetFileVersion, while
 * Clear is shared and empties every client's data through the registry, logging and rethrowing any
 * failure.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.SettingsFileStorage.Storage
{
    internal abstract class SerializerFileStorage
    {
        /// <summary>
        /// Value GetFileVersion returns when no version can be read from a file.
        /// </summary>
        public const int InvalidVersion = -1;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SerializerFileStorage), SourceLevels.Information);

        public abstract void Save(StorageClientRegistry clientRegistry, string filePath);

        public abstract void Load(StorageClientRegistry clientRegistry, string filePath);

        public abstract int GetFileVersion(StorageClientRegistry clientRegistry, string filePath);

        public void Clear(StorageClientRegistry clientRegistry)
        {
            try
            {
                clientRegistry.ClearAllMementoData();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to clear the clients {0}.", e);
                throw;
            }
        }
    }
}
