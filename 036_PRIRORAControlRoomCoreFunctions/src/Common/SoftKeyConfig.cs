/*
 * Binds one numbered key in a soft key set to the action the user has configured for it: nothing,
 * a DAW command chosen by function identity, or a keyboard key sequence. The constructor builds
 * small functions that each hold one stored or displayed setting. Several of them call back into
 * this class from UpdateHardware or from user input. The class then works out which function
 * identity the key should trigger and which names it should show, and pushes both through
 * SoftKeySetConfig. The function type decides which stored setting is live; the others are kept
 * but ignored until the type changes back.
 */
using System;
using PRIRORA.NetworkTypes;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.GenericFunctionLib;
using PRIRORA.Severity;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class SoftKeyConfig
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SoftKeyConfig", SourceLevels.Warning);

        private static readonly string[] s_softKeyDisplayNameFunctionLegends = new[] {"Name", "Soft Key Name"};
        private static readonly string[] s_keyboardSoftKeySwitchFunctionLegends = new[] { "Key", "Send Key Sequence"};

        /// <summary>
        /// Value objects for three of the function types, held in static fields and shared by every
        /// instance; the constructor picks one of them as the initial value of the function type
        /// setting.
        /// </summary>
        private static readonly EnumValueEventArgs<SoftKeyFunctionType>
            s_noSoftKeyFunctionTypeValue = EnumValueEventArgs<SoftKeyFunctionType>.GetEnumValueEventArgs(SoftKeyFunctionType.None);

        private static readonly EnumValueEventArgs<SoftKeyFunctionType>
            s_dawCommandSoftKeyFunctionTypeValue = EnumValueEventArgs<SoftKeyFunctionType>.GetEnumValueEventArgs(SoftKeyFunctionType.DawCommand);

        private static readonly EnumValueEventArgs<SoftKeyFunctionType>
            s_keyboardCommandSoftKeyFunctionTypeValue = EnumValueEventArgs<SoftKeyFunctionType>.GetEnumValueEventArgs(SoftKeyFunctionType.KeyboardCommand);

        private readonly VirtualMidiPortMapper m_portMapper;
        private readonly SoftKeySetConfig m_softKeySetConfig;

        /// <summary>
        /// Position of this key within its set, passed to SoftKeySet to work out the slot indexes
        /// for the key's function and colour, and used as the key number when applying the label.
        /// </summary>
        private readonly int m_softKeyNumber;

        private readonly string m_softKeySetName;
        private readonly LayerOption m_layerOption;
        /// <summary>
        /// Also changes the slot index that ApplyFunctionToSoftKey gets from
        /// SoftKeySet.GetFunctionIndex, so it must match whether a colour function was created.
        /// </summary>
        private readonly bool m_hasCustomColour;

        private readonly SoftKeyFunctionTypeFunction m_softKeyFunctionTypeFunction;
        private readonly SoftKeyDawCommandConfigFunction m_softKeyDawCommandConfigFunction;

        private readonly ReadonlyStringAssignerFunction m_softKeyDisplayNameFunction;
        private readonly SoftKeyShortLabelFunction m_softKeyShortLabelFunction;

        private readonly KeyCommandFunction m_keyCommandFunction;

        /// <summary>
        /// Shows the stored DAW command as an index into the command list, and routes a user's list
        /// choice back through ApplyDawCommandSelectedListEntryNum.
        /// </summary>
        private readonly SoftKeyDawCommandListEntryAssignerFunction m_softKeyDawCommandSelectedListEntryAssignerFunction;
        /// <summary>
        /// Holds the key sequence; in KeyboardCommand mode its Id is the function the key triggers.
        /// </summary>
        private readonly KeyboardSoftKeyAssignerFunction m_keyCommandSwitchFunction;

        /// <summary>
        /// Each function's name is the set name plus a suffix, and all of them get the same
        /// regularity, regular and index. The initial type depends on which defaults are given: a
        /// default key command selects KeyboardCommand even when a default DAW command id is also
        /// given, a DAW command id alone selects DawCommand, and neither selects None.
        /// </summary>
        public SoftKeyConfig(SoftKeySetConfig softKeySetConfig, int softKeyNumber, LayerOption layerOption, VirtualMidiPortMapper portMapper, 
            AssignerRegularity functionRegularity, int functionRegular, int functionIndex, FileStorageFileId fileStorage, 
            bool hasCustomColour = false, FunctionId defaultDawCommandFunctionId = null, KeyCommandValueEventArgs defaultKeyCommandValue = null,
            string defaultUserLabel = null, IRegistersFunctions revertFunction = null)
        {
            m_softKeySetConfig = softKeySetConfig;
            m_softKeyNumber = softKeyNumber;
            // The set name prefixes every function name below; for example a set named "Bank A"
            // gives "Bank A Name" and "Bank A FunctionType".
            m_softKeySetName = m_softKeySetConfig.SoftKeySetName;

            m_portMapper = portMapper;
            m_layerOption = layerOption;
            m_hasCustomColour = hasCustomColour;

            //The type of the presently choosen function
            var initialFunctionTypeVal = defaultKeyCommandValue != null
                ? s_keyboardCommandSoftKeyFunctionTypeValue
                : defaultDawCommandFunctionId != null
                    ? s_dawCommandSoftKeyFunctionTypeValue
                    : s_noSoftKeyFunctionTypeValue;

            //What the name of the function programmed to the soft key is
            m_softKeyDisplayNameFunction = new ReadonlyStringAssignerFunction(m_softKeySetName + " Name",
                functionRegularity, functionRegular, functionIndex, string.Empty, s_softKeyDisplayNameFunctionLegends);

            //Any custom shortlabel set by the user
            m_softKeyShortLabelFunction = new SoftKeyShortLabelFunction(m_softKeySetName + " Custom Name",
                functionRegularity,functionRegular, functionIndex, this, fileStorage, defaultUserLabel);
            // Only the functions that take fileStorage are registered with revertFunction. The
            // display name, list entry and key switch functions are rewritten from those settings
            // by the Update methods.
            revertFunction?.RegisterFunction(m_softKeyShortLabelFunction);

            m_keyCommandFunction = new KeyCommandFunction(m_softKeySetName + " KeyCommand",
                functionRegularity, functionRegular, functionIndex, this, fileStorage, defaultKeyCommandValue);
            revertFunction?.RegisterFunction(m_keyCommandFunction);

            m_softKeyFunctionTypeFunction = new SoftKeyFunctionTypeFunction(m_softKeySetName + " FunctionType",
                functionRegularity, functionRegular, functionIndex, this, fileStorage, initialFunctionTypeVal);
            revertFunction?.RegisterFunction(m_softKeyFunctionTypeFunction);


            //Control the index of the selected entry in the DAW Command list
            m_softKeyDawCommandSelectedListEntryAssignerFunction = new SoftKeyDawCommandListEntryAssignerFunction(
                m_softKeySetName + " CommandIndex", 
                functionRegularity, functionRegular, functionIndex, this);
            

            //The identity of the Daw Command function assigned to the soft key (incl Midi port info), shift key, colour etc.
            m_softKeyDawCommandConfigFunction = new SoftKeyDawCommandConfigFunction(m_softKeySetName + " DawCommandFunction", 
                functionRegularity, functionRegular, functionIndex, this, fileStorage, defaultDawCommandFunctionId);
            revertFunction?.RegisterFunction(m_softKeyDawCommandConfigFunction);


            // UpdateKeyCommandSequence loads the stored sequence into this function.
            m_keyCommandSwitchFunction = new KeyboardSoftKeyAssignerFunction(m_softKeySetName + " KeyCommandSwitch", functionRegularity,
                functionRegular, functionIndex, s_keyboardSoftKeySwitchFunctionLegends);
            

            //If this soft key has a specific colour to use, instantiate the function to control it.
            //If there is no custom colour the 'hasCustomColour' flag MUST be false
            if (m_hasCustomColour)
            {
                // The id is built first so that the same identity can name the colour function and
                // be handed to the soft key set below.
                FunctionId colourFuncId = new FunctionId(m_softKeySetName + " Colour", functionRegularity,
                functionRegular, functionIndex);
                // Colour choices are limited to ControlRoomColours.ValidSoftKeyColours, and the
                // value starts at Off.
                LedColourTypeEnumConfigFunction colourFunc = new LedColourTypeEnumConfigFunction(
                    colourFuncId.Name, colourFuncId.Regularity, colourFuncId.Regular, colourFuncId.Index,
                    null, fileStorage, ControlRoomColours.ValidSoftKeyColours, LedColourType.Off);
                revertFunction?.RegisterFunction(colourFunc);

                // The colour gets its own slot on the key, at SoftKeySet.GetColourIndex, separate
                // from the slot that ApplyFunctionToSoftKey fills.
                m_softKeySetConfig.ApplyFunctionToSoftKey(SoftKeySet.GetColourIndex(m_softKeyNumber), colourFuncId);
            }

            // These calls come last because each one reads functions created above. Together they
            // apply the initial function, names, list index and key sequence.
            UpdateSoftKeyFunctionType();
            UpdateSoftKeyDawCommandConfiguredFunction();
            UpdateKeyCommandSequence();
        }

        /// <summary>
        /// Called by the constructor and by the type function's UpdateHardware. It applies the
        /// function first and then the names, so both follow the new type.
        /// </summary>
        public void UpdateSoftKeyFunctionType()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "UpdateSoftKeyFunctionType for set {0} key {1} called with function type {2}",
                m_softKeySetName, m_softKeyNumber, m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue);   

            ApplyFunctionToSoftKey();
            UpdateSoftKeyDisplayNames();
        }

        /// <summary>
        /// Called by the short label function's UpdateHardware. It sends the label that will
        /// actually be shown: the user's non-empty custom text, or else the default set by
        /// UpdateSoftKeyDisplayNames.
        /// </summary>
        public void UpdateSoftKeyShortLabel()
        {
            var labelToUse = m_softKeyShortLabelFunction.LabelToUse;
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "About to apply label '{0}' to soft key {1} in set {2}.",
                labelToUse, m_softKeyNumber, m_softKeySetName);
            m_softKeySetConfig.ApplyLabelToSoftKey(m_softKeyNumber, labelToUse);
        }

        /// <summary>
        /// Runs when the stored DAW command changes, and once from the constructor. It first
        /// mirrors the command into the list entry function; an id that the manager cannot place in
        /// the list shows as -1, the same value as NoSelectedEntry.
        /// </summary>
        public void UpdateSoftKeyDawCommandConfiguredFunction()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "UpdateSoftKeyDawCommandConfiguredFunction for set {0} key {1} called with function {2}",
                m_softKeySetName, m_softKeyNumber, m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue);

            var maybeSelectedListIndex = AssignableDawCommandsManager.GetDawCommandListIndexForFunctionId(m_layerOption,
                m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue);

            m_softKeyDawCommandSelectedListEntryAssignerFunction.DisplayListEntry(
                maybeSelectedListIndex.HasValue ? (int) maybeSelectedListIndex : -1);

            //Don't refresh oled unless we're actually using this daw command
            if (m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue == SoftKeyFunctionType.DawCommand)
            {
                ApplyFunctionToSoftKey();
                UpdateSoftKeyDisplayNames();
            }
        }

        /// <summary>
        /// Copies the stored sequence into the switch function whose Id the key triggers, then
        /// refreshes the names, because in keyboard mode the display name is derived from the
        /// sequence.
        /// </summary>
        public void UpdateKeyCommandSequence()
        {
            KeyCommandValueEventArgs keyCommand = m_keyCommandFunction.CurrentKeyCommandValue;
            s_trace.TraceEvent(TraceEventType.Verbose,
                "UpdateKeyCommandSequence for set {0} key {1} called with sequence {2}",
                m_softKeySetName, m_softKeyNumber, keyCommand.Equals(KeyCommandFunction.EmptyKeySequenceValue) ? "<Empty>" : keyCommand.ToDisplayString());
            
            m_keyCommandSwitchFunction.SetKeySequence(keyCommand);

            UpdateSoftKeyDisplayNames();
        }

        /// <summary>
        /// Handles a user's choice from the DAW command list. -1 maps to NoFunctionId. An index
        /// that the manager cannot resolve is logged and also maps to NoFunctionId. The result is
        /// written to the DAW command config function with origin User, so the function identity is
        /// stored there and the list index is not.
        /// </summary>
        public void ApplyDawCommandSelectedListEntryNum(int listEntry)
        {
            FunctionId maybeId = listEntry == -1
                ? CommonFunctionIds.NoFunctionId
                : AssignableDawCommandsManager.GetFunctionIdForDawCommandListIndex(m_layerOption, listEntry);

            if (maybeId == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "ApplyDawCommandListIndex failed to find Function for listEntry {0}", listEntry);
                maybeId = CommonFunctionIds.NoFunctionId;
            }

            s_trace.TraceEvent(TraceEventType.Verbose,
                "ApplyDawCommandListIndex applying list entry {0}, mapped to function '{1}'",
                listEntry, maybeId);

            m_softKeyDawCommandConfigFunction.SetValue(new FunctionIdValueEventArgs(maybeId), false, FunctionNewValueOrigin.User);
        }


        /// <summary>
        /// Chooses the identity the key should trigger from the current type. DawCommand gives the
        /// stored command, KeyboardCommand gives the key switch function's own Id, and None or any
        /// other type gives NoFunctionId.
        /// </summary>
        private void ApplyFunctionToSoftKey()
        {
            FunctionId functionId;

            var funcType = m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue;
            switch (funcType)
            {
                case SoftKeyFunctionType.DawCommand:
                    functionId = m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue;
                    break;
                case SoftKeyFunctionType.KeyboardCommand:
                    functionId = m_keyCommandSwitchFunction.Id;
                    break;
                case SoftKeyFunctionType.None:
                    functionId = CommonFunctionIds.NoFunctionId;
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, "ApplyFunctionToSoftKey got unsupported Function Type {0}", funcType);
                    functionId = CommonFunctionIds.NoFunctionId;
                    break;                  
            }

            FunctionId midiBasedFunctionId;
            //Dynamic Midi port numbers - replace port number with the virtual port number
            if (functionId.Regularity == AssignerRegularity.Midi) 
            {
                midiBasedFunctionId = new FunctionId(functionId.Name,
                    AssignerRegularity.Midi, m_portMapper.Port, functionId.Index);
            }
            else
            {
                midiBasedFunctionId = functionId;
            }

            // The slot index from SoftKeySet.GetFunctionIndex depends on m_hasCustomColour, so a
            // key that has a colour slot places its function at a different index.
            s_trace.TraceEvent(TraceEventType.Verbose,
                "About to apply {0} to soft key {1} in set {2}.",
                midiBasedFunctionId, m_softKeyNumber, m_softKeySetName);

            //Apply the given function to the soft key via the soft key set        
            m_softKeySetConfig.ApplyFunctionToSoftKey(
                SoftKeySet.GetFunctionIndex(m_softKeyNumber, m_hasCustomColour), midiBasedFunctionId);
        }

        /// <summary>
        /// Derives a full name and a short label from the current type. The full name goes to the
        /// read-only display function. The short label only becomes the short label function's
        /// default, so a non-empty custom label set by the user still takes precedence.
        /// </summary>
        private void UpdateSoftKeyDisplayNames()
        {
            string displayName;
            string shortLabel;

            var funcType = m_softKeyFunctionTypeFunction.CurrentEnumValue.EnumValue;
            switch (funcType)
            {
                case SoftKeyFunctionType.DawCommand:
                    // When the manager returns null names for an id, both strings below fall back
                    // to empty.
                    var names = AssignableDawCommandsManager.GetNamesForDawCommandFunctionId(m_layerOption,
                        m_softKeyDawCommandConfigFunction.CurrentFunctionIdValue);

                    displayName = names?.DisplayName ?? String.Empty;
                    shortLabel = names?.ShortLabel ?? String.Empty;
                    break;

                case SoftKeyFunctionType.KeyboardCommand:
                    displayName = KeyCommandToDisplayLabel.GetShortDisplayLabel(m_keyCommandFunction.CurrentKeyCommandValue);

                    // In keyboard mode the short label is always this fixed text; the sequence
                    // itself appears only in the display name.
                    shortLabel = "Keystroke";
                    break;
                case SoftKeyFunctionType.None:
                    displayName = String.Empty;
                    shortLabel = String.Empty;
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, "UpdateSoftKeyDisplayName got unsupported Function Type {0}", funcType);
                    displayName = String.Empty;
                    shortLabel = String.Empty;
                    break;
            }            

            m_softKeyDisplayNameFunction.SendValue(displayName);

            m_softKeyShortLabelFunction.SetDefaultLabel(shortLabel);
        }

    }
}
