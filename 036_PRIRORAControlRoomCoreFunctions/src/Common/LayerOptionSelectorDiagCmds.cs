/*
 * Registers a "UFLayer" console command group with the shared interpreter and keeps the list of
 * LayerOptionSelector instances those commands act on. ShowAll prints each selector's regularity,
 * regular and current target. SetLayer finds the selector with a given regularity and number and
 * sets its target. It prints a message when no selector matches or the target cannot be parsed.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Console command implementation for <see cref="LayerOptionSelector"/>s.
    /// </summary>
    public class LayerOptionSelectorDiagCmds
    {
        /// <summary>
        /// Filled by AddSelectorInstance in creation order; entries are never removed.
        /// </summary>
        private readonly List<LayerOptionSelector> m_layerOptionSelectors = new List<LayerOptionSelector>();

        /// <summary>
        /// Creates the commands and manages the list of <see cref="LayerOptionSelector"/>s they should work with.
        /// </summary>
        public LayerOptionSelectorDiagCmds()
        {
            // The command group is registered with the interpreter once per instance of this
            // class; LayerOptionSelector creates a single static instance.
            MakeTerminalCommands();
        }

        /// <summary>
        /// Adds a <see cref="LayerOptionSelector"/> instance in order to be controllable with diagnostic commands.
        /// </summary>
        /// <param name="selector"></param>
        public void AddSelectorInstance(LayerOptionSelector selector)
        {
            m_layerOptionSelectors.Add(selector);
        }

        private void MakeTerminalCommands()
        {
            var upFunctionLayerCmd = new CmdLevel("UFLayer", "UF1/UF8 device Layering Commands");

            upFunctionLayerCmd.AddCmd(new Cmd("ShowAll", "Shows info for all layers on all device regularities", ShowAll));

            upFunctionLayerCmd.AddCmd(new Cmd("SetLayer", "Sets a layer to given target", SetLayerTargetCmd,

                new MandatoryArgument("layerRegularity", "Layer regularity"),
                new MandatoryArgument("layerNumber", "1-based layer number"),
                new MandatoryArgument("target", "Target")

            ));

            Singleton<Interp>.Instance.AddCmd(upFunctionLayerCmd);
        }

        private void ShowAll()
        {
            foreach (var sel in m_layerOptionSelectors)
            {
                // One line per selector, for example "<regularity> 3 -> <target>".
                Console.WriteLine($"{sel.LayerRegularity} {sel.LayerRegular} -> {sel.CurTarget}");
            }
        }

        private void SetLayerTargetCmd(UserArgumentValues args)
        {
            // Only the target parse result is checked. The regularity and number go into the
            // search as their out parameters leave them.
            args.GetEnumValueForArgument("layerRegularity", out AssignerRegularity layerRegularity);
            args.GetInt32ValueForArgument("layerNumber", out var layerNumber);

            // Find returns the first selector that matches, or null when none does. layerNumber is
            // compared with LayerRegular exactly as entered.
            var layerSelector = m_layerOptionSelectors.Find(
                sel => sel.LayerRegularity == layerRegularity && sel.LayerRegular == layerNumber);
            
            if (layerSelector != null)
            {
                if (args.GetEnumValueForArgument("target", out LayeringTarget targetValue))
                {
                    layerSelector.SetNewTarget(targetValue);
                }
                else
                {
                    Console.WriteLine("Bad target value.");
                }
            }
            else
            {
                Console.WriteLine($"Invalid layer type '{layerRegularity}' or number '{layerNumber}'");
            }
        }
    }
}
