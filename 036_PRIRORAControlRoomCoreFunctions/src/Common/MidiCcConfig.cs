/*
 * Wires one MIDI CC control slot of a tile to the functions the assigner should bind to it.
 * MidiCcConfig owns a MidiCcIntConfigFunction that stores the chosen CC number and MIDI channel
 * packed into one persisted integer. It also owns two list functions through which the user picks
 * the number and the channel. A pick goes into SetMidiCcNumber or SetMidiChannelNumber, is
 * range-limited and packed by CompressAndStoreConfiguration. UpdateHardware unpacks the stored
 * value and calls back UpdateAssignedFunctions, which rebinds the tile slot and the two GUI config
 * slots to function ids named after the number and channel, or clears them when nothing is
 * selected.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;
using System;
using static PRIRORA.ControlRoomCore.Constants.MidiCcInformation;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class MidiCcConfig
    {
        /// <summary>
        /// Set whose slot ControlTypeToTileIndexDict[m_controlType] + m_midiCcAssignerControlNumber
        /// receives the control's .Switch or .Real function.
        /// </summary>
        private readonly MidiCcSet m_midiCcTileSet;
        /// <summary>
        /// Set holding this control's colour and custom-label slots, addressed through
        /// MidiCcSet.GetColourIndex and GetFunctionIndex on top of the control type's GUI offset.
        /// </summary>
        private readonly MidiCcSet m_midiCcGuiConfigSet;
        private readonly int m_midiCcAssignerControlNumber;
        private readonly MidiCcControlType m_controlType;
        private readonly int m_virtualMidiPort;

        /// <summary>
        /// List functions that show the current selection and forward a user's pick to the config
        /// function; UpdateAssignedFunctions keeps their displayed entry in step.
        /// </summary>
        private readonly CallbackListIndexIntAssignerFunction m_midiCcSelectedMidiCcFunction;
        private readonly CallbackListIndexIntAssignerFunction m_midiCcSelectedMidiChannelFunction;

        /// <summary>
        /// Builds the stored config function and the two pickers, then binds the sets to the
        /// defaults at once. A defaultMidiCcNumber of -1 (NoSelectedEntry) leaves the control
        /// unassigned.
        /// </summary>
        public MidiCcConfig(MidiCcSet midiCcTileSet, MidiCcSet midiCcViewModelSet, int midiCcAssignerControlNumber, int virtualMidiPort, MidiCcControlType controlType, int defaultMidiCcNumber, FileStorageFileId fileStorage, IRegistersFunctions revertFunction = null)
        {
            m_midiCcTileSet = midiCcTileSet;
            m_midiCcGuiConfigSet = midiCcViewModelSet;
            m_midiCcAssignerControlNumber = midiCcAssignerControlNumber;
            m_controlType = controlType;
            m_virtualMidiPort = virtualMidiPort;

            // Prefix for the three function names: set name "S", a control type whose ToString is
            // "Fader" and control number 3 give "S.Fader3".
            var configName = GenerateConfigName(midiCcViewModelSet.Name, controlType, midiCcAssignerControlNumber);

            // A real default number starts on channel 1; a -1 number also makes the channel -1, so
            // the pair reads as unselected.
            var defaultMidiChannel = defaultMidiCcNumber == -1 ? -1 : 1;

            // The stored range -1..2047 covers every packed pair: channel 16 with CC 127 packs to
            // (15 << 7) + 127 = 2047.
            var configFunction = new MidiCcIntConfigFunction(configName + ".MidiCcAndChannel.Config", AssignerRegularity.MidiChannel, virtualMidiPort, 0, new[] { "MCCH", "MidiCc and Channel Value" }, defaultMidiCcNumber, defaultMidiChannel, MidiCcIntConfigFunction.NoSelectedEntry, 2047, fileStorage, UpdateAssignedFunctions);

            // Registered with the revert function, when one is given, so it can be reset along
            // with the other functions registered there.
            revertFunction?.RegisterFunction(configFunction);

            // CC picker with entries -1..127; a pick goes straight to SetMidiCcNumber.
            m_midiCcSelectedMidiCcFunction = new CallbackListIndexIntAssignerFunction(configName + ".MidiCc", AssignerRegularity.MidiChannel, virtualMidiPort, 0, new[] { "MCC" }, configFunction.SetMidiCcNumber, MidiCcIntConfigFunction.NoSelectedEntry, 127);

            // Channel picker with entries -1..16; a pick goes straight to SetMidiChannelNumber.
            m_midiCcSelectedMidiChannelFunction = new CallbackListIndexIntAssignerFunction(configName + ".MidiChannel", AssignerRegularity.MidiChannel, virtualMidiPort, 0, new[] { "MCH" }, configFunction.SetMidiChannelNumber, MidiCcIntConfigFunction.NoSelectedEntry, 16);

            // Binds the sets and picker displays to the defaults now; later changes arrive through
            // the callback passed to the config function.
            UpdateAssignedFunctions(defaultMidiChannel, defaultMidiCcNumber);
        }

        /// <summary>
        /// Callback of the config function: binds the control's tile slot and its GUI colour and
        /// label slots from a channel and CC number, and shows both values in the pickers.
        /// </summary>
        private void UpdateAssignedFunctions(int midiCcChannel, int midiCcNumber)
        {
            FunctionId functionId;

            // One missing half counts as no selection: both pickers show -1 and all three slots
            // get GroupBuilder.NoFunctionId.
            if (midiCcNumber == MidiCcIntConfigFunction.NoSelectedEntry || midiCcChannel == MidiCcIntConfigFunction.NoSelectedEntry)
            {
                m_midiCcSelectedMidiCcFunction.DisplayListEntry(MidiCcIntConfigFunction.NoSelectedEntry);

                m_midiCcSelectedMidiChannelFunction.DisplayListEntry(MidiCcIntConfigFunction.NoSelectedEntry);

                functionId = GroupBuilder.NoFunctionId;

                m_midiCcTileSet.SetFunctionForControl(ControlTypeToTileIndexDict[m_controlType] + m_midiCcAssignerControlNumber, functionId);

                m_midiCcGuiConfigSet.SetFunctionForControl(ControlTypeToGuiConfigIndexDict[m_controlType] + MidiCcSet.GetColourIndex(m_midiCcAssignerControlNumber), functionId);

                m_midiCcGuiConfigSet.SetFunctionForControl(ControlTypeToGuiConfigIndexDict[m_controlType] + MidiCcSet.GetFunctionIndex(m_midiCcAssignerControlNumber), functionId);
            }
            else
            {
                m_midiCcSelectedMidiCcFunction.DisplayListEntry(midiCcNumber);

                m_midiCcSelectedMidiChannelFunction.DisplayListEntry(midiCcChannel);

                var controlTypeString = m_controlType.IsSwitch() ? ".Switch" : ".Real";

                // Example: CC 20 on channel 3 with IsSwitch false yields
                // MidiCc20.MidiChannel3.Real for the tile, and MidiCc20.MidiChannel3.Colour and
                // .CustomLabel for the GUI slots.
                var baseFunctionName = "MidiCc" + midiCcNumber.ToString() + ".MidiChannel" + midiCcChannel.ToString();

                functionId = new FunctionId(baseFunctionName + controlTypeString, AssignerRegularity.MidiChannel, m_virtualMidiPort, 0);

                m_midiCcTileSet.SetFunctionForControl(ControlTypeToTileIndexDict[m_controlType] + m_midiCcAssignerControlNumber, functionId);

                // The GUI function names carry no control-type suffix, so switch and real controls
                // set to the same CC and channel bind the same colour and label functions.
                functionId = new FunctionId(baseFunctionName + ".Colour", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0);

                m_midiCcGuiConfigSet.SetFunctionForControl(ControlTypeToGuiConfigIndexDict[m_controlType] + MidiCcSet.GetColourIndex(m_midiCcAssignerControlNumber), functionId);

                functionId = new FunctionId(baseFunctionName + ".CustomLabel", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0);
                m_midiCcGuiConfigSet.SetFunctionForControl(ControlTypeToGuiConfigIndexDict[m_controlType] + MidiCcSet.GetFunctionIndex(m_midiCcAssignerControlNumber), functionId);
            }
        }

        private static string GenerateConfigName(string setConfigName, MidiCcControlType controlType, int midiCcNumber)
        {
            return setConfigName + '.' + controlType.ToString() + midiCcNumber.ToString();
        }
    }

    /// <summary>
    /// Persisted knob-style generic function holding a CC number and channel as one integer,
    /// ((channel - 1) &lt;&lt; 7) + cc, or -1 for no selection. SetFunctions attaches the assigner
    /// knob, per-user file storage and no grouping.
    /// </summary>
    internal class MidiCcIntConfigFunction : IntRealGenericFunction
    {
        private readonly object m_configurationLock = new object();
        /// <summary>
        /// Receives (channel, ccNumber) after each decode in UpdateHardware.
        /// </summary>
        private readonly Action<int, int> UpdateConfiguration;
        private int m_midiChannel;
        private int m_midiCcNumber;
        /// <summary>
        /// Marker used for an unselected number, channel, packed value and list entry alike.
        /// </summary>
        public const int NoSelectedEntry = -1;
        /// <summary>
        /// True when both halves were unselected before the latest change; lets
        /// CompressAndStoreConfiguration complete a half-filled pair instead of storing -1.
        /// </summary>
        private bool m_previouslyNoSelectedEntry;

        public MidiCcIntConfigFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, int midiCcNumber, int midiChannel, int minValue, int maxValue, FileStorageFileId fileId, Action<int, int> callback) : base(new RealValueEventArgs(GenerateMidiCcStorageValue(midiChannel, midiCcNumber)), minValue, maxValue)
        {
            this.UpdateConfiguration = callback;
            this.m_midiChannel = midiChannel;
            this.m_midiCcNumber = midiCcNumber;

            if (m_midiChannel == MidiCcIntConfigFunction.NoSelectedEntry && m_midiCcNumber == MidiCcIntConfigFunction.NoSelectedEntry)
            {
                m_previouslyNoSelectedEntry = true;
            }
            else
            {
                m_previouslyNoSelectedEntry = false;
            }

            this.SetFunctions(new KnobGenericAssignerFunction(new FunctionId(name, regularity, regular, index), DisplayAs.Knob, legends, this), new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.PerUser), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Sets the channel from the channel picker. -1 clears both halves, since a lone channel
        /// can't be stored; other values are range-limited to 1..16. The flag is refreshed first so
        /// it reflects the state being left.
        /// </summary>
        public void SetMidiChannelNumber(int number)
        {
            lock (m_configurationLock)
            {
                UpdatePreviouslyNotSelected();

                if (number == MidiCcIntConfigFunction.NoSelectedEntry)
                {
                    m_midiChannel = MidiCcIntConfigFunction.NoSelectedEntry;
                    m_midiCcNumber = MidiCcIntConfigFunction.NoSelectedEntry;
                }
                else
                {
                    m_midiChannel = RangeLimitHelper.RangeLimit(number, 1, 16);
                }
            }

            // Called after the lock is released; it takes the lock again itself and pushes the
            // packed value.
            CompressAndStoreConfiguration();
        }

        /// <summary>
        /// Counterpart for the CC number, range-limited to 0..127; -1 clears both halves.
        /// </summary>
        public void SetMidiCcNumber(int number)
        {
            lock (m_configurationLock)
            {
                UpdatePreviouslyNotSelected();

                if (number == MidiCcIntConfigFunction.NoSelectedEntry)
                {
                    m_midiCcNumber = MidiCcIntConfigFunction.NoSelectedEntry;
                    m_midiChannel = MidiCcIntConfigFunction.NoSelectedEntry;
                }
                else
                {
                    m_midiCcNumber = RangeLimitHelper.RangeLimit(number, 0, 127);
                }
            }

            CompressAndStoreConfiguration();
        }

        /// <summary>
        /// Only ever sets the flag; CompressAndStoreConfiguration clears it once a pair has been
        /// completed.
        /// </summary>
        private void UpdatePreviouslyNotSelected()
        {
            if (m_midiChannel == MidiCcIntConfigFunction.NoSelectedEntry && m_midiCcNumber == MidiCcIntConfigFunction.NoSelectedEntry)
            {
                m_previouslyNoSelectedEntry = true;
            }
        }

        /// <summary>
        /// Packs a pair into the stored integer: the low 7 bits hold the CC and the next 4 bits
        /// hold channel - 1. Example: channel 3, CC 20 gives (2 &lt;&lt; 7) + 20 = 276. Either half
        /// at -1 gives -1.
        /// </summary>
        private static int GenerateMidiCcStorageValue(int midiChannel, int midiCcNumber)
        {
            if (midiChannel == MidiCcIntConfigFunction.NoSelectedEntry || midiCcNumber == MidiCcIntConfigFunction.NoSelectedEntry)
            {
                return MidiCcIntConfigFunction.NoSelectedEntry;
            }

            return ((midiChannel - 1) << 7) + midiCcNumber;
        }

        /// <summary>
        /// Turns the two fields into the stored value. Trace: from nothing selected, picking CC 10
        /// leaves the channel at -1; the flag is set, so the channel is range-limited into 1..16,
        /// the pair is packed and the flag cleared. With the flag clear, a half-filled pair stores
        /// -1.
        /// </summary>
        private void CompressAndStoreConfiguration()
        {
            int integerValueToSet;

            lock (m_configurationLock)
            {
                if (m_midiChannel == MidiCcIntConfigFunction.NoSelectedEntry && m_midiCcNumber == MidiCcIntConfigFunction.NoSelectedEntry)
                {
                    integerValueToSet = MidiCcIntConfigFunction.NoSelectedEntry;
                }
                else if (m_midiChannel == MidiCcIntConfigFunction.NoSelectedEntry || m_midiCcNumber == MidiCcIntConfigFunction.NoSelectedEntry)
                {
                    if (m_previouslyNoSelectedEntry)
                    {
                        m_midiChannel = RangeLimitHelper.RangeLimit(m_midiChannel, 1, 16);

                        m_midiCcNumber = RangeLimitHelper.RangeLimit(m_midiCcNumber, 0, 127);

                        integerValueToSet = GenerateMidiCcStorageValue(m_midiChannel, m_midiCcNumber);

                        m_previouslyNoSelectedEntry = false;
                    }
                    else
                    {
                        integerValueToSet = MidiCcIntConfigFunction.NoSelectedEntry;
                    }
                }
                else
                {
                    integerValueToSet = GenerateMidiCcStorageValue(m_midiChannel, m_midiCcNumber);
                }
            }

            // SetValue is skipped when the packed value is unchanged, and runs outside the lock.
            if (CurrentIntValue != integerValueToSet)
            {
                SetValue(new RealValueEventArgs(integerValueToSet));
            }
        }

        /// <summary>
        /// Decodes CurrentIntValue back into the fields and passes the pair to the callback; for
        /// 276, 276 &amp; 127 = 20 and ((276 &gt;&gt; 7) &amp; 15) + 1 = 3.
        /// </summary>
        protected override void UpdateHardware()
        {
            int midiCcNumber;

            int midiChannelNumber;

            lock (m_configurationLock)
            {
                if (CurrentIntValue == MidiCcIntConfigFunction.NoSelectedEntry)
                {
                    midiCcNumber = MidiCcIntConfigFunction.NoSelectedEntry;
                    midiChannelNumber = MidiCcIntConfigFunction.NoSelectedEntry;
                }
                else
                {
                    m_midiCcNumber = CurrentIntValue & 127;

                    m_midiChannel = ((CurrentIntValue >> 7) & 15) + 1;

                    midiCcNumber = m_midiCcNumber;

                    midiChannelNumber = m_midiChannel;
                }
            }

            // The callback runs after the lock is released, using the copied locals.
            UpdateConfiguration(midiChannelNumber, midiCcNumber);
        }
    }
}
