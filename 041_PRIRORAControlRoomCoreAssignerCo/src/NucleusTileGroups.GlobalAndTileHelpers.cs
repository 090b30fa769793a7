/*
 * Creates the helper functions, softkey colour adapters and enum-to-switch adaptors that the tile
 * groups depend on. Each builder walks the regular indices of one assigner regularity (layer,
 * tile, strip or virtual MIDI port) and constructs objects per index. Most of these objects are
 * not kept here. Only the enum-to-switch adaptors have their switch function ids recorded, in maps
 * keyed by layer or port, so later code can find them. The two name builders return group names
 * made by appending a layer and layer-option string to a base name.
 */
#region Namespace Imports

using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors;

#endregion

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        private void BuildGlobalHelperFunctions()
        {
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusXTile))
            {
                // For each tile, wraps a straight-through "CurrentLayerLayerOption" function and
                // derives from it a switch named "CurrentLayerIsPlugin", which is on when the
                // option equals LayerOption.Plugin.
                var currentLayerOption = new EnumToSwitch<LayerOption>(new StraightThroughFunction(
                        new FunctionId("CurrentLayerLayerOption", AssignerRegularity.NucleusXTile, layer, 0),
                        new ControlId("CurrentLayerLayerOption.Control", AssignerRegularity.NucleusXTile, layer, 0))
                    .FunctionId, "CurrentLayerIsPlugin", new[] {"Plug", "LayerIsPlugin"}, LayerOption.Plugin);
            }
        }

        private void BuildTileHelperFunctions()
        {
            // This call runs before any per-strip or per-tile object below is created, so the
            // shared plugin helper functions are requested first on every call to this method.
            Singleton<SharedTileGroupPluginHelperFunctions>.Instance.EnsureGlobalSharedHelperFunctionsBuilt();

            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerTileStripRegularity))
            {
                //Defines color of each softkey on the UF8.
                new SoftKeyColourAdapter("Uf8SoftKeyColourAdapter", AssignerRegularity.PerTileStripRegularity, layer, 0);
            }

            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusXTile))
            {
                // Makes three view-key adapters per tile, named with the suffixes 1 to 3.
                for (int id = 1; id <= 3; id++)
                {
                    new SoftKeyColourAdapter("Uf8ViewKeyColourAdapter" + id, AssignerRegularity.NucleusXTile, layer, 0);
                }
            }

            foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusXTile))
            {
                // The keyboard dismiss fires only after a 2500 hold delay, so a short tap does not
                // dismiss. It is made per tile (036 KeyboardCommandFunctions), and the tile's
                // permanently assigned group holds the held version.
                new PressHoldSwitch(
                    new FunctionId("KeyboardIdDismiss", AssignerRegularity.NucleusXTile, tile, 0),
                    "LongPressHold.KeyboardIdDismiss", msHoldDuration: 2500);
            }

            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusXTile))
            {
                // Creates a boolean switch function "EncoderFineAdjust" for each tile, short name
                // "Fine", and passes its id to a latch-to-momentary wrapper named
                // "Momentary.EncoderFineAdjust".
                new LatchToMomentarySwitch(new SwitchBoolGenericFunction("EncoderFineAdjust", AssignerRegularity.NucleusXTile, layer, 0, new[] {"Fine"}, false).GenericAssignerFunction.Id, "Momentary.EncoderFineAdjust"); 
            }
        }

        private void BuildCurrentLayerWrappers()
        {
        }

        private void BuildEnumToSwitchAdaptors()
        {
            foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerUf8Layer))
            {
                var layerOptionIsNone =
                    new EnumToSwitch<LayerOption>("LayerOptionSelection", AssignerRegularity.PerUf8Layer, layer, 0
                        , "LayerOptionIsNone", new[] {"None", "Layer Is None"}, LayerOption.None);
                // Stored under the layer index; a later assignment for the same layer would
                // replace the earlier id.
                m_layerOptionIsNoneFunctionIds[layer] = new NetworkFunctionId(layerOptionIsNone.SwitchAssignerFunction.Id);

                // Uses the list overload, so the switch is on only when the selection is
                // LayerOption.PluginAsCubase.
                var layerOptionIsCubaseMcu =
                    new EnumToSwitch<LayerOption>("LayerOptionSelection", AssignerRegularity.PerUf8Layer, layer, 0
                        , "LayerOptionIsCubaseMcu", new[] {"Cb", "Cubase", "Layer Is Cubase"},
                        new List<LayerOption> {LayerOption.PluginAsCubase});
                m_layerOptionIsCubaseMcuFunctionIds[layer] =
                    new NetworkFunctionId(layerOptionIsCubaseMcu.SwitchAssignerFunction.Id);
                
                // Each virtual MIDI port in this layer's range gets its own pan and flip switches,
                // and their ids are keyed by port index, not by layer.
                foreach (int i in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer))
                {
                    // The switch is on for every select-assign mode whose IsPan() is true. The
                    // list is filtered from AllSelectAssignModes anew for each port.
                    var huiSelectAssignModeIsPan = new EnumToSwitch<SelectAssignMode>("SelectAssignMode",
                        AssignerRegularity.VirtualMidiPort, i, 0
                        , "SelectAssignModeIsPan", new[] {"Pan", "Mode Is Pan"},
                        SelectAssignModeEx.AllSelectAssignModes.Where(curSelectAssignMode =>
                            curSelectAssignMode.IsPan()).ToList());
                    m_huiSelectAssignModeIsPanFunctionIds[i] =
                        new NetworkFunctionId(huiSelectAssignModeIsPan.SwitchAssignerFunction.Id);

                    // Same pattern as the pan switch, but it matches the modes whose IsFlip() is
                    // true.
                    var huiSelectAssignModeIsFlip = new EnumToSwitch<SelectAssignMode>("SelectAssignMode",
                        AssignerRegularity.VirtualMidiPort, i, 0
                        , "SelectAssignModeIsFlip", new[] {"Flip", "Mode Is Flip"},
                        SelectAssignModeEx.AllSelectAssignModes.Where(curSelectAssignMode =>
                            curSelectAssignMode.IsFlip()).ToList());
                    m_huiSelectAssignModeIsFlipFunctionIds[i] =
                        new NetworkFunctionId(huiSelectAssignModeIsFlip.SwitchAssignerFunction.Id);
                }
            }
        }

        /// <summary>
        /// Returns one name for each pair of layer and valid DAW-based layer option, with the layer
        /// as the outer loop. For example, 2 layers and 3 options give 6 names, grouped layer by
        /// layer in that order.
        /// </summary>
        private string[] BuildGroupNamesForAllLayersAndDawBasedLayerOptions(string groupNameBase)
        {
            var ret = new List<string>();

            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerUf8Layer))
            {
                foreach (var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    ret.Add(groupNameBase + UfUtils.LayerLayerOptionString(layer, layerOption));
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Returns one name per valid DAW-based layer option, in the order that the options are
        /// enumerated, with no layer part in the suffix.
        /// </summary>
        private string[] BuildGroupNamesForAllDawBasedLayerOptions(string groupNameBase)
        {
            var ret = new List<string>();
            
            foreach (var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
            {
                ret.Add(groupNameBase + UfUtils.LayerOptionString(layerOption));
            }

            return ret.ToArray();
        }
    }
}
