/*
 * Describes the MIDI CC controls: five control types, how many of each there are, and where each
 * type's block starts in two index spaces. It also builds the network set names for tiles and
 * their GUI configs. Tile offsets step by 8, matching the count of 8 for every type except foot
 * switches, so the tiles pack with no gaps, for example Switch 0–7, VPotSwitch 8–15 and FootSwitch
 * 32–33. GUI config offsets step by 16, which leaves unused room after each type.
 */
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Constants
{
    public static class MidiCcInformation
    {
        /// <summary>
        /// Values run 0 to 4 in declaration order, and each is used as a key in the three
        /// dictionaries below.
        /// </summary>
        public enum MidiCcControlType
        {
            Switch = 0,
            VPotSwitch,
            Encoder,
            Fader,
            FootSwitch
        }

        /// <summary>
        /// Switch, VPotSwitch and FootSwitch count as switches; IsReal is the plain negation, so
        /// Encoder, Fader and any undefined cast value count as real.
        /// </summary>
        public static bool IsSwitch(this MidiCcControlType controlType) => controlType == MidiCcControlType.Switch || controlType == MidiCcControlType.VPotSwitch || controlType == MidiCcControlType.FootSwitch;
        public static bool IsReal(this MidiCcControlType controlType) => !controlType.IsSwitch();

        /// <summary>
        /// The counts add up to 34 controls: four types of 8 plus 2 foot switches.
        /// </summary>
        public static readonly Dictionary<MidiCcControlType, int> MidiCcControlTypeAndQuantitiesDict = new Dictionary<MidiCcControlType, int>
        {
            { MidiCcControlType.Switch, 8 },
            { MidiCcControlType.VPotSwitch, 8 },
            { MidiCcControlType.Encoder, 8 },
            { MidiCcControlType.Fader, 8 },
            { MidiCcControlType.FootSwitch, 2 },
        };

        /// <summary>
        /// The Fader block starts at 24, directly after the eight encoder tiles at 16–23.
        /// </summary>
        public static readonly Dictionary<MidiCcControlType, int> ControlTypeToTileIndexDict = new Dictionary<MidiCcControlType, int>
        {
            { MidiCcControlType.Switch, 0 },
            { MidiCcControlType.VPotSwitch, 8 },
            { MidiCcControlType.Encoder, 16 },
            { MidiCcControlType.Fader, 24 },
            { MidiCcControlType.FootSwitch, 32 }
        };

        /// <summary>
        /// Each block here is 16 wide, twice the 8 controls per type, so for example only 16–23 of
        /// the VPotSwitch range 16–31 is filled.
        /// </summary>
        public static readonly Dictionary<MidiCcControlType, int> ControlTypeToGuiConfigIndexDict = new Dictionary<MidiCcControlType, int>
        {
            { MidiCcControlType.Switch, 0 },
            { MidiCcControlType.VPotSwitch, 16 },
            { MidiCcControlType.Encoder, 32 },
            { MidiCcControlType.Fader, 48 },
            { MidiCcControlType.FootSwitch, 64 }
        };

        // The identifier is used in the tileSet name on the network
        public static string GenerateTileSetName(string tilePrefix, int layerRegular, int bank, int tileRegular) =>
            $"{tilePrefix}.Layer{layerRegular}.Bank{bank}.Tile{tileRegular}";

        // Henceforth any place that requires the identifier on the network needs to call on this method
        public static string GenerateGuiConfigSetName(string tilePrefix, int layerRegular, int bank, int tileRegular) =>
            $"{tilePrefix}.Layer{layerRegular}.Bank{bank}.Tile{tileRegular}.ViewModel";

        // MIDI CC Sizes
        public const int FirstMidiCcBank = 1;
        /// <summary>
        /// Banks run from FirstMidiCcBank, which is 1, through 5.
        /// </summary>
        public const int NumberOfMidiCcBanks = 5;
        public const int NumberOfChannelStripsPerBank = 8;
        public const int NumberOfProgramChangesPerTile = 8;
        public const int MaximumNumberOfProgramChangesPerPort = 1000;
    }
}
