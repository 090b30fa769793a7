/*
 * Creates one SoftKeyConfig per key number in an inclusive range and acts as their common target.
 * Each key config calls ApplyFunctionToSoftKey and ApplyLabelToSoftKey here, which forward to a
 * single SoftKeySet named after the set. Optional dictionaries keyed by key number supply per-key
 * defaults.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.AssignerConfig.NucleusX;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeySetConfig
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SoftKeySetConfig), SourceLevels.Warning);

        private readonly SoftKeySet m_softKeySet;

        public string SoftKeySetName { get; }

        public SoftKeySetConfig(
            string softKeySetName,
            LayerOption layerOption,
            NucleusXVirtualMidiPortMapper portMapper,
            AssignerRegularity regularity,
            int firstSoftKeyNumber,
            int lastSoftKeyNumber,
            int? regular = null,
            int? index = null,
            IDictionary<int, FunctionId> defaultDawCommandFunctions = null,
            IDictionary<int, KeyCommandValueEventArgs> defaultKeyCommandValues = null,
            IDictionary<int, string> defaultUserLabels = null,
            IRegistersFunctions revertFunction = null)
        {
            // Exactly one of regular and index must be supplied; the missing one is filled per key
            // with the key number.
            PriroraAssert.Assert(regular.HasValue != index.HasValue);

            SoftKeySetName = softKeySetName;

            m_softKeySet = new SoftKeySet(softKeySetName);

            AssignerRegularity functionRegularity = regularity;
            int functionRegular = regular ?? -1;
            int functionIndex = index ?? -1;

            // For example, with keys 1 to 3, regular null and index 4, the keys get (regular 1,
            // index 4), (2, 4) and (3, 4). With regular 8 and index null they get (8, 1), (8, 2)
            // and (8, 3).
            for (int regNum = firstSoftKeyNumber; regNum <= lastSoftKeyNumber; regNum++)
            {
                if (!regular.HasValue)
                {
                    functionRegular = regNum;
                }
                else if (!index.HasValue)
                {
                    functionIndex = regNum;
                }

                // Reset for every key, so a key missing from a dictionary gets null, which
                // SoftKeyConfig treats as no default.
                FunctionId defaultDawCommandFunctionId = null;
                KeyCommandValueEventArgs defaultKeyCommandValue = null;
                string defaultLabel = null;

                defaultDawCommandFunctions?.TryGetValue(regNum, out defaultDawCommandFunctionId);
                defaultKeyCommandValues?.TryGetValue(regNum, out defaultKeyCommandValue);
                defaultUserLabels?.TryGetValue(regNum, out defaultLabel);

                // The new object is not stored here; it keeps this set config as its target for
                // function and label updates.
                new SoftKeyConfig(
                    this,
                    regNum,
                    layerOption,
                    portMapper,
                    functionRegularity,
                    functionRegular,
                    functionIndex,
                    defaultDawCommandFunctionId,
                    defaultKeyCommandValue,
                    defaultLabel,
                    revertFunction);
            }
        }

        /// <summary>
        /// softKeyNumber is the same key number used in the constructor loop, not a zero-based
        /// position.
        /// </summary>
        public void ApplyFunctionToSoftKey(int softKeyNumber, FunctionId softKeyFunctionId)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "About to apply {0} to soft key {1} in set {2}.", softKeyFunctionId, softKeyNumber, SoftKeySetName);

            m_softKeySet.SetFunctionForKey(softKeyNumber, softKeyFunctionId);
        }

        public void ApplyLabelToSoftKey(int softKeyNumber, string softKeyLabel)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "About to apply label '{0}' to soft key {1} in set {2}.", softKeyLabel, softKeyNumber, SoftKeySetName);

            m_softKeySet.SetLabelForKey(softKeyNumber, softKeyLabel);
        }
    }
}
