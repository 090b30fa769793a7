/*
 * Builds the NucleusX configuration page's assigner groups by overriding the GroupBuilder steps.
 * It makes a tree of control groups holding DataRoot.NucleusXPage control paths, a tree of
 * function groups rooted in one static group, and one selection function per layer. The control
 * tree is built once per tile, while the function tree is repeated per layer, DAW-based layer
 * option, tile and soft key bank. At each of the four named swap points only one group, or a blank
 * one, is attached, and each layer header, layer, layer option, tile and bank group is also handed
 * to NucleusXConfigFunctionGroups. BuildSelectionFunctions gives the same static function group
 * and the swap point names to a NucleusXGroupSwapper along with a monitor, then subscribes that
 * monitor to user actions.
 */
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.Constants;

using static PRIRORA.NetworkTypes.AssignerRegularityHelper;
using static PRIRORA.NetworkTypes.LayerOptionEx;
using static PRIRORA.ControlRoomCore.AssignerConfig.NucleusX.NucleusXGroupHelper;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    /// <summary>
    /// The four Build overrides fill separate structures: the control tree is held only in locals,
    /// the function tree lives in a static field, and the selection step hands that field and the
    /// swap point names on to the swapper.
    /// </summary>
    public class NucleusXConfigGroups : GroupBuilder
    {
        /// <summary>
        /// Shared by all instances; the build methods log their entry at Information level and each
        /// key set they add at Verbose level.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = 
            new SeverityTraceSource( nameof( NucleusXConfigGroups ), SourceLevels.Information );

        #region Control Group ID


        /// <summary>
        /// Id of the root control group that BuildControlGroups creates; its regularity is None,
        /// while the matching function group id below is Permanent.
        /// </summary>
        public static readonly ControlGroupId NucleusXGuiControlGroupId =
            new ControlGroupId( "NucleusX Page Config Control Group", AssignerRegularity.None );
        #endregion

        #region Function Group ID

        /// <summary>
        /// Id of the root function group held in s_nucleusXConfigFunctionGroup.
        /// </summary>
        public static readonly FunctionGroupId NucleusXGuiFunctionGroupId =
            new FunctionGroupId( "NucleusX Page Config Function Group", AssignerRegularity.Permanent );

        /// <summary>
        /// Static and readonly, so every function and group that BuildFunctionGroups adds stays in
        /// this one instance for all builders, and the swapper in BuildSelectionFunctions receives
        /// this same instance.
        /// </summary>
        private static readonly FunctionGroup s_nucleusXConfigFunctionGroup =
            new FunctionGroup( NucleusXGuiFunctionGroupId );

        /// <summary>
        /// Name under which only the first layer's config function group is attached to the root;
        /// the later layers' groups are only passed to NucleusXConfigFunctionGroups.
        /// </summary>
        public static readonly string LayerSwapPoint = "Layer Swap Point";
        /// <summary>
        /// Name of the blank group placed first in each layer's function group; the layer option
        /// groups themselves are not attached there but only handed to
        /// NucleusXConfigFunctionGroups.
        /// </summary>
        public static readonly string LayerOptionSwapPoint = "LayerOption Swap Point";
        /// <summary>
        /// Name under which only the first soft key bank group is attached to each tile function
        /// group.
        /// </summary>
        public static readonly string SoftKeyBankSwapPoint = "SoftKeyBank Swap Point";
        /// <summary>
        /// Name of the blank group added at the end of each layer header function group; the
        /// per-option revert groups are not attached to the header group.
        /// </summary>
        public static readonly string LayerHeaderLayerOptionSwapPoint = "Layer Header LayerOption Swap Point";

        #endregion
        /// <summary>
        /// The control tree is built once, not per layer or layer option: key paths are indexed by
        /// tile and key only. Each nested group is filled first and then added to its parent, and
        /// the layer group is attached to the root last.
        /// </summary>
        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent( TraceEventType.Information, 0, "BuildControlGroups called." );

            // The thirteen top-level controls follow the same order as the thirteen top-level
            // functions in BuildFunctionGroups, with NucleusXPageSelection first and
            // ShowPageOptions last.
            ControlGroup nucleusXGuiConfigControlGroup = new ControlGroup( NucleusXGuiControlGroupId );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.NucleusXPageSelection" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.OpenAppOnNucleusXTab" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.PredefinedShortcuts" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.CurrentProfile" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.ProfileNameAndStatus" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.FileCommands" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.ErrorFeedback" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.SaveAsPath" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.LoadNewPath" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.NeedToSave" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.SaveLoad.DefaultFileDialogPath" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.UserBanks.Options" );
            nucleusXGuiConfigControlGroup.AddControl( "DataRoot.NucleusXPage.ShowPageOptions" );

            // The three plug-in mixer controls get their own nested group, mirroring the plug-in
            // mixer function group that also holds three functions.
            ControlGroup nucleusXPluginMixerGlobalSettingsGroup = new ControlGroup( new ControlGroupId( "Plug-in Mixer Global Settings Group", AssignerRegularity.None ) );

            nucleusXPluginMixerGlobalSettingsGroup.AddControl( "DataRoot.NucleusXPage.PluginMixerGlobalSettings.NucleusSelectedParameterFollowsPlugin" );
            nucleusXPluginMixerGlobalSettingsGroup.AddControl( "DataRoot.NucleusXPage.PluginMixerGlobalSettings.NucleusFaderBankingFollowsPlugin" );
            nucleusXPluginMixerGlobalSettingsGroup.AddControl( "DataRoot.NucleusXPage.PluginMixerGlobalSettings.NucleusFaderTouchSelectsTrack" );


            nucleusXGuiConfigControlGroup.AddControlGroup( nucleusXPluginMixerGlobalSettingsGroup );

            #region Header Groups

            // One header group per layer; the group name uses the layer number, while the control
            // paths use the array index that ToIndex returns for that number.
            foreach ( int layerNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.Layer ) )
            {
                // The six header controls follow the same order as the six header functions: name,
                // DAW setup info, layering target, layer option, select, transport master.
                ControlGroup layerHeaderGroup = new ControlGroup( new ControlGroupId( $"Layer {layerNumber} Header Config Control Group", AssignerRegularity.None ) );
                int layerHeaderIndex = AssignerRegularityHelper.ToIndex( AssignerRegularity.Layer, layerNumber );
                layerHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].LayerName" );
                layerHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].DawSetupInfo" );
                layerHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].LayeringTargetSelection" );
                layerHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].LayerOptionSelection" );
                layerHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].IsSelected" );
                layerHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].IsTransportMaster" );

                // Revert sits in a nested group of its own, which pairs with the per-option header
                // function groups that each hold a NucleusXRevertConfig function.
                ControlGroup layerOptionHeaderGroup = new ControlGroup( new ControlGroupId( $"Layer {layerNumber} LayerOption Header Config Control Group", AssignerRegularity.None ) );
                layerOptionHeaderGroup.AddControl( $"DataRoot.NucleusXPage.LayerHeaders[{layerHeaderIndex}].Revert" );
                layerHeaderGroup.AddControlGroup( layerOptionHeaderGroup );

                nucleusXGuiConfigControlGroup.AddControlGroup( layerHeaderGroup );
            }

            #endregion

            #region Layer Groups
            // Both groups are filled first and nested only at the end: the option group goes into
            // the layer group, and the layer group goes into the root.
            ControlGroup layerConfigGroup = new ControlGroup( new ControlGroupId( "Layer Config Control Group", AssignerRegularity.None ) );
            ControlGroup layerOptionConfigGroup = new ControlGroup( new ControlGroupId( "LayerOption Config Control Group", AssignerRegularity.None ) );
            // These two controls come first, mirroring the SoftKeyBankSelection and DawCommands
            // functions that open each layer option function group.
            layerOptionConfigGroup.AddControl( $"DataRoot.NucleusXPage.UserBanks.SelectedOption" );
            layerOptionConfigGroup.AddControl( $"DataRoot.NucleusXPage.AvailableDawCommands" );

            #region Tile Groups

            // One group per tile; tileIndex selects the element of the UserKeys, ViewKeys and
            // FootSwitchKeys arrays for every key path inside it.
            foreach ( int tileNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.PerNucleusXTile ) )
            {
                ControlGroup tileConfigGroup = new ControlGroup( new ControlGroupId( $"Tile {tileNumber} Config Control Group", AssignerRegularity.None ) );
                int tileIndex = AssignerRegularityHelper.ToIndex( AssignerRegularity.PerNucleusXTile, tileNumber );

                #region SoftKeyBank Groups
                // Here each tile has a single bank group, while the function tree builds one group
                // per soft key bank and attaches only the first.
                ControlGroup softKeyBankConfigGroup = new ControlGroup( new ControlGroupId( $"Tile {tileNumber} SoftKeyBank Config Control Group", AssignerRegularity.None ) );
                foreach ( int softKeyNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.SoftKey ) )
                {
                    ControlGroup softKeyConfigGroup = new ControlGroup( new ControlGroupId( $"Tile {tileNumber} SoftKey Config Control Group {softKeyNumber}", AssignerRegularity.None ) );
                    // Soft keys convert the key number with ToIndex, whereas view keys and foot
                    // switches below subtract 1 by hand.
                    int keyIndex = AssignerRegularityHelper.ToIndex( AssignerRegularity.SoftKey, softKeyNumber );

                    // Five controls per key, in the same order as the five functions Name, Custom
                    // Name, KeyCommand, CommandIndex and FunctionType on the function side.
                    string userKeyNameControl = $"DataRoot.NucleusXPage.UserKeys[{tileIndex}].CustomKeys[{keyIndex}].UserKeyName";
                    string customNameControl = $"DataRoot.NucleusXPage.UserKeys[{tileIndex}].CustomKeys[{keyIndex}].CustomName";
                    string keyCommandControl = $"DataRoot.NucleusXPage.UserKeys[{tileIndex}].CustomKeys[{keyIndex}].KeyCommand";
                    string commandIndexControl = $"DataRoot.NucleusXPage.UserKeys[{tileIndex}].CustomKeys[{keyIndex}].CommandIndex";
                    string functionTypeControl = $"DataRoot.NucleusXPage.UserKeys[{tileIndex}].CustomKeys[{keyIndex}].FunctionTypeSelection";


                    softKeyConfigGroup.AddControl( new ControlId( userKeyNameControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( customNameControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( keyCommandControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( commandIndexControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( functionTypeControl ) );
                    // Only the first of the five paths is written to the trace.
                    s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adding softKey controls [" + userKeyNameControl + "]" );
                    softKeyBankConfigGroup.AddControlGroup( softKeyConfigGroup );
                }
                tileConfigGroup.AddControlGroup( softKeyBankConfigGroup );
                #endregion

                #region ViewKey SoftKey Groups
                // View key groups are attached straight to the tile group, after the bank group,
                // rather than inside it.
                foreach ( int viewKeyNumber in ControlRoomConstants.AllUf8ViewKeyNumbers )
                {
                    ControlGroup softKeyConfigGroup = new ControlGroup( new ControlGroupId( $"Tile {tileNumber} ViewKey SoftKey Config Control Group {viewKeyNumber}", AssignerRegularity.None ) );
                    int keyIndex = viewKeyNumber - 1; //We run the CustomKeys arrays from zero, and the viewkeys start at 1, so lets subtract that.

                    // For example, view key 3 on a tile whose index is 0 gives
                    // DataRoot.NucleusXPage.ViewKeys[0].CustomKeys[2].UserKeyName.
                    string userKeyNameControl = $"DataRoot.NucleusXPage.ViewKeys[{tileIndex}].CustomKeys[{keyIndex}].UserKeyName";
                    string customNameControl = $"DataRoot.NucleusXPage.ViewKeys[{tileIndex}].CustomKeys[{keyIndex}].CustomName";
                    string keyCommandControl = $"DataRoot.NucleusXPage.ViewKeys[{tileIndex}].CustomKeys[{keyIndex}].KeyCommand";
                    string commandIndexControl = $"DataRoot.NucleusXPage.ViewKeys[{tileIndex}].CustomKeys[{keyIndex}].CommandIndex";
                    string functionTypeControl = $"DataRoot.NucleusXPage.ViewKeys[{tileIndex}].CustomKeys[{keyIndex}].FunctionTypeSelection";


                    softKeyConfigGroup.AddControl( new ControlId( userKeyNameControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( customNameControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( keyCommandControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( commandIndexControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( functionTypeControl ) );
                    s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adding ViewKey SoftKey Config Controls [" + userKeyNameControl + "]" );

                    tileConfigGroup.AddControlGroup( softKeyConfigGroup );
                }
                #endregion

                #region FootSwitch SoftKey Groups
                // Same five-control pattern as the view keys, but on the FootSwitchKeys array;
                // foot switch 1 maps to CustomKeys[0].
                foreach ( int footswitchNumber in ControlRoomConstants.AllFootSwitchNumbers )
                {
                    ControlGroup softKeyConfigGroup = new ControlGroup( new ControlGroupId( $"Tile {tileNumber} FootSwitch SoftKey Config Control Group {footswitchNumber}", AssignerRegularity.None ) );
                    int keyIndex = footswitchNumber - 1; //We run the CustomKeys arrays from zero, and the footswitches start at 1, so lets subtract that.

                    string userKeyNameControl = $"DataRoot.NucleusXPage.FootSwitchKeys[{tileIndex}].CustomKeys[{keyIndex}].UserKeyName";
                    string customNameControl = $"DataRoot.NucleusXPage.FootSwitchKeys[{tileIndex}].CustomKeys[{keyIndex}].CustomName";
                    string keyCommandControl = $"DataRoot.NucleusXPage.FootSwitchKeys[{tileIndex}].CustomKeys[{keyIndex}].KeyCommand";
                    string commandIndexControl = $"DataRoot.NucleusXPage.FootSwitchKeys[{tileIndex}].CustomKeys[{keyIndex}].CommandIndex";
                    string functionTypeControl = $"DataRoot.NucleusXPage.FootSwitchKeys[{tileIndex}].CustomKeys[{keyIndex}].FunctionTypeSelection";


                    softKeyConfigGroup.AddControl( new ControlId( userKeyNameControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( customNameControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( keyCommandControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( commandIndexControl ) );
                    softKeyConfigGroup.AddControl( new ControlId( functionTypeControl ) );
                    s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adding FootSwitch SoftKey Config Controls [" + userKeyNameControl + "]" );

                    tileConfigGroup.AddControlGroup( softKeyConfigGroup );
                }
                #endregion

                // All tile groups end up between AvailableDawCommands and the advanced settings in
                // the layer option group.
                layerOptionConfigGroup.AddControlGroup( tileConfigGroup );
            }

            #endregion

            // These four advanced controls come after the tiles; on the function side, HUI-based
            // and MCU-based options each add exactly four entries at the same position.
            layerOptionConfigGroup.AddControl( "DataRoot.NucleusXPage.AdvancedHUISettings.Pan" );
            layerOptionConfigGroup.AddControl( "DataRoot.NucleusXPage.AdvancedHUISettings.Sends" );
            layerOptionConfigGroup.AddControl( "DataRoot.NucleusXPage.AdvancedHUISettings.ShowAuto" );
            layerOptionConfigGroup.AddControl( "DataRoot.NucleusXPage.AdvancedMCUSettings.DisableHandshaking" );
            // IsTransportMaster is added before the option group is nested, so it comes first in
            // the layer group.
            layerConfigGroup.AddControl( "DataRoot.NucleusXPage.IsTransportMaster" );
            layerConfigGroup.AddControlGroup( layerOptionConfigGroup );
            nucleusXGuiConfigControlGroup.AddControlGroup( layerConfigGroup );
            #endregion
        }

        /// <summary>
        /// Every function and group built here goes into the static root group: first the top-level
        /// functions, then the plug-in mixer group, then one header group per layer, then the layer
        /// groups. Only the first layer group is attached, under its swap point.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent( TraceEventType.Information, 0, "BuildFunctionGroups called." );


            // Same order as the top-level controls; each of these is Permanent except the GUI
            // toggler, which is Local.
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusXPageSelection", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "Select NucleusX Page GUI Toggler", AssignerRegularity.Local );
            s_nucleusXConfigFunctionGroup.AddFunction( "PredefinedShortcuts", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.CurrentProfile", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.ProfileNameAndStatus", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.FileCommands", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.ErrorFeedback", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.SaveAsPath", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.LoadNewPath", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.NeedToSave", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "NucleusProfilesSettings.DefaultFileDialogPath", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "SoftKeyBanks", AssignerRegularity.Permanent );
            s_nucleusXConfigFunctionGroup.AddFunction( "ShowNucleusXPageOptions", AssignerRegularity.Permanent );

            // The function group id is Permanent, while the matching control group id uses None.
            FunctionGroup nucleusXPluginMixerGlobalSettingsGroup = new FunctionGroup( new FunctionGroupId( "Plug-in Mixer Global Settings Group", AssignerRegularity.Permanent ) ); ;
            nucleusXPluginMixerGlobalSettingsGroup.AddFunction( new FunctionId( "NucleusSelectedParameterFollowsPlugin", AssignerRegularity.Permanent ) );
            nucleusXPluginMixerGlobalSettingsGroup.AddFunction( new FunctionId( "LayerFollowsSelectedInstance.ChannelStrip", AssignerRegularity.Permanent ) );
            nucleusXPluginMixerGlobalSettingsGroup.AddFunction( new FunctionId( "NucleusFaderTouchSelectsTrack", AssignerRegularity.Permanent ) );

            s_nucleusXConfigFunctionGroup.AddFunctionGroup( nucleusXPluginMixerGlobalSettingsGroup );


            #region Layer Functions
            #region Layer Header Functions
            // Header groups for every layer are attached to the root, unlike the layer config
            // groups below, of which only the first is attached.
            foreach ( int layerNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.Layer ) )
            {

                FunctionGroup layerHeaderFunctionGroup =
                    new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} Header Config Function Group", AssignerRegularity.None ) );
                // The group is handed to NucleusXConfigFunctionGroups before its functions are
                // added.
                NucleusXConfigFunctionGroups.SetLayerHeaderFunctionGroup( layerHeaderFunctionGroup );
                layerHeaderFunctionGroup.AddFunction( "NucleusXLayerName", AssignerRegularity.Layer, regular: layerNumber );
                layerHeaderFunctionGroup.AddFunction( "NucleusXDawSetupInfo", AssignerRegularity.Layer, regular: layerNumber );
                layerHeaderFunctionGroup.AddFunction("LayeringTargetSelection", AssignerRegularity.Layer, regular: layerNumber);
                layerHeaderFunctionGroup.AddFunction("LayerOptionSelection", AssignerRegularity.Layer, regular: layerNumber);
                // The name matches the one given to the GroupSelectionFunction for this layer in
                // BuildSelectionFunctions, and the call passes no regularity.
                layerHeaderFunctionGroup.AddFunction( $"Select Layer {layerNumber}" );
                layerHeaderFunctionGroup.AddFunction( "TransportMaster", AssignerRegularity.Layer, regular: layerNumber );

                // AllValidOptions is filtered against None here, and every remaining option is
                // expected to be either DAW-based or UserBanks.
                foreach ( LayerOption layerOption in AllValidOptions )
                {
                    if ( layerOption != LayerOption.None )
                    {
                        // For layer 2 and an option whose int value is 3, the id reads "Layer 2
                        // LayerOption 3 Header Config Function Group".
                        FunctionGroup layerOptionHeaderFunctionGroup =
                            new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Header Config Function Group", AssignerRegularity.None ) );
                        // These per-option groups are only handed to NucleusXConfigFunctionGroups;
                        // none is added to the header group, whose slot is the blank group at
                        // LayerHeaderLayerOptionSwapPoint.
                        NucleusXConfigFunctionGroups.SetLayerHeaderLayerOptionFunctionGroup( layerOptionHeaderFunctionGroup );
                        // DAW-based options tie the revert function to the layer, using the
                        // option's int value as index; UserBanks gets a Permanent revert with no
                        // layer or index.
                        if ( LayerOptionEx.IsDawBased( layerOption ) )
                        {
                            layerOptionHeaderFunctionGroup.AddFunction( "NucleusXRevertConfig", AssignerRegularity.Layer, regular: layerNumber, index: (int)layerOption );
                        }
                        else
                        if ( layerOption == LayerOption.UserBanks )
                        {
                            layerOptionHeaderFunctionGroup.AddFunction( "NucleusXRevertConfig", AssignerRegularity.Permanent );

                        }
                        else
                        {
                            // Reached for any valid option that is neither DAW-based nor
                            // UserBanks; no function is added to its group.
                            PriroraAssert.Fail( $"Unexpected LayerOption in AllValidOptions: {layerOption}" );
                        }
                    }
                }
                // Adds a blank group, identified only by the swap point name, after the six header
                // functions.
                layerHeaderFunctionGroup.AddFunctionGroup( FunctionGroup.BlankFunctionGroupId, LayerHeaderLayerOptionSwapPoint );
                s_nucleusXConfigFunctionGroup.AddFunctionGroup( layerHeaderFunctionGroup );
            }
            #endregion

            #region Layer Functions

            {
                // Only the first layer's group is attached to the root; the others are only passed
                // to SetLayerFunctionGroup.
                bool first = true;
                foreach ( int layerNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.Layer ) )
                {

                    FunctionGroup layerFunctionGroup =
                            new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} Config Function Group", AssignerRegularity.None ) );
                    // The blank option slot comes first, and the TransportMaster function is added
                    // after the option loop.
                    layerFunctionGroup.AddBlankFunctionGroup( LayerOptionSwapPoint );
                    NucleusXConfigFunctionGroups.SetLayerFunctionGroup( layerFunctionGroup );

                    // Only DAW-based options get config groups here, so UserBanks has no layer
                    // option function group in this tree.
                    foreach ( LayerOption layerOption in AllValidDawBasedLayerOptions )
                    {
                        FunctionGroup layerOptionFunctionGroup =
                                new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Config Function Group", AssignerRegularity.None ) );
                        NucleusXConfigFunctionGroups.SetLayerOptionFunctionGroup( layerOptionFunctionGroup );

                        #region Tile Functions


                        // These two functions lead each option group; the DawCommands function
                        // name is built from the option's enum name, so it differs for each
                        // option.
                        layerOptionFunctionGroup.AddFunction( "SoftKeyBankSelection", AssignerRegularity.Layer, regular: layerNumber );
                        // Passes no regularity, unlike SoftKeyBankSelection above, so the function
                        // is not tied to the layer.
                        layerOptionFunctionGroup.AddFunction( $"{layerOption} DawCommands" );

                        // Repeats the tile subtree for every layer and DAW-based option, so its
                        // size grows with layers times options times tiles.
                        foreach ( int tileNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.PerNucleusXTile ) )
                        {
                            FunctionGroup tileFunctionGroup =
                                new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Tile {tileNumber} Config Function Group", AssignerRegularity.None ) );
                            NucleusXConfigFunctionGroups.SetTileFunctionGroup( tileFunctionGroup );

                            #region Soft Key Functions

                            // Reset for each tile, so every tile attaches its own first bank group
                            // under SoftKeyBankSwapPoint; the groups of later banks are only
                            // passed to SetSoftKeyBankFunctionGroup.
                            bool useFirstTilesSoftKeyBankSwapPointName = true;

                            foreach ( int softKeyGroupNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.SoftKeyBank ) )
                            {

                                // For layer 1, option value 2, tile 3 and bank 4, the id reads
                                // "Layer 1 LayerOption 2 Tile 3 SoftKeyBank 4 Config Function
                                // Group".
                                FunctionGroup softKeyFunctionGroup =
                                    new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Tile {tileNumber} SoftKeyBank {softKeyGroupNumber} Config Function Group", AssignerRegularity.None ) );
                                NucleusXConfigFunctionGroups.SetSoftKeyBankFunctionGroup( softKeyFunctionGroup );
                                foreach ( int softKeyNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.SoftKey ) )
                                {
                                    FunctionGroup softKeyConfigFunctionGroup =
                                        new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Tile {tileNumber} SoftKeyBank {softKeyGroupNumber} SoftKey {softKeyNumber} Config Function Group", AssignerRegularity.None ) );

                                    // The prefix depends on layer, option, tile and bank but not
                                    // on the key. The soft key number goes into each FunctionId's
                                    // regular instead.
                                    string groupPrefix = GenerateSoftKeySetName( layerNumber, layerOption, tileNumber, softKeyGroupNumber );
                                    // Five functions per key, in the same order as the five key
                                    // controls; each carries the SoftKey regularity with the key
                                    // number as its regular.
                                    softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " Name", AssignerRegularity.SoftKey, regular: softKeyNumber ) );
                                    softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " Custom Name", AssignerRegularity.SoftKey, regular: softKeyNumber ) );
                                    softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " KeyCommand", AssignerRegularity.SoftKey, regular: softKeyNumber ) );
                                    softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " CommandIndex", AssignerRegularity.SoftKey, regular: softKeyNumber ) );
                                    softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " FunctionType", AssignerRegularity.SoftKey, regular: softKeyNumber ) );
                                    s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adding SoftKey Set \"" + groupPrefix + "\" of functions." );
                                    // Every key group is added to its bank group, even for banks
                                    // whose group is never attached to the tile.
                                    softKeyFunctionGroup.AddFunctionGroup( softKeyConfigFunctionGroup );
                                }



                                // The bank group is attached only after all of its keys are added.
                                if ( useFirstTilesSoftKeyBankSwapPointName )
                                {
                                    tileFunctionGroup.AddFunctionGroup( softKeyFunctionGroup,
                                        SoftKeyBankSwapPoint );
                                    useFirstTilesSoftKeyBankSwapPointName = false;
                                }
                            }

                            #endregion

                            #region ViewKey SoftKey Functions
                            // Each view key gets its own group, attached straight to the tile
                            // group after the bank slot, matching the control tree's order.
                            foreach ( int customKeyValue in ControlRoomConstants.AllUf8ViewKeyNumbers )
                            {
                                FunctionGroup softKeyConfigFunctionGroup =
                                    new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Tile {tileNumber} ViewKey {customKeyValue} SoftKey Config Function Group", AssignerRegularity.None ) );

                                // The prefix here has no key number in it. The key is told apart
                                // only by index, so every view key on a tile shares one prefix.
                                string groupPrefix = GenerateRelatedSoftKeySetName( layerNumber, layerOption, tileNumber, "ViewKey" );
                                // View key and foot switch functions carry the key number as
                                // given, starting at 1, as index. The matching controls use
                                // that number minus 1 as their array index.
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " Name", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " Custom Name", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " KeyCommand", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " CommandIndex", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " FunctionType", index: customKeyValue ) );
                                s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adding ViewKey SoftKey Set \"" + groupPrefix + "\" of functions." );
                                // Adds the group to this layer option's tile, so each layer and
                                // DAW-based option has its own copy of the view key functions.
                                tileFunctionGroup.AddFunctionGroup( softKeyConfigFunctionGroup );
                            }
                            #endregion

                            #region FootSwitch SoftKey Functions
                            // Same pattern as the view keys, using the "FootSwitch" prefix and the
                            // foot switch number as index.
                            foreach ( int customKeyValue in ControlRoomConstants.AllFootSwitchNumbers )
                            {
                                FunctionGroup softKeyConfigFunctionGroup =
                                    new FunctionGroup( new FunctionGroupId( $"Layer {layerNumber} LayerOption {(int)layerOption} Tile {tileNumber} FootSwitch {customKeyValue} SoftKey Config Function Group", AssignerRegularity.None ) );

                                // The prefix has no key number in it, so every foot switch on a
                                // tile shares one prefix and differs only by index.
                                string groupPrefix = GenerateRelatedSoftKeySetName( layerNumber, layerOption, tileNumber, "FootSwitch" );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " Name", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " Custom Name", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " KeyCommand", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " CommandIndex", index: customKeyValue ) );
                                softKeyConfigFunctionGroup.AddFunction( new FunctionId( groupPrefix + " FunctionType", index: customKeyValue ) );
                                s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adding FootSwitch SoftKey Set \"" + groupPrefix + "\" of functions." );

                                tileFunctionGroup.AddFunctionGroup( softKeyConfigFunctionGroup );
                            }
                            #endregion


                            // Tile groups are attached to every option group, although only the
                            // first layer's option groups can be reached from the root.
                            layerOptionFunctionGroup.AddFunctionGroup( tileFunctionGroup );
                        }
                        #endregion

                        #region Advanced HUI Mode Options Functions
                        // HUI-based options map three advanced settings and a NoFunctionId;
                        // MCU-based options add four NoFunctionIds; any other option adds nothing,
                        // so its group ends with the tile groups.
                        if ( LayerOptionEx.IsHuiBased( layerOption ) )
                        {
                            layerOptionFunctionGroup.AddFunction( "PanModeAutoFine", AssignerRegularity.Layer, regular: layerNumber );
                            layerOptionFunctionGroup.AddFunction( "SendModeAutoFine", AssignerRegularity.Layer, regular: layerNumber );
                            layerOptionFunctionGroup.AddFunction( "ShowAutoState", AssignerRegularity.Layer, regular: layerNumber );
                            // Fills the fourth slot, so the HUI branch adds the same count of
                            // entries as the MCU branch.
                            layerOptionFunctionGroup.AddFunction( GroupBuilder.NoFunctionId );
                        }
                        else
                        if ( LayerOptionEx.IsMcuBased( layerOption ) )
                        {
                            // All four advanced slots stay empty for MCU-based options.
                            layerOptionFunctionGroup.AddFunction( GroupBuilder.NoFunctionId );
                            layerOptionFunctionGroup.AddFunction( GroupBuilder.NoFunctionId );
                            layerOptionFunctionGroup.AddFunction( GroupBuilder.NoFunctionId );
                            layerOptionFunctionGroup.AddFunction( GroupBuilder.NoFunctionId );
                        }
                        #endregion
                    }
                    // Added after the option loop, so it follows the blank option slot in every
                    // layer group.
                    layerFunctionGroup.AddFunction( "TransportMaster", AssignerRegularity.Layer, regular: layerNumber );
                    if ( first )
                    {
                        // Attaching under LayerSwapPoint gives the swapper a named slot in the
                        // root; the flag then stops later layers from being attached.
                        s_nucleusXConfigFunctionGroup.AddFunctionGroup(layerFunctionGroup, LayerSwapPoint );
                        first = false;
                    }
                }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// No helper functions are built for this page.
        /// </summary>
        protected override void BuildHelperFunctions() { }

        /// <summary>
        /// Creates one selection function per layer, then wires the swapper to the static function
        /// group and the four swap point names, and finally starts the monitor.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // One set is shared by every layer's selection function.
            GroupSelectionFunctionIntercancelSet layerSelect = new GroupSelectionFunctionIntercancelSet();

            foreach ( int layerNumber in AssignerRegularityHelper.AllRegulars( AssignerRegularity.Layer ) )
            {

                // The function name and its single listed function both read "Select Layer N",
                // matching the header function added per layer. The final argument is true only
                // for the lowest layer number, so with layers 1 to 4 only layer 1 passes true. The
                // constructed object is not kept in a local.
                new GroupSelectionFunction( $"Select Layer {layerNumber}",AssignerRegularity.Permanent,0,0,new[] { $"Select Layer {layerNumber}" },layerSelect, default( LedColourType ), layerNumber == AssignerRegularityHelper.Min( AssignerRegularity.Layer ));
            }

            // The monitor is created first so that it can be passed to the swapper.
            NucleusXConfigGroupsMonitor monitor = new NucleusXConfigGroupsMonitor();
            NucleusXGroupSwapper customise = new NucleusXGroupSwapper( s_nucleusXConfigFunctionGroup, LayerSwapPoint, LayerOptionSwapPoint, SoftKeyBankSwapPoint, LayerHeaderLayerOptionSwapPoint, monitor );
            // Subscribes only after the swapper has been built with this monitor.
            monitor.SubscribeToUserActions();
        }
    }

}
