using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Functions.NucleusX;
using PRIRORA.RalneRen.Brightness;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public static class UfSharedConfigFunctionsBuilder
    {
        /// <summary>
        /// Each function registers itself on construction, so the results are not kept.
        /// </summary>
        public static void BuildFunctions()
        {
            // Create the Cubase-custom fader gain law manager
            new AssignerConfig.CubaseNuendoFaderGainLawManager();

            // Create the player command lists. One per LayerOption to allow for different strings to be displayed based
            // on the current layer option.
            // In the AssignableDawCommands App
            foreach (LayerOption layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
            {
                // One list per DAW-based layer option, so the shown command names can differ by
                // option.
                string[] commandDisplayNames = Daw.Init.AssignableDawCommandsManager.GetAssignableDawCommandDisplayNamesByLayerOption(layerOption);
                new DawCommandsListAssignerFunction(
                    layerOption,
                    AssignerRegularity.GlobalParams, 0, 0,
                    new StringListValueEventArgs(new List<string>(commandDisplayNames)));
            }

            // Tile Timecode display mode
            new TileObjectDisplayModeFunction(
                "TileTimecodeDisplayMode",
                AssignerRegularity.GlobalParams, 0, 0,
                s_tileTimecodeDisplayModeLegends,
                EnumValueEventArgs<TileObjectDisplayMode>.GetEnumValueEventArgs(TileObjectDisplayMode.Smpte));
            
            // Background Illumination
            new GlobalBrightnessEnumGenericFunction(
                "GlobalBrightness",
                AssignerRegularity.GlobalParams, 0, 0,
                EnumValueEventArgs<GlobalBrightnessType>.GetEnumValueEventArgs(GlobalBrightnessType.Normal));
        }

        private static readonly string[] s_tileTimecodeDisplayModeLegends =
        {"TTDM", "Tile Timecode Display Mode"};
    }
}
