/*
 * Keeps a process-wide, lock-guarded map from each regularity to its default memento file id.
 * Registration keeps the first entry for a regularity and traces an error on duplicates. The
 * getter falls back to UserConsole when nothing was registered, also tracing an error, so
 * registration has to happen before lookup.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.GenericStorageLib {
    public static class MementoFileStorageFileIdMap {

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
        nameof(MementoFileStorageFileIdMap), System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// The dictionary itself is the lock object for both registration and lookup.
        /// </summary>
        static readonly Dictionary<AssignerRegularity, FileStorageFileId> s_regularityToFileIdType = new Dictionary<AssignerRegularity, FileStorageFileId>();

        public static void RegisterDefaultFileIdForRegularity(
          AssignerRegularity regularity, FileStorageFileId fileId) {

            lock (s_regularityToFileIdType) {
                // First registration wins: a repeat for the same regularity keeps the existing id
                // and only logs an error, so no exception reaches the caller.
                if (!s_regularityToFileIdType.ContainsKey(regularity)) {
                    s_regularityToFileIdType.Add(regularity, fileId);
                }
                else {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                        "RegisterDefaultFileIdForRegularity: Attempt to register duplicate entry for {0}", regularity);
                }
            }
        }

        public static bool TryGetDefaultFileIdForRegularity(
          AssignerRegularity regularity, out FileStorageFileId fileId) {

            lock (s_regularityToFileIdType) {
                return s_regularityToFileIdType.TryGetValue(regularity, out fileId);
            }
        }

        public static FileStorageFileId GetDefaultFileIdForRegularity(AssignerRegularity regularity) {
            if (!TryGetDefaultFileIdForRegularity(regularity, out var fileId)) {
                fileId = FileStorageFileId.UserConsole;
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                    "GetDefaultFileIdForRegularity called with unregistered regularity {0}", regularity);
            }
            return fileId;
        }
    }
}
