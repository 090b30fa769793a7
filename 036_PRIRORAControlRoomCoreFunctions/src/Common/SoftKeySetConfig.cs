using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Creates one SoftKeyConfig for each key number from first to last inclusive, and applies
    /// their functions and labels to a single SoftKeySet.
    /// </summary>
    internal class SoftKeySetConfig
    {
        private readonly SoftKeySet m_softKeySet;
        public string SoftKeySetName { get; }

        public SoftKeySetConfig(string softKeySetName, LayerOption layerOption, VirtualMidiPortMapper portMapper,
            AssignerRegularity regularity, int firstSoftKeyNumber, int lastSoftKeyNumber,
            FileStorageFileId fileStorage, int? regular=null, int? index=null, bool hasCustomColour = false,
            IDictionary<int, FunctionId> defaultDawCommandFunctions = null,
            IDictionary<int, KeyCommandValueEventArgs> defaultKeyCommandValues = null,
            IDictionary<int, string> defaultUserLabels = null,
            IRegistersFunctions revertFunction = null)
        {
            //Only one of regular/index can be specified
            PriroraAssert.Assert(regular.HasValue != index.HasValue);

            SoftKeySetName = softKeySetName;
            m_softKeySet = new SoftKeySet(softKeySetName);

            AssignerRegularity functionRegularity = regularity;
            // -1 only fills the unused slot until the loop overwrites it with the key number.
            int functionRegular = regular ?? -1;
            int functionIndex = index ?? -1;

            for (int softKeyNumber = firstSoftKeyNumber; softKeyNumber <= lastSoftKeyNumber;
                ++softKeyNumber)
            {
                if (!regular.HasValue)
                {
                    functionRegular = softKeyNumber;
                }
                else if (!index.HasValue)
                {
                    functionIndex = softKeyNumber;
                }

                FunctionId defaultDawCommandFunctionId = null;
                KeyCommandValueEventArgs defaultKeyCommandVal = null;
                string defaultUserLabel = null;
                // Keys missing from a defaults dictionary, or all keys when it is null, keep null
                // defaults.
                defaultDawCommandFunctions?.TryGetValue(softKeyNumber, out defaultDawCommandFunctionId);
                defaultKeyCommandValues?.TryGetValue(softKeyNumber, out defaultKeyCommandVal);
                defaultUserLabels?.TryGetValue(softKeyNumber, out defaultUserLabel);

                // The instance is not stored here. It stays reachable through the functions it
                // registers and their callbacks into it.
                new SoftKeyConfig(this, softKeyNumber, layerOption, portMapper, functionRegularity, functionRegular, functionIndex, 
                    fileStorage, hasCustomColour, defaultDawCommandFunctionId, defaultKeyCommandVal, defaultUserLabel, revertFunction);


            }
        }

        /// <summary>
        /// Applies the given function to the indicated softkey
        /// </summary>
        /// <param name="softKeyNumber">The 1 based number of the softkey (in the softkey set managed by this programmable 'pseudo' device) 
        /// to have the given function.</param>
        /// <param name="softKeyFunctionId">The identity of the function to be applied to the softkey</param>
        public void ApplyFunctionToSoftKey(int softKeyNumber, FunctionId softKeyFunctionId)
        {
            s_trace.TraceEvent(TraceEventType.Information, "About to apply {0} to soft key {1} in set {2}.",
                softKeyFunctionId, softKeyNumber, SoftKeySetName);

            //Apply the given function to the soft key via the soft key set  
            m_softKeySet.SetFunctionForKey(softKeyNumber, softKeyFunctionId);
        }

        /// <summary>
        /// Applies the given label to the indicated soft key
        /// </summary>
        /// <param name="softKeyNumber">The 1 based number of the softkey (in the softkey set managed by this programmable 'pseudo' device) 
        /// to have the given label.</param>
        /// <param name="softKeyLabel">The new label to be shown on the softkeys display</param>
        public void ApplyLabelToSoftKey(int softKeyNumber, string softKeyLabel)
        {
            s_trace.TraceEvent(TraceEventType.Information, "About to apply label '{0}' to soft key {1} in set {2}.",
                softKeyLabel, softKeyNumber, SoftKeySetName);

            //Apply the given label to the soft key via the soft key set  
            m_softKeySet.SetLabelForKey(softKeyNumber, softKeyLabel);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SoftKeySetConfig), SourceLevels.Warning);
    }
}
