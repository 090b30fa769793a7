/*
 * Adds a NucxLayer command level to the terminal interpreter, with two commands that act on the
 * registered selectors, keyed by layer regular. ShowAll prints each layer's regular and current
 * target. SetLayer takes a layer number and a target, forwards the target to that layer's
 * selector, and prints a message for an unknown layer or a bad target.
 */
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class LayerOptionSelectorDiagCmds
    {
        public LayerOptionSelectorDiagCmds()
        {
            MakeTerminalCommands();
        }

        /// <summary>
        /// Layer regulars must be unique, since Add throws on a duplicate.
        /// </summary>
        public void AddSelectorInstance(LayerOptionSelector selector)
        {
            m_layerOptionSelectors.Add(selector.LayerRegular, selector);
        }

        private void MakeTerminalCommands()
        {
            CmdLevel cmdLevel = new CmdLevel("NucxLayer", "NUCX Layering Commands");
            cmdLevel.AddCmd(new Cmd("ShowAll", "Shows info for all layers", ShowAll));
            cmdLevel.AddCmd(new Cmd("SetLayer", "Sets a layer to given target", SetLayerTargetCmd,
                                    new MandatoryArgument("layerNumber", "1-based layer number"),
                                    new MandatoryArgument("target", "Target")));

            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private void ShowAll()
        {
            foreach (var instance in m_layerOptionSelectors.Values)
            {
                System.Console.WriteLine($"{instance.LayerRegular} -> {instance.CurTarget}");
            }
        }

        /// <summary>
        /// The layer number, though described as 1-based, is looked up directly as a layer regular,
        /// so "SetLayer 2 ProTools" reaches the selector registered with regular 2. The target
        /// starts as ProTools, but only a successful parse leads to a change.
        /// </summary>
        private void SetLayerTargetCmd(UserArgumentValues args)
        {
            int layerNumber;
            args.GetInt32ValueForArgument("layerNumber", out layerNumber);

            if (m_layerOptionSelectors.TryGetValue(layerNumber, out LayerOptionSelector selector))
            {
                LayeringTarget target = LayeringTarget.ProTools;

                if (args.GetEnumValueForArgument("target", ref target))
                {
                    selector.SetNewTarget(target);
                }
                else
                {
                    System.Console.WriteLine("Bad target value.");
                }
            }
            else
            {
                System.Console.WriteLine($"Invalid layer number {layerNumber}.");
            }
        }

        private readonly Dictionary<int, LayerOptionSelector> m_layerOptionSelectors = new Dictionary<int, LayerOptionSelector>();
    }
}
