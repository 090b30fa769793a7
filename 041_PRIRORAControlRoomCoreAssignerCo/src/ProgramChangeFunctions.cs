/*
 * Builds the assignable controls for one numbered program change slot on a port. A generic
 * function holds the slot's channel, bank, sub-bank and program, and sends the configured program
 * change. Four list controls edit those values through its setters, and the generic function
 * reports every change back through UpdateConfigurationValues so that the lists show it. A
 * persisted colour and a persisted label restyle the trigger switch, and pressing that switch
 * sends the program change.
 */
using System.Collections.Generic;

using PRIRORA.GenericFunctionLib;

using PRIRORA.NetworkTypes;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Functions.Common;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class ProgramChangeFunctions
    {
        /// <summary>
        /// The only control restyled by the colour and label settings.
        /// </summary>
        private readonly LedEventTriggerSwitchAssignerFunction m_switchProgramChangeAssignerFunction;

        private readonly CallbackListIndexIntAssignerFunction m_channelCallbackConfigFunction;
        private readonly CallbackListIndexIntAssignerFunction m_bankCallbackConfigFunction;
        private readonly CallbackListIndexIntAssignerFunction m_subBankCallbackConfigFunction;
        private readonly CallbackListIndexIntAssignerFunction m_programChangeValueCallbackConfigFunction;

        public ProgramChangeFunctions(int functionNumber, int port, int defaultMidiChannel, int defaultBank, int defaultSubBank, int defaultProgramChange)
        {
            // The names of every control in this set start with "ProgramChange" plus the slot
            // number, e.g. "ProgramChange12". The value range given here is 0 to 0x2000000.
            ProgramChangeConfigIntGenericFunction programChangeConfigIntGenericFunction = new ProgramChangeConfigIntGenericFunction(
                $"ProgramChange{functionNumber}",
                AssignerRegularity.Midi,
                port,
                0,
                port,
                defaultMidiChannel,
                defaultBank,
                defaultSubBank,
                defaultProgramChange,
                new [] {"PrCh", "ProgramChange"},
                0,
                0x2000000,
                FileStorageFileId.State,
                UpdateConfigurationValues);

            // Channel choices run from 1 to 16, and bank, sub-bank and program from 0 to 127. A
            // selection is passed to the matching setter on the generic function.
            m_channelCallbackConfigFunction = new CallbackListIndexIntAssignerFunction(
                $"ProgramChange{functionNumber}.Channel",
                AssignerRegularity.Midi,
                port,
                0,
                new [] { "PCCh" },
                programChangeConfigIntGenericFunction.SetChannel,
                1,
                16);

            m_bankCallbackConfigFunction = new CallbackListIndexIntAssignerFunction(
                $"ProgramChange{functionNumber}.Bank",
                AssignerRegularity.Midi,
                port,
                0,
                new [] { "PCBk" },
                programChangeConfigIntGenericFunction.SetBank,
                0,
                127);

            m_subBankCallbackConfigFunction = new CallbackListIndexIntAssignerFunction(
                $"ProgramChange{functionNumber}.SubBank",
                AssignerRegularity.Midi,
                port,
                0,
                new [] { "PCSB" },
                programChangeConfigIntGenericFunction.SetSubBank,
                0,
                127);

            m_programChangeValueCallbackConfigFunction = new CallbackListIndexIntAssignerFunction(
                $"ProgramChange{functionNumber}.ProgramChangeValue",
                AssignerRegularity.Midi,
                port,
                0,
                new [] { "PCVa" },
                programChangeConfigIntGenericFunction.SetProgramChange,
                0,
                127);

            // The colour and label settings are not held in fields. They act only through their
            // callbacks, are persisted in the State file under Settings, and default to green and
            // "PATCH n".
            new LedColourTypeEnumConfigFunction(
                $"ProgramChange{functionNumber}.Colour",
                AssignerRegularity.Midi,
                port,
                0,
                UpdateProgramChangeColour,
                FileStorageFileId.State,
                ControlRoomColours.ValidMidiCcColours,
                LedColourType.Green,
                FileStorageCategory.Settings);

            new TextLabelConfigFunction(
                $"ProgramChange{functionNumber}.CustomLabel",
                AssignerRegularity.Midi,
                port,
                0,
                UpdateProgramChangeLegends,
                FileStorageFileId.State,
                new TextValueEventArgs($"PATCH {functionNumber}"),
                FileStorageCategory.Settings);

            // Pressing the switch calls SendConfiguredProgramChange. The two LedStatus values are
            // the switch's LED states.
            m_switchProgramChangeAssignerFunction = new LedEventTriggerSwitchAssignerFunction(
                $"ProgramChange{functionNumber}.Switch",
                AssignerRegularity.Midi,
                port,
                0,
                new[] { "PrCh", $"PATCH {functionNumber}" },
                programChangeConfigIntGenericFunction.SendConfiguredProgramChange,
                LedStatus.Off,
                LedStatus.Overprint
            );
        }

        private void UpdateProgramChangeColour(LedColourType colour)
        {
            m_switchProgramChangeAssignerFunction.SetBaseColour(colour);
        }

        /// <summary>
        /// The first legend stays "PrCh" and only the second follows the label. Unlike the CC
        /// label, blank text is applied as it is.
        /// </summary>
        private void UpdateProgramChangeLegends(TextValueEventArgs args)
        {
            m_switchProgramChangeAssignerFunction.ReplaceLegends(new[] { "PrCh", args.TxtValue });
        }

        /// <summary>
        /// Syncs all four list displays to the values the generic function reports.
        /// </summary>
        private void UpdateConfigurationValues(int channel, int bank, int subBank, int programChange)
        {
            m_channelCallbackConfigFunction.DisplayListEntry(channel);
            m_bankCallbackConfigFunction.DisplayListEntry(bank);
            m_subBankCallbackConfigFunction.DisplayListEntry(subBank);
            m_programChangeValueCallbackConfigFunction.DisplayListEntry(programChange);
        }
    }
}
