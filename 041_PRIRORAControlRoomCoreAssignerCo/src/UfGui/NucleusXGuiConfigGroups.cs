/*
 * Configures the NucleusX page of the UF GUI by handing all group building to UfGuiConfigHelper,
 * along with this page's ids, regularities, swap-point names and a shared prefix.
 * BuildControlGroups gives the helper a fresh group for NucleusXGuiControlGroupId.
 * BuildFunctionGroups and BuildSelectionFunctions both receive the same static function group and
 * the same per-instance UfGuiFunctionGroupStore, so both act on one function tree and one store.
 * The swap-point name constants are passed to both calls and tie them together.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.Constants;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class NucleusXGuiConfigGroups : GroupBuilder
    {
        #region Construction
        //////////////////////////////////////////////
        // ----- NucleusXGuiConfigGroups class -----
        //////////////////////////////////////////////

        //This class is a configuration for exposing functions to configure global controls.

        #endregion

        #region Top level groups definition

        const string Prefix = "UF8";

        /// <summary>
        /// The Information level admits the Information-type trace calls made in BuildControlGroups
        /// and BuildFunctionGroups.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NucleusXGuiConfigGroups), SourceLevels.Information);

        /// <summary>
        /// The control id uses AssignerSingleton regularity and the function id below uses Global,
        /// the same pairing as SelectionModeGroups.
        /// </summary>
        public static readonly ControlGroupId NucleusXGuiControlGroupId = new ControlGroupId("NucleusX Page Config Control Group", AssignerRegularity.AssignerSingleton, 0, 0);

        public static readonly FunctionGroupId NucleusXGuiFunctionGroupId = new FunctionGroupId("NucleusX Page Config Function Group", AssignerRegularity.Global, 0, 0);
        
        const AssignerRegularity LayerRegularity = AssignerRegularity.Layer;

        const AssignerRegularity TileRegularity = AssignerRegularity.LayerOption;

        const AssignerRegularity SoftKeyRegularity = AssignerRegularity.UF8SoftKey;

        //Used to perform the swapping of layers, midiCc on/off
        const string LayerSwapPoint = "Layer Swap Point";
        /// <summary>
        /// Each swap-point name is passed to both BuildFunctionGroups and BuildSelectionFunctions,
        /// but the two calls list them in different orders, so arguments must be matched to each
        /// helper's parameters by position, not by the order declared here.
        /// </summary>
        const string LayerOptionSwapPoint = "LayerOption Swap Point";
        const string SoftKeyBankSwapPoint = "SoftKeyBank Swap Point";
        const string LayerHeaderLayerOptionSwapPoint = "Layer Header LayerOption Swap Point";
        const string MidiCcBankSwapPoint = "MidiCc Bank Swap Point";
        const string MidiCcLayerSwapPoint = "MidiCc Layer Swap Point";


        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildControlGroups called.");

            // Build the control group directly under NucleusXGuiControlGroupId
            UfGuiConfigHelper.BuildControlGroups(new ControlGroup(NucleusXGuiControlGroupId),
                AssignerRegularity.Layer,
                AssignerRegularity.LayerOption,
                "NucleusXPage",
                8,
                3,
                0,
                s_trace);
        }

        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildFunctionGroups called.");

            // Four functions, each with Global regularity and zero regular and index, are handed
            // to the helper as this page's special functions.
            FunctionId[] specialFunctions = new FunctionId[4]
            {
                new FunctionId("NucleusSelectedParameterFollowsPlugin", AssignerRegularity.Global, 0, 0),
                new FunctionId("LayerFollowsSelectedInstance.ChannelStrip", AssignerRegularity.Global, 0, 0),
                new FunctionId("NucleusFaderTouchSelectsTrack", AssignerRegularity.Global, 0, 0),
                new FunctionId("NucleusAutoScrollPluginMixer", AssignerRegularity.Global, 0, 0)
            };

            // The shared s_nucleusXConfigFunctionGroup and m_ufGuiFunctionGroupStore are passed
            // here and again in BuildSelectionFunctions, so both calls build into the same
            // objects.
            UfGuiConfigHelper.BuildFunctionGroups(s_nucleusXConfigFunctionGroup,
                m_ufGuiFunctionGroupStore,
                specialFunctions,
                AssignerRegularity.Layer,
                AssignerRegularity.LayerOption,
                AssignerRegularity.UF8SoftKey,
                5,
                8,
                LayerHeaderLayerOptionSwapPoint,
                LayerOptionSwapPoint,
                SoftKeyBankSwapPoint,
                LayerSwapPoint,
                MidiCcBankSwapPoint,
                MidiCcLayerSwapPoint,
                Prefix,
                "NucleusProfilesSettings",
                "ShowNucleusXPageOptions",
				3,
				0,
                s_trace);

        }

			/// <summary>
			/// Left empty, so this page adds no helper functions of its own.
			/// </summary>
			protected override void BuildHelperFunctions()
        {
        
        }

        protected override void BuildSelectionFunctions()
        {
            // Starts from ControlRoomConstants.FirstUf8SoftKeyBank and uses the same Layer and
            // LayerOption regularities and prefix as BuildFunctionGroups.
            UfGuiConfigHelper.BuildSelectionFunctions(Prefix,
                s_nucleusXConfigFunctionGroup,
                m_ufGuiFunctionGroupStore,
                AssignerRegularity.Layer,
                AssignerRegularity.LayerOption,
                ControlRoomConstants.FirstUf8SoftKeyBank,
                LayerSwapPoint,
                LayerOptionSwapPoint,
                SoftKeyBankSwapPoint,
                LayerHeaderLayerOptionSwapPoint,
                MidiCcBankSwapPoint,
                MidiCcLayerSwapPoint,
                s_trace);

        }

        /// <summary>
        /// The store is per instance and keyed by Prefix "UF8", while the function group below is
        /// static, so every instance of this class builds into one shared function group but keeps
        /// its own store.
        /// </summary>
        private readonly UfGuiFunctionGroupStore m_ufGuiFunctionGroupStore = new UfGuiFunctionGroupStore(Prefix);

        private static readonly FunctionGroup s_nucleusXConfigFunctionGroup = new FunctionGroup(NucleusXGuiFunctionGroupId);

        #endregion
    }
}
