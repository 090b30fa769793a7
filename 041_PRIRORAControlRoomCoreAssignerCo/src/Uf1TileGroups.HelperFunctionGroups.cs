/*
 * Builds the helper controls, function groups and functions that each tile and layer of the UF1
 * assigner setup relies on. The builders loop over every tile regular or every layer regular
 * reported by AssignerRegularityHelper.AllRegulars. Control names such as
 * "VPotModeSetupActive.Control" are registered in control groups and then linked to same-named
 * functions by straight-through functions, so the two spellings must match. Some Ids built here
 * are kept in member collections or fed into other functions. Two helpers map each distinct
 * LayerOption value to a layer-scoped function Id, or to LedOffId for options that are not used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class Uf1TileGroups : GroupBuilder
    {
        /// <summary>Create the helper function control groups for tile construction.</summary>
        private void BuildHelperFunctionControlGroups(ControlGroup parentConGroup, int tileRegular)
        {
            // The outer group is keyed to the tile regular and the layer group nests inside it, so
            // the four controls sit two levels below the parent.
            var tileHelpersRegCon = new ControlGroup(
                "Uf1TileHelpers", AssignerRegularity.T_103_TileRegular, tileRegular, 0);
            parentConGroup.AddControlGroup(tileHelpersRegCon);
            var tileHelpersLayRegCon = new ControlGroup(
                "Uf1TileHelpers.Layer", AssignerRegularity.T_103_TileRegular, tileRegular, 0);
            tileHelpersRegCon.AddControlGroup(tileHelpersLayRegCon);

            // These control names must match the ControlIds in BuildGlobalHelperFunctions;
            // renaming one side breaks the straight-through link.
            tileHelpersLayRegCon.AddControl("CurrentLayerLayerOption.Control");
            tileHelpersLayRegCon.AddControl("CurrentDawLayerMeterPluginModeActive.Control");
            tileHelpersLayRegCon.AddControl("PluginMixerLayerMeterPluginModeActive.Control");
            tileHelpersLayRegCon.AddControl("VPotModeSetupActive.Control");
        }

        /// <summary>Create the helper function function groups for tile construction.</summary>
        private void BuildHelperFunctionFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular)
        {
            var tileHelpersRegFun = new FunctionGroup(GetHelperFunctionGroupId(tileRegular));
            parentFuncGroup.AddFunctionGroup(tileHelpersRegFun);

            tileHelpersRegFun.AddBlankFunctionGroup("LayerSwap");

            // Each layer gets its own group, named with the invariant-culture layer number, so
            // layer 3 yields "Uf1TileHelpers.Layer3". The group uses the tile regularity, while
            // its functions use the layer regularity.
            foreach (var layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.T_107_LayerRegular))
            {
                var lrString = layerRegular.ToString(CultureInfo.InvariantCulture);
                var tileHelpersLayRegFun = new FunctionGroup(
                    "Uf1TileHelpers.Layer" + lrString,
                    AssignerRegularity.T_103_TileRegular, tileRegular, 0);
                // "LayerOptionSelection" is the same function name that BuildEnumToSwitchAdaptors
                // reads for each layer's EnumToSwitch adaptors.
                tileHelpersLayRegFun.AddFunction("LayerOptionSelection", AssignerRegularity.T_107_LayerRegular, layerRegular, 0);
                tileHelpersLayRegFun.AddFunction("MeterPluginModeActiveOnDawLayer", AssignerRegularity.T_107_LayerRegular, layerRegular, 0);
                tileHelpersLayRegFun.AddFunction("MeterPluginModeActiveOnPluginMixerLayer", AssignerRegularity.T_107_LayerRegular, layerRegular, 0);
                tileHelpersLayRegFun.AddFunction("ShowVPotModeConfigPage", AssignerRegularity.T_107_LayerRegular, layerRegular, 0);
            }
        }

        /// <summary>Build global helper functions for tiles.</summary>
        private void BuildGlobalHelperFunctions(int tileRegular)
        {
            // Each straight-through function pairs a tile-scoped function Id with the control of
            // the same name plus ".Control", at the same tile regular.
            new StraightThroughFunction(
                new FunctionId("CurrentLayerLayerOption", AssignerRegularity.T_103_TileRegular, tileRegular, 0),
                new ControlId("CurrentLayerLayerOption.Control", AssignerRegularity.T_103_TileRegular, tileRegular, 0));

            // These two are held in locals because their Ids are the inputs of the
            // OrSwitchFunction below, so they must be constructed before it.
            var currentDawMeterPluginModeActive =
                new StraightThroughFunction(
                    new FunctionId("CurrentDawLayerMeterPluginModeActive", AssignerRegularity.T_103_TileRegular, tileRegular, 0),
                    new ControlId("CurrentDawLayerMeterPluginModeActive.Control", AssignerRegularity.T_103_TileRegular, tileRegular, 0));

            var pluginMixerMeterPluginModeActive =
                new StraightThroughFunction(
                    new FunctionId("PluginMixerLayerMeterPluginModeActive", AssignerRegularity.T_103_TileRegular, tileRegular, 0),
                    new ControlId("PluginMixerLayerMeterPluginModeActive.Control", AssignerRegularity.T_103_TileRegular, tileRegular, 0));

            // "MeterPluginActiveOnCurrentLayer" takes the daw-layer and plugin-mixer meter-plugin
            // Ids as inputs and uses the single label "MPA".
            new OrSwitchFunction(
                "MeterPluginActiveOnCurrentLayer", AssignerRegularity.T_103_TileRegular,
                tileRegular, 0, new[] { "MPA" },
                new[] { currentDawMeterPluginModeActive.Id, pluginMixerMeterPluginModeActive.Id });

            new StraightThroughFunction(
                new FunctionId("VPotModeSetupActive", AssignerRegularity.T_103_TileRegular, tileRegular, 0),
                new ControlId("VPotModeSetupActive.Control", AssignerRegularity.T_103_TileRegular, tileRegular, 0));

            // This function uses the global regularity with index 0, not tileRegular, so it is not
            // tied to the tile being built.
            new LightWhilstPressedSwitchAssignerFunction(
                "Uf1LayerSelectModeActive", AssignerRegularity.T_005_GlobalRegular, 0, 0,
                new[] { "LAYR", "Select Layer" });
        }

        /// <summary>Build helper functions for tiles.</summary>
        private void BuildTileHelperFunctions()
        {
            // The shared global helper functions are ensured before the per-tile loop, so the tile
            // functions can rely on them existing.
            var spf = Singleton<SharedTileGroupPluginHelperFunctions>.Instance;
            spf.EnsureGlobalSharedHelperFunctionsBuilt();

            foreach (var tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.T_103_TileRegular))
            {
                // Each tile gets its own "EncoderFineAdjust" bool switch, constructed with false,
                // no storage and no grouping. Only its underlying assigner function is kept.
                var encoderFineFunc =
                    new SwitchBoolGenericFunction(
                            "EncoderFineAdjust", AssignerRegularity.T_103_TileRegular, tileRegular, 0,
                            new[] { "FINE" }, false,
                            GenericFunctionStorageClass.NoStorage, GenericFunctionGroupingClass.NoGrouping)
                        .GenericAssignerFunction;
                // The latched fine-adjust switch is wrapped as a momentary variant named
                // "Momentary.EncoderFineAdjust".
                new LatchToMomentarySwitch(encoderFineFunc.Id, "Momentary.EncoderFineAdjust");
            }
        }

        /// <summary>Build <see cref="EnumToSwitch{TEnum}" /> and functions they depend upon.</summary>
        private void BuildEnumToSwitchAdaptors()
        {
            // For each layer, four switches are derived from that layer's "LayerOptionSelection"
            // enum value. Only the None and Cubase switch Ids are recorded, keyed by layer
            // regular.
            foreach (var layerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.T_107_LayerRegular))
            {
                // On while the layer's option is None, as on the UF8 tiles.
                var layerOptionIsNoneFunc = new EnumToSwitch<LayerOption>(
                    "LayerOptionSelection", AssignerRegularity.T_107_LayerRegular, layerRegular, 0,
                    "LayerOptionIsNone", new[] { "None", "Layer is None" }, LayerOption.None);
                // The switch Id is wrapped in a NetworkFunctionId before it is stored, and an
                // entry for the same layer regular is overwritten.
                m_layerOptionIsNoneFunctionIds[layerRegular] = new NetworkFunctionId(layerOptionIsNoneFunc.SwitchAssignerFunction.Id);

                var layerOptionIsCubaseMcuFunc = new EnumToSwitch<LayerOption>(
                    "LayerOptionSelection", AssignerRegularity.T_107_LayerRegular, layerRegular, 0,
                    "LayerOptionIsCubaseMcu",
                    new[] { "Cb", "Cubase", "Layer is Cubase" },
                    new List<LayerOption> { LayerOption.Cubase });
                m_layerOptionIsCubaseMcuFunctionIds[layerRegular] = new NetworkFunctionId(layerOptionIsCubaseMcuFunc.SwitchAssignerFunction.Id);

                // The MCU and HUI switches match whichever valid DAW-based options pass IsMcuBased
                // or IsHuiBased; these lists are rebuilt on every layer iteration.
                new EnumToSwitch<LayerOption>(
                    "LayerOptionSelection", AssignerRegularity.T_107_LayerRegular, layerRegular, 0,
                    "LayerOptionIsMcu",
                    new[] { "Mcu", "LayerOption is MCU" },
                    LayerOptionEx.AllValidDawBasedLayerOptions.Where(option => option.IsMcuBased()).ToList());

                new EnumToSwitch<LayerOption>(
                    "LayerOptionSelection", AssignerRegularity.T_107_LayerRegular, layerRegular, 0,
                    "LayerOptionIsHui",
                    new[] { "Hui", "LayerOption is HUI" },
                    LayerOptionEx.AllValidDawBasedLayerOptions.Where(option => option.IsHuiBased()).ToList());
            }
        }

        /// <summary>
        /// Only arguments carrying a SelectAssignMode enum update the string; any other
        /// ValueEventArgs is ignored. index must be a valid position in
        /// m_proToolsModeStringFunctions.
        /// </summary>
        private void UpdateProToolsChanModeString(ValueEventArgs e, int index)
        {
            if (e is EnumValueEventArgs<SelectAssignMode> valueArg)
            {
                m_proToolsModeStringFunctions[index].SendValue(valueArg.EnumValue.ToShortDescription());
            }
        }

        private FunctionId[] GetUf1LayerOptFuncIdsForFuncName(string funcPrefix, int layerRegular)
        {
            // Distinct drops repeated enum values, so the array has one slot per distinct
            // LayerOption in Enum.GetValues order. DAW-based options get "prefix.Option" at this
            // layer, for example "Prefix.Cubase"; all other options get LedOffId.
            return ((LayerOption[])Enum.GetValues(typeof(LayerOption))).Distinct()
                .Select(opt => opt.IsDawBased()
                    ? new FunctionId($"{funcPrefix}.{opt}", AssignerRegularity.T_107_LayerRegular, layerRegular, 0)
                    : LedOffId).ToArray();
        }

        private FunctionId[] GetUf1MasterStripFollowsDawSelectionsFuncs(int layerRegular)
        {
            // This works like GetUf1LayerOptFuncIdsForFuncName, except that None also maps to
            // LedOffId even when it counts as DAW-based. On layer 2, Cubase yields
            // "Uf1MasterStripFollowsDawSelections.Cubase" with layer regular 2.
            return ((LayerOption[])Enum.GetValues(typeof(LayerOption))).Distinct()
                .Select(opt => opt.IsDawBased() && opt != LayerOption.None
                    ? new FunctionId($"Uf1MasterStripFollowsDawSelections.{opt}", AssignerRegularity.T_107_LayerRegular, layerRegular, 0)
                    : LedOffId).ToArray();
        }
    }
}
