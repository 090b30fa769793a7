/*
 * Holds a static table of default key commands for each layer option, keyed by view-key number,
 * and hands out two views of it: the key-command event args and the labels shown to the user. Both
 * public lookups read the same table, so for a given layer option their keys match. Only LogicPro
 * has an entry, which maps view key 1 to a single unmodified X keypress.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal static class DefaultKeyCommandSoftKeyAssignments
    {
        /// <summary>
        /// Returns a new dictionary from view-key number to key-command args, or null when the
        /// layer option has no entry; for LogicPro it yields {1 → args holding one X keypress}. The
        /// args objects are the same instances held in the table.
        /// </summary>
        public static Dictionary<int, KeyCommandValueEventArgs> GetViewKeyDefaultKeyCommands(LayerOption layerOption)
        {
            if (!s_viewKeyDefaultFunctions.TryGetValue(layerOption, out var viewKeyFunctions))
            {
                return null;
            }

            return viewKeyFunctions.ToDictionary(curViewKeyData => curViewKeyData.Key,
                                                 curViewKeyData => curViewKeyData.Value.KeyCommandArgs);
        }

        /// <summary>
        /// Same lookup, but it returns the labels; callers must handle null for any layer option
        /// not in the table.
        /// </summary>
        public static Dictionary<int, string> GetViewKeyDefaultKeyCommandUserLabels(LayerOption layerOption)
        {
            if (!s_viewKeyDefaultFunctions.TryGetValue(layerOption, out var viewKeyFunctions))
            {
                return null;
            }

            return viewKeyFunctions.ToDictionary(curViewKeyData => curViewKeyData.Key,
                                                 curViewKeyData => curViewKeyData.Value.UserLabel);
        }

        private static readonly Dictionary<LayerOption, Dictionary<int, KeyCommandData>> s_viewKeyDefaultFunctions =
            new Dictionary<LayerOption, Dictionary<int, KeyCommandData>>
            {
                {
                    LayerOption.LogicPro,
                    new Dictionary<int, KeyCommandData>
                    {
                        { 1, new KeyCommandData(new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.X, 0), "Show/Hide Mixer") }
                    }
                }
            };

        /// <summary>
        /// Pairs one key-command sequence with its display label; the single-command constructor
        /// wraps the command in a one-element list.
        /// </summary>
        private class KeyCommandData
        {
            public KeyCommandData(HidKeyCommand hidKeyCommand, string userLabel) : this(
                new List<HidKeyCommand> { hidKeyCommand },
                userLabel)
            {
            }

            public KeyCommandData(List<HidKeyCommand> hidKeyCommands, string userLabel)
            {
                KeyCommandArgs = new KeyCommandValueEventArgs(hidKeyCommands);
                UserLabel = userLabel;
            }

            public KeyCommandValueEventArgs KeyCommandArgs { get; private set; }

            public string UserLabel { get; private set; }
        }
    }
}
