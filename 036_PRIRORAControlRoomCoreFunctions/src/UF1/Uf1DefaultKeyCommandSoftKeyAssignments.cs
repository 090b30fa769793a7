/*
 * Holds the UF1 default key commands for secondary transport soft keys, one set per layer, each
 * paired with a user label. A static table maps each layer to key indices and their data. Two
 * lookups project one layer's entries into either the key-command args or the labels, keyed by the
 * same indices.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ControlRoomCore.Functions.UF1
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal static class Uf1DefaultKeyCommandSoftKeyAssignments
    {
        /// <summary>
        /// Pairs a key-command args object with its label; the single-command constructor wraps the
        /// command in a one-item list and hands it to the list constructor.
        /// </summary>
        private class KeyCommandData
        {
            public KeyCommandValueEventArgs KeyCommandArgs { get; private set; }

            public string UserLabel { get; private set; }

            public KeyCommandData(HidKeyCommand hidKeyCommand, string userLabel)
                : this(new List<HidKeyCommand> {hidKeyCommand}, userLabel)
            {
            }

            public KeyCommandData(List<HidKeyCommand> hidKeyCommands, string userLabel)
            {
                KeyCommandArgs = new KeyCommandValueEventArgs(hidKeyCommands);
                UserLabel = userLabel;
            }
        }

        /// <summary>
        /// Each listed layer has one entry, all with no modifiers: Layer1 index 4 sends keypad 7,
        /// Layer2 index 5 sends X, and Layer3 index 4 sends C.
        /// </summary>
        private static readonly Dictionary<LayerOption, Dictionary<int, KeyCommandData>> s_secondaryTransportKeyDefaultFunctions =
            new Dictionary<LayerOption, Dictionary<int, KeyCommandData>>
            {
                {
                    LayerOption.Layer1, new Dictionary<int, KeyCommandData>
                    {
                        //Layer1
                        {
                            4, new KeyCommandData(new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.Kp7, 0),
                                                  "Click")
                        }
                    }
                },
                {
                    LayerOption.Layer2, new Dictionary<int, KeyCommandData>
                    {
                        //Layer2
                        {
                            5, new KeyCommandData(new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.X, 0),
                                                  "Show/Hide Mixer")
                        }
                    }
                },
                {
                    LayerOption.Layer3, new Dictionary<int, KeyCommandData>
                    {
                        //Layer3
                        {
                            4, new KeyCommandData(new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.C, 0),
                                                  "Metronome")
                        }
                    }
                }
            };


        public static Dictionary<int, KeyCommandValueEventArgs> GetSecondaryTransportKeyDefaultKeyCommands(LayerOption layerOption)
        {
            // For a layer missing from the table, TryGetValue leaves null and the method returns
            // null rather than an empty dictionary. A new dictionary is built on each call, but
            // the args objects in it are the shared static instances; for example, Layer2 gives
            // {5: args for X}.
            s_secondaryTransportKeyDefaultFunctions.TryGetValue(layerOption, out var keyCommandLayout);
            return keyCommandLayout?.ToDictionary(curSecondaryTransportKeyData => curSecondaryTransportKeyData.Key,
                                                  curSecondaryTransportKeyData => curSecondaryTransportKeyData.Value.KeyCommandArgs);
        }

        public static Dictionary<int, string> GetSecondaryTransportKeyDefaultKeyCommandUserLabels(LayerOption layerOption)
        {
            // Uses the same lookup as the key-command method, so the indices match; for example,
            // Layer3 gives {4: "Metronome"}, and an unlisted layer gives null.
            s_secondaryTransportKeyDefaultFunctions.TryGetValue(layerOption, out var keyCommandLayout);
            return keyCommandLayout?.ToDictionary(curSecondaryTransportKeyData => curSecondaryTransportKeyData.Key,
                                                  curSecondaryTransportKeyData => curSecondaryTransportKeyData.Value.UserLabel);
        }
    }
}
