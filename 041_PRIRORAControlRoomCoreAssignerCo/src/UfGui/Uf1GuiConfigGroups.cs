/*
 * Builds the UF1 page-configuration groups by passing UF1-specific names, regularities and
 * swap-point labels to the shared UfGuiConfigHelper routines. One per-console control group and
 * one global function group are built, and the function group lives in a static field, so every
 * instance adds to the same group. Each instance owns a function group store named "UF1", which
 * the function-group and selection-function build steps both use. The helper-function step only
 * writes a trace message.
 */
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    class Uf1GuiConfigGroups : GroupBuilder
    {
        /// <summary>
        /// The level is Information, so the "called" messages from each build step are actually
        /// written out.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1GuiConfigGroups", SourceLevels.Information);

        public static readonly ControlGroupId Uf1GuiControlGroupId = new ControlGroupId("UF1 Page Config Control Group", AssignerRegularity.PerConsole, 0, 0);
        public static readonly FunctionGroupId Uf1GuiFunctionGroupId = new FunctionGroupId("UF1 Page Config Function Group", AssignerRegularity.Global, 0, 0);

        /// <summary>
        /// The function-building step and the selection step both receive this same store, so the
        /// two steps work on one shared UF1 store.
        /// </summary>
        private readonly UfGuiFunctionGroupStore m_ufGuiFunctionGroupStore = new UfGuiFunctionGroupStore("UF1");

        /// <summary>
        /// This group is static, so it is shared across instances, and both helper calls below
        /// receive it.
        /// </summary>
        private static readonly FunctionGroup s_uf1ConfigFunctionGroup = new FunctionGroup(Uf1GuiFunctionGroupId);

        public Uf1GuiConfigGroups() : base()
        {
        }

        /// <summary>
        /// These constants are handed to both BuildFunctionGroups and BuildSelectionFunctions.
        /// Changing one affects both steps, so the two helpers keep seeing matching names.
        /// </summary>
        private const string Prefix = "UF1";
        private const AssignerRegularity LayerRegularity = AssignerRegularity.UfLayer;
        private const AssignerRegularity TileRegularity = AssignerRegularity.PerUf1Tile;
        private const AssignerRegularity SoftKeyRegularity = AssignerRegularity.PerSoftKey;
        private const string LayerSwapPoint = "Layer Swap Point";
        private const string LayerOptionSwapPoint = "LayerOption Swap Point";
        private const string SoftKeyBankSwapPoint = "SoftKeyBank Swap Point";
        private const string LayerHeaderLayerOptionSwapPoint = "Layer Header LayerOption Swap Point";
        private const string MidiCcBankSwapPoint = "MidiCc Bank Swap Point";
        private const string MidiCcLayerSwapPoint = "MidiCc Layer Swap Point";

        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information,0,"BuildControlGroups called.");
            // The control group is created here and handed straight to the helper. This class does
            // not keep a reference to it.
            ControlGroup controlGroup = new ControlGroup(Uf1GuiControlGroupId);
            UfGuiConfigHelper.BuildControlGroups(controlGroup, LayerRegularity, TileRegularity, "Uf1Page", 
                4, 0, 6, s_trace);            
        }

        /// <summary>
        /// Build the function groups for directly configuring an sk bank/tile/knob
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information,0,"BuildFunctionGroups called.");
            // These two DAW-related functions use Global regularity with zero indices. They go to
            // the helper together with the page's own functions.
            FunctionId[] dawFunctions =
            {
                new FunctionId("Uf1FollowsSelectedPluginMixerChannel", AssignerRegularity.Global, 0, 0),
                new FunctionId("Uf1AutoPageToPluginMixerParameter", AssignerRegularity.Global, 0, 0),
            };
            UfGuiConfigHelper.BuildFunctionGroups(s_uf1ConfigFunctionGroup, 
                m_ufGuiFunctionGroupStore, 
                dawFunctions, 
                LayerRegularity, 
                TileRegularity, 
                SoftKeyRegularity, 
                10, 
                4, 
                LayerHeaderLayerOptionSwapPoint, 
                LayerOptionSwapPoint, 
                SoftKeyBankSwapPoint, 
                LayerSwapPoint,
                MidiCcBankSwapPoint,
                MidiCcLayerSwapPoint,
                Prefix, 
                "Uf1ProfilesSettings", 
                "ShowUf1PageOptions",
                0,                 
                6,
                s_trace
            );

            
        }


        /// <summary>
        /// Only writes a trace message, so UF1 builds no helper functions.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            s_trace.TraceEvent(TraceEventType.Information,0,"BuildHelperFunctions called.");
        }

        protected override void BuildSelectionFunctions()
        {
            s_trace.TraceEvent(TraceEventType.Information,0,"BuildSelectionFunctions called.");
            // The selection functions start at the UF1 soft key bank given by
            // ControlRoomConstants.FirstUf1SoftKeyBank. They reuse the same swap-point names as
            // the function groups.
            UfGuiConfigHelper.BuildSelectionFunctions(
                Prefix, 
                s_uf1ConfigFunctionGroup, 
                m_ufGuiFunctionGroupStore, 
                LayerRegularity, 
                TileRegularity, 
                ControlRoomConstants.FirstUf1SoftKeyBank, 
                LayerSwapPoint,
                LayerOptionSwapPoint, 
                SoftKeyBankSwapPoint, 
                LayerHeaderLayerOptionSwapPoint,
                MidiCcBankSwapPoint,
                MidiCcLayerSwapPoint,
                s_trace
            );
        }        
    }
}
