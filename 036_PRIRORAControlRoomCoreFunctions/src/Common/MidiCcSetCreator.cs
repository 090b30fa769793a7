/*
 * Creates, for one layer, every MIDI CC and program change control configuration across five banks
 * and up to maxTilesPerBank tiles per bank. Each tile gets a MidiCc tile set and GUI config set
 * holding eight controls of each of four control types plus two foot switches. It also gets a pair
 * of ProgramChangeSets holding eight program change controls. Defaults come from per-type starting
 * CC numbers shifted by eight per bank, and the configs' constructors do the wiring into the sets
 * and the revert function.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using static PRIRORA.ControlRoomCore.Constants.MidiCcInformation;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal static class MidiCcSetCreator
    {
        /// <summary>
        /// First default CC number of each control type in bank 1; the starts of the four
        /// eight-control types are spaced 32 apart.
        /// </summary>
        private static Dictionary<MidiCcControlType, int> s_midiCcControlTypeToStartingValueDict = new Dictionary<MidiCcControlType, int>
        {
            {MidiCcControlType.Encoder, 1 },
            {MidiCcControlType.Fader, 33 },
            {MidiCcControlType.Switch, 65 },
            {MidiCcControlType.VPotSwitch, 97 },
            {MidiCcControlType.FootSwitch, 63 }
        };

        public static void CreateMidiCcSetsForLayer(string tilePrefix, int virtualMidiPort, int layerRegular, int maxTilesPerBank, FileStorageFileId fileStorage, IRegistersFunctions revertFunction = null)
        {
            for (var bank = 1; bank <= 5; bank++)
            {
                for (var setIndex = 1; setIndex <= maxTilesPerBank; setIndex++)
                {
                    var midiCcTileSet = new MidiCcSet(MidiCcInformation.GenerateTileSetName(tilePrefix, layerRegular, bank, setIndex));

                    var guiConfigSet = new MidiCcSet(GenerateGuiConfigSetName(tilePrefix, layerRegular, bank, setIndex));

                    // FootSwitch is handled separately below because it has two controls and a
                    // fixed default.
                    foreach (var midiCcControlType in new MidiCcControlType[] { MidiCcControlType.VPotSwitch, MidiCcControlType.Fader, MidiCcControlType.Switch, MidiCcControlType.Encoder })
                    {
                        // Both index dictionaries must hold the type, since MidiCcConfig looks up
                        // its slots in them.
                        PriroraAssert.Assert(ControlTypeToTileIndexDict.ContainsKey(midiCcControlType), "Attempting to create MidiCc control which does not have a set mapping.");

                        PriroraAssert.Assert(ControlTypeToGuiConfigIndexDict.ContainsKey(midiCcControlType), "Attempting to create MidiCc control which does not have a set mapping.");

                        for (var buttonIndex = 1; buttonIndex <= 8; buttonIndex++)
                        {
                            var defaultNumber = GetDefaultNumberForBankAndControl(bank, midiCcControlType, buttonIndex);

                            // The instance is not kept here; its constructor does the wiring into
                            // the sets.
                            var config = new MidiCcConfig(midiCcTileSet, guiConfigSet, buttonIndex, virtualMidiPort, midiCcControlType, defaultNumber, fileStorage, revertFunction);
                        }
                    }

                    var controlType = MidiCcControlType.FootSwitch;

                    PriroraAssert.Assert(ControlTypeToTileIndexDict.ContainsKey(controlType), "Attempting to create MidiCc control which does not have a set mapping.");

                    PriroraAssert.Assert(ControlTypeToGuiConfigIndexDict.ContainsKey(controlType), "Attempting to create MidiCc control which does not have a set mapping.");

                    for (var buttonIndex = 1; buttonIndex <= 2; buttonIndex++)
                    {
                        // Foot switches get CC 63 and 64 in every bank, bank 5 included.
                        var defaultNumber = s_midiCcControlTypeToStartingValueDict[controlType] + buttonIndex - 1;

                        var config = new MidiCcConfig(midiCcTileSet, guiConfigSet, buttonIndex, virtualMidiPort, controlType, defaultNumber, fileStorage, revertFunction);
                    }

                    var programChangeTileSet = new ProgramChangeSet(MidiCcInformation.GenerateTileSetName(tilePrefix, layerRegular, bank, setIndex));

                    var programChangeGuiConfigSet = new ProgramChangeSet(MidiCcInformation.GenerateGuiConfigSetName(tilePrefix, layerRegular, bank, setIndex));

                    for (var buttonIndex = 1; buttonIndex <= 8; buttonIndex++)
                    {
                        // Eight consecutive addresses per bank: bank 1 gets 1..8, bank 3 button 2
                        // gets 18, bank 5 gets 33..40.
                        var defaultProgramChangeAddress = (bank - 1) * 8 + buttonIndex;

                        var programChangeConfig = new ProgramChangeConfig(programChangeTileSet, programChangeGuiConfigSet, buttonIndex, virtualMidiPort, defaultProgramChangeAddress, fileStorage, revertFunction);
                    }
                }
            }
        }

        /// <summary>
        /// Default CC for a control: start - 1 + controlNum + 8 per bank past the first. Example:
        /// Fader bank 2 control 3 gives 33 - 1 + 3 + 8 = 43. Bank 5 always starts unassigned, and
        /// any result above 127 becomes -1: VPotSwitch bank 4 control 8 gives 97 - 1 + 8 + 24 =
        /// 128, so -1.
        /// </summary>
        private static int GetDefaultNumberForBankAndControl(int bank, MidiCcControlType controlType, int controlNum)
        {
            var bankOffset = (bank - 1) * 8;

            var bankValue = bank == 5 ? MidiCcIntConfigFunction.NoSelectedEntry : s_midiCcControlTypeToStartingValueDict[controlType] - 1 + controlNum + bankOffset;

            return bankValue <= 127 ? bankValue : MidiCcIntConfigFunction.NoSelectedEntry;
        }
    }
}
