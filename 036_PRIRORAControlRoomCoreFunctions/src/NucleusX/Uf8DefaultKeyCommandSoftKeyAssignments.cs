/*
 * Holds default view-key key commands and their user labels per LayerOption. It hands out per-key
 * dictionaries of either the command arguments or the labels. Both getters read the same table, so
 * their keys always match, and an option without an entry yields null. Only NuendoNucleus2 has
 * defaults.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal static class Uf8DefaultKeyCommandSoftKeyAssignments
    {
        /// <summary>
        /// For NuendoNucleus2, view key 1 sends Escape with no modifiers and carries the label
        /// "Show/Hide Mixer".
        /// </summary>
        private static readonly Dictionary<LayerOption, Dictionary<int, KeyCommandData>> s_viewKeyDefaultFunctions = new Dictionary<LayerOption, Dictionary<int, KeyCommandData>>
        {
            {
                LayerOption.NuendoNucleus2, new Dictionary<int, KeyCommandData>
                {
                    // Viewkey 1 = "Show/Hide Mixer"
                    {
                        1, new KeyCommandData(new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.Escape),
                                      "Show/Hide Mixer")
                    }
                }
            }
        };

        public static Dictionary<int, KeyCommandValueEventArgs> GetViewKeyDefaultKeyCommands(LayerOption layerOption)
        {
            s_viewKeyDefaultFunctions.TryGetValue(layerOption, out var viewKeyDefaults);

            if (viewKeyDefaults == null)
            {
                return null;
            }

            // Builds a new dictionary on each call, but the KeyCommandValueEventArgs values are
            // the same shared instances.
            return viewKeyDefaults.ToDictionary(curViewKeyData => curViewKeyData.Key,
                                                curViewKeyData => curViewKeyData.Value.KeyCommandArgs);
        }

        public static Dictionary<int, string> GetViewKeyDefaultKeyCommandUserLabels(LayerOption layerOption)
        {
            s_viewKeyDefaultFunctions.TryGetValue(layerOption, out var viewKeyDefaults);

            if (viewKeyDefaults == null)
            {
                return null;
            }

            // For NuendoNucleus2 this returns {1: "Show/Hide Mixer"}.
            return viewKeyDefaults.ToDictionary(curViewKeyData => curViewKeyData.Key,
                                                curViewKeyData => curViewKeyData.Value.UserLabel);
        }

        private class KeyCommandData
        {
            public KeyCommandValueEventArgs KeyCommandArgs { get; private set; }
            public string UserLabel { get; private set; }

            /// <summary>
            /// Wraps a single key command as a one-element sequence.
            /// </summary>
            public KeyCommandData(HidKeyCommand hidKeyCommand, string userLabel)
                : this(new List<HidKeyCommand>
                       {
                           hidKeyCommand
                       }
                      , userLabel)
            {
            }

            public KeyCommandData(List<HidKeyCommand> hidKeyCommands, string userLabel)
            {
                // The list is passed directly to KeyCommandValueEventArgs, so the sequence keeps
                // the order of the given commands.
                KeyCommandArgs = new KeyCommandValueEventArgs(hidKeyCommands);
                UserLabel = userLabel;
            }
        }
    }
}
