/*
 * Builds the controls for one soft key and keeps them in step. The key can be set to run a DAW
 * command, send a keystroke sequence, or do nothing. The constructor creates one function object
 * per setting, all sharing the same regularity, regular and index and told apart by a name suffix.
 * The constructor passes itself to the persisted functions, and their UpdateHardware overrides
 * call back into the Update methods here. Every path ends in ApplyFunctionToSoftKey and/or
 * UpdateSoftKeyDisplayNames. These read the current function type and push the resulting function
 * id, display name and default short label to the owning SoftKeySetConfig and the display
 * functions.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeyConfig
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SoftKeyConfig), SourceLevels.Warning);

        private static readonly string[] s_softKeyDisplayNameFunctionLegends = { "Name", "Soft Key Name" };

        private static readonly string[] s_keyboardSoftKeySwitchFunctionLegends = { "Key", "Send Key Sequence" };

        /// <summary>
        /// Shared initial values for the function-type function, chosen in the constructor from the
        /// defaults supplied.
        /// </summary>
        private static readonly EnumValueEventArgs<SoftKeyFunctionType> s_noSoftKeyFunctionTypeValue =
            new EnumValueEventArgs<SoftKeyFunctionType>(SoftKeyFunctionType.NoFunction);

        private static readonly EnumValueEventArgs<SoftKeyFunctionType> s_dawCommandSoftKeyFunctionTypeValue =
            new EnumValueEventArgs<SoftKeyFunctionType>(SoftKeyFunctionType.DawCommand);

        private static readonly EnumValueEventArgs<SoftKeyFunctionType> s_keyboardCommandSoftKeyFunctionTypeValue =
            new EnumValueEventArgs<SoftKeyFunctionType>(SoftKeyFunctionType.KeyCommand);

        /// <summary>
        /// Supplies the port that replaces the regular of any Machine-regularity function id before
        /// it is assigned to the key.
        /// </summary>
        private readonly NucleusXVirtualMidiPortMapper m_portMapper;

        private readonly SoftKeySetConfig m_softKeySetConfig;
        private readonly int m_softKeyNumber;
        private readonly string m_softKeySetName;

        /// <summary>
        /// Passed to every AssignableDawCommandsManager lookup, so list indices and command names
        /// resolve for this layer.
        /// </summary>
        private readonly LayerOption m_layerOption;

        /// <summary>
        /// Current type selector. Every Update method reads it to decide which of the other
        /// functions actually drives the key.
        /// </summary>
        private readonly SoftKeyFunctionTypeFunction m_softKeyFunctionTypeFunction;

        private readonly SoftKeyDawCommandConfigFunction m_softKeyDawCommandConfigFunction;

        /// <summary>
        /// Read-only output that only ever receives the display name computed in
        /// UpdateSoftKeyDisplayNames.
        /// </summary>
        private readonly ReadonlyStringAssignerFunction m_softKeyDisplayNameFunction;

        private readonly SoftKeyShortLabelFunction m_softKeyShortLabelFunction;

        private readonly KeyCommandFunction m_keyCommandFunction;

        /// <summary>
        /// Mirrors the configured DAW command as a list index. It is not persisted or
        /// revert-registered because it is always derived from m_softKeyDawCommandConfigFunction.
        /// </summary>
        private readonly SoftKeyDawCommandListEntryAssignerFunction m_softKeyDawCommandSelectedListEntryAssignerFunction;

        /// <summary>
        /// Its Id is what gets assigned to the soft key in KeyCommand mode; the key sequence itself
        /// lives inside it.
        /// </summary>
        private readonly KeyboardSoftKeyAssignerFunction m_keyCommandSwitchFunction;

        public SoftKeyConfig(
            SoftKeySetConfig softKeySetConfig,
            int softKeyNumber,
            LayerOption layerOption,
            NucleusXVirtualMidiPortMapper portMapper,
            AssignerRegularity functionRegularity,
            int functionRegular,
            int functionIndex,
            FunctionId defaultDawCommandFunctionId = null,
            KeyCommandValueEventArgs defaultKeyCommandValue = null,
            string defaultUserLabel = null,
            IRegistersFunctions revertFunction = null)
        {
            m_softKeySetConfig = softKeySetConfig;
            m_softKeyNumber = softKeyNumber;
            m_softKeySetName = m_softKeySetConfig.SoftKeySetName;

            m_portMapper = portMapper;

            m_layerOption = layerOption;

            // A default key command wins over a default DAW command. For example, if both are
            // supplied the key starts as KeyCommand, and with neither it starts as NoFunction.
            EnumValueEventArgs<SoftKeyFunctionType> softKeyFunctionTypeValue = (defaultKeyCommandValue != null)
                ? s_keyboardCommandSoftKeyFunctionTypeValue
                : (defaultDawCommandFunctionId != null)
                    ? s_dawCommandSoftKeyFunctionTypeValue
                    : s_noSoftKeyFunctionTypeValue;

            m_softKeyDisplayNameFunction = new ReadonlyStringAssignerFunction(
                $"{m_softKeySetName} Name",
                functionRegularity,
                functionRegular,
                functionIndex,
                string.Empty,
                s_softKeyDisplayNameFunctionLegends);

            m_softKeyShortLabelFunction = new SoftKeyShortLabelFunction(
                $"{m_softKeySetName} Custom Name",
                functionRegularity,
                functionRegular,
                functionIndex,
                this,
                PersistableFileStorageFileId.SoftKeyLayer,
                defaultUserLabel);

            // Only the four persisted functions (short label, key command, function type, DAW
            // command config) are registered for revert; the display name, list entry and key
            // switch functions are derived.
            if (revertFunction != null)
            {
                revertFunction.RegisterFunction(m_softKeyShortLabelFunction);
            }

            m_keyCommandFunction = new KeyCommandFunction(
                $"{m_softKeySetName} KeyCommand",
                functionRegularity,
                functionRegular,
                functionIndex,
                this,
                PersistableFileStorageFileId.SoftKeyLayer,
                defaultKeyCommandValue);

            if (revertFunction != null)
            {
                revertFunction.RegisterFunction(m_keyCommandFunction);
            }

            m_softKeyFunctionTypeFunction = new SoftKeyFunctionTypeFunction(
                $"{m_softKeySetName} FunctionType",
                functionRegularity,
                functionRegular,
                functionIndex,
                this,
                PersistableFileStorageFileId.SoftKeyLayer,
                softKeyFunctionTypeValue);

            if (revertFunction != null)
            {
                revertFunction.RegisterFunction(m_softKeyFunctionTypeFunction);
            }

            // Has no file id, unlike its neighbours. Its value is recomputed from the DAW command
            // config by UpdateSoftKeyDawCommandConfiguredFunction.
            m_softKeyDawCommandSelectedListEntryAssignerFunction = new SoftKeyDawCommandListEntryAssignerFunction(
                $"{m_softKeySetName} CommandIndex",
                functionRegularity,
                functionRegular,
                functionIndex,
                this);

            m_softKeyDawCommandConfigFunction = new SoftKeyDawCommandConfigFunction(
                $"{m_softKeySetName} DawCommandFunction",
                functionRegularity,
                functionRegular,
                functionIndex,
                this,
                PersistableFileStorageFileId.SoftKeyLayer,
                defaultDawCommandFunctionId);

            if (revertFunction != null)
            {
                revertFunction.RegisterFunction(m_softKeyDawCommandConfigFunction);
            }

            m_keyCommandSwitchFunction = new KeyboardSoftKeyAssignerFunction(
                $"{m_softKeySetName} KeyCommandSwitch",
                functionRegularity,
                functionRegular,
                functionIndex,
                s_keyboardSoftKeySwitchFunctionLegends,
                LedColourType.SoftKey);

            // These three calls must follow every construction above, because they read all the
            // function fields. Together they seed the key's function, the list-entry display, the
            // key sequence and both names from the initial values.
            UpdateSoftKeyFunctionType();

            UpdateSoftKeyDawCommandConfiguredFunction();

            UpdateKeyCommandSequence();
        }

        public void UpdateSoftKeyFunctionType()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "UpdateSoftKeyFunctionType for set {0} key {1} called with function type {2}",
                m_softKeySetName, m_softKeyNumber, m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue);

            // The function must be applied before the names are updated. Both read the same
            // function type, so the key and its labels agree after a type change.
            ApplyFunctionToSoftKey();

            UpdateSoftKeyDisplayNames();
        }

        public void UpdateSoftKeyShortLabel()
        {
            // The user's stored label if it is non-empty, otherwise the default label set by
            // UpdateSoftKeyDisplayNames.
            string softKeyShortLabelToUse = m_softKeyShortLabelFunction.LabelToUse;

            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "About to apply label '{0}' to soft key {1} in set {2}.",
                softKeyShortLabelToUse, m_softKeyNumber, m_softKeySetName);

            m_softKeySetConfig.ApplyLabelToSoftKey(m_softKeyNumber, softKeyShortLabelToUse);
        }

        public void UpdateSoftKeyDawCommandConfiguredFunction()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "UpdateSoftKeyDawCommandConfiguredFunction for set {0} key {1} called with function {2}",
                m_softKeySetName, m_softKeyNumber, m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue);

            // Returns null when the function id is not in this layer's command list. The null
            // becomes -1 below, matching
            // SoftKeyDawCommandListEntryAssignerFunction.NoSelectedEntry.
            int? listEntry = AssignableDawCommandsManager.GetDawCommandListIndexForFunctionId(m_layerOption, m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue);

            m_softKeyDawCommandSelectedListEntryAssignerFunction.DisplayListEntry(listEntry.HasValue ? listEntry.Value : -1);

            // The list display is always refreshed, but the key is only reassigned when it is
            // actually in DawCommand mode. A DAW command stored while the key is a keystroke stays
            // dormant until the type switches back.
            bool functionTypeIsDawCommand = m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue == SoftKeyFunctionType.DawCommand;

            if (functionTypeIsDawCommand)
            {
                ApplyFunctionToSoftKey();

                UpdateSoftKeyDisplayNames();
            }
        }

        public void UpdateKeyCommandSequence()
        {
            KeyCommandValueEventArgs keyCommandValue = m_keyCommandFunction.CurrentKeyCommandValue;

            s_trace.TraceEvent(TraceEventType.Verbose,
                "UpdateKeyCommandSequence for set {0} key {1} called with sequence {2}",
                m_softKeySetName,
                m_softKeyNumber,
                keyCommandValue.Equals(KeyCommandFunction.EmptyKeySequenceValue)
                    ? "<Empty>"
                    : keyCommandValue.ToDisplayString());

            // The switch function's Id does not change with its sequence, so
            // ApplyFunctionToSoftKey is not needed here. Only the names change, for example the
            // display name becomes the keystroke's short label.
            m_keyCommandSwitchFunction.SetKeySequence(keyCommandValue);

            UpdateSoftKeyDisplayNames();
        }

        public void ApplyDawCommandSelectedListEntryNum(int listEntry)
        {
            // -1 is the no-selection entry and maps straight to NoFunctionId without a lookup. Any
            // other index is resolved against this layer's list.
            FunctionId newFunctionId = (listEntry == -1)
                ? CommonFunctionIds.NoFunctionId
                : AssignableDawCommandsManager.GetFunctionIdForDawCommandListIndex(m_layerOption, listEntry);

            // An index the manager cannot resolve falls back to NoFunctionId rather than storing
            // null.
            if (newFunctionId == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "ApplyDawCommandListIndex failed to find Function for listEntry {0}", listEntry);

                newFunctionId = CommonFunctionIds.NoFunctionId;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "{0} applying list entry {1}, mapped to function '{2}'", "ApplyDawCommandListIndex",
                listEntry,
                newFunctionId);

            // The result goes into the persisted DAW command function, not onto the key directly.
            m_softKeyDawCommandConfigFunction.SetValue(new FunctionIdValueEventArgs(newFunctionId));
        }

        private void ApplyFunctionToSoftKey()
        {
            SoftKeyFunctionType currentFunctionType = m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue;

            FunctionId funcId;

            switch (currentFunctionType)
            {
                case SoftKeyFunctionType.DawCommand:
                    funcId = m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue;
                    break;
                case SoftKeyFunctionType.KeyCommand:
                    // In KeyCommand mode the key gets the switch function's own id, and pressing
                    // it triggers that function's stored key sequence.
                    funcId = m_keyCommandSwitchFunction.Id;
                    break;
                case SoftKeyFunctionType.NoFunction:
                    funcId = CommonFunctionIds.NoFunctionId;
                    break;
                // Unknown enum values are traced as errors and treated as NoFunction.
                default:
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "ApplyFunctionToSoftKey got unsupported Function Type {0}",
                        currentFunctionType);

                    funcId = CommonFunctionIds.NoFunctionId;
                    break;
            }

            // Overwrite machine port to be from this layer port mapper...
            FunctionId newFuncId;
            // Machine-regular ids are rebuilt with this layer's port as the regular, keeping name,
            // regularity and index. For example, (name, Machine, 3, 7) with Port 5 becomes (name,
            // Machine, 5, 7); all other regularities pass through unchanged.
            if (funcId.Regularity == AssignerRegularity.Machine)
            {
                newFuncId = new FunctionId(funcId.Name, funcId.Regularity, m_portMapper.Port, funcId.Index);
            }
            else
            {
                newFuncId = funcId;
            }

            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "About to apply {0} to soft key {1} in set {2}.",
                newFuncId, m_softKeyNumber, m_softKeySetName);

            m_softKeySetConfig.ApplyFunctionToSoftKey(m_softKeyNumber, newFuncId);
        }

        private void UpdateSoftKeyDisplayNames()
        {
            string displayName;
            string shortLabel;

            SoftKeyFunctionType type = m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue;
            switch (type)
            {
                case SoftKeyFunctionType.DawCommand:
                    // May return null for an id unknown to this layer; the null-conditional reads
                    // below then give empty strings.
                    DawCommandNames displayNames = AssignableDawCommandsManager.GetNamesForDawCommandFunctionId(
                        m_layerOption,
                        m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue);

                    displayName = displayNames?.DisplayName ?? string.Empty;
                    shortLabel = displayNames?.ShortLabel ?? string.Empty;
                    break;

                case SoftKeyFunctionType.KeyCommand:
                    // For keystrokes the display name describes the sequence, while the
                    // short-label default is the fixed word "Keystroke".
                    displayName = KeyCommandToDisplayLabel.GetShortDisplayLabel(m_keyCommandFunction.CurrentKeyCommandValue);
                    shortLabel = "Keystroke";
                    break;

                case SoftKeyFunctionType.NoFunction:
                    displayName = string.Empty;
                    shortLabel = string.Empty;
                    break;

                default:
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"{nameof(UpdateSoftKeyDisplayNames)} got unsupported Function Type {type}");

                    displayName = string.Empty;
                    shortLabel = string.Empty;
                    break;
            }

            // The short label is only set as the default, so a non-empty user label set through
            // m_softKeyShortLabelFunction still takes precedence on the key.
            m_softKeyDisplayNameFunction.SendValue(displayName);
            m_softKeyShortLabelFunction.SetDefaultLabel(shortLabel);
        }
    }
}
