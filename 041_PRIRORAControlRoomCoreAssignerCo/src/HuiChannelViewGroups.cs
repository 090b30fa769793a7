/*
 * Builds the assigner groups for HUI channel view mode, as control groups and as the function
 * groups that fill them. Per UF8 layer, one static group of five controls and one of five
 * functions is hung under each of two fixed parent IDs. Per channel view parameter, six-entry
 * groups are made: controls per UF8 layer, and three function variants for an active DAW channel,
 * an inactive one, and a layer with no selected channel. Regulars without an encoder parameter
 * name are skipped, and placeholders stand in for the switch entries when a parameter has no
 * switch name, so each variant stays six long.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.HuiChannelMode;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class HuiChannelViewGroups : GroupBuilder
    {
        /// <summary>
        /// Single parent ID with Blank regularity; each per-layer static control group is added
        /// under it.
        /// </summary>
        public static ControlGroupId StaticControlsParent { get; } = 
            new ControlGroupId( "ChannelViewStaticControls", AssignerRegularity.Blank );
        /// <summary>
        /// Function-side counterpart of StaticControlsParent, parent of each per-layer static
        /// function group.
        /// </summary>
        public static FunctionGroupId StaticFunctionsParent { get; } =
            new FunctionGroupId( "ChannelViewStaticFunctions", AssignerRegularity.Blank );
        
        
        /// <summary>
        /// Static control groups are built before the per-parameter control groups.
        /// </summary>
        protected override void BuildControlGroups()
        {
            BuildStaticControlGroups();
            BuildPerLayerControlGroups();
        }

        /// <summary>
        /// Static functions first, then the three per-parameter variants (active per DAW channel,
        /// inactive per DAW channel, blank per layer).
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            BuildStaticFunctionGroups();
            BuildPerDawChanChannelFunctionGroups();
            BuildInactiveChannelViewFunctionGroups();
            BuildBlankChannelViewFunctionGroups();
        }

        void BuildStaticControlGroups()
        {
            var parentControlGroup = new ControlGroup( StaticControlsParent );
            // One specifier per UF8 layer, so each layer gets its own five-control static group.
            foreach ( var controlSpecifier in GetControlGroupSpecifiers( AssignerRegularity.PerUf8Layer ) )
            {
                var controlGroup = new ControlGroup( controlSpecifier.ToControlGroupId(
                    "ChannelViewModePerUf8LayerStaticControls" ) );
                parentControlGroup.AddControlGroup( controlGroup );
                // Five controls, matching the five functions added in BuildStaticFunctionGroups.
                controlGroup
                    .AddControl( "ChannelViewModeSelectedRegulars" )
                        .AddControl( "SelectedChansInLayer" )
                        .AddControl( "ChannelViewModeActive" )
                    .AddControl( "ChannelViewParamVPotTouchTally" )
                    .AddControl( "ChannelViewModeSelectAssignTally" )
                ;
            }
        }
        void BuildStaticFunctionGroups()
        {
            var parentFunctionGroup = new FunctionGroup( StaticFunctionsParent );
            foreach ( var functionGroupSpecifier in 
                GetFunctionGroupSpecifiers( AssignerRegularity.PerUf8Layer ) )
            {
                // The lowest regular in this layer's virtual MIDI port range; First throws if that
                // range is empty.
                var firstRegular =
                    LayerToVirtualMidiPortMapper
                        .GetVirtualMidiPortRangeForLayer( functionGroupSpecifier.Regular ).First();
                
                var layerGroup = new FunctionGroup( functionGroupSpecifier.ToFunctionGroupId(
                    "ChannelViewModePerUf8LayerStaticFunctions" ) );
                parentFunctionGroup.AddFunctionGroup( layerGroup );
                // Five functions; only SelectAssignMode is pinned to a specific port, the layer's
                // first one.
                layerGroup
                    .AddFunction( "PerDawSelectedDawChannels", AssignerRegularity.PerDaw )
                        .AddFunction( "PerDawSelectedDawChannels", AssignerRegularity.PerDaw )
                        .AddFunction( "HuiChannelMode" )
                        .AddFunction( "AnyChanViewParamVPotTouched" )
                        .AddFunction( "SelectAssignMode", AssignerRegularity.PerVirtualMidiPort,
                            firstRegular, 0 )
                    ;
            }
        }
        void BuildPerLayerControlGroups()
        {
            foreach ( var controlSpecifier in GetControlGroupSpecifiers( AssignerRegularity.PerUf8Layer ) )
            {
                foreach ( var layerRegular in ChannelViewNameEx.GetAllParamRegulars )
                {
                    // Regulars with no encoder parameter name yield no group for any layer.
                    if ( !ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular( layerRegular,
                        out var paramName ) ) continue;
                    // The parameter name is part of the group ID, so each layer gets one group per
                    // named parameter.
                    var controlGroup = new ControlGroup( controlSpecifier
                        .ToControlGroupId( $"ChannelViewModeControls.{paramName}" ) );
                    controlGroup
                        .AddControl( $"ChanViewVPotEncoder{paramName}.Ctrl" )
                        .AddControl( $"ChanViewVPotPush{paramName}.Ctrl" )
                        .AddControl( $"ChanViewNameValue{paramName}.Ctrl" )
                        .AddControl( $"ChanViewLowZoneMode{paramName}.Ctrl" );
                    // A switch name adds two switch-related controls; otherwise two dummies fill
                    // those slots so every group holds six controls.
                    if ( ChannelViewNameEx.TryGetChannelViewParamNameForSwitchRegular( layerRegular,
                        out var switchName ) )
                    {
                        controlGroup
                            .AddControl( $"SelectedChanVSelect{switchName}.Ctrl" )
                            .AddControl( $"ChanViewTopZoneTextVisible{switchName}.Ctrl" );
                    }
                    else
                    {
                        controlGroup
                            .AddDummyControl()
                            .AddDummyControl();
                    }
                }
            }
        }
        void BuildPerDawChanChannelFunctionGroups()
        {
            // Unlike the control groups, the active function groups are built per DAW channel
            // layer rather than per UF8 layer.
            foreach ( var functionSpecifier in GetFunctionGroupSpecifiers( AssignerRegularity.PerDawChannelLayerIn8Layers ) )
            {
                foreach ( var layerRegular in ChannelViewNameEx.GetAllParamRegulars )
                {
                    if ( !ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular( layerRegular,
                        out var paramName ) ) continue;
                    var functionGroup =
                        new FunctionGroup( functionSpecifier.ToFunctionGroupId(
                            $"ChannelViewModeActiveParamFunctions.{paramName}" ) );
                    // The first four functions line up with the encoder, push, name/value and
                    // low-zone controls of the matching control group.
                    functionGroup
                        .AddFunction( "VPot" )
                        .AddFunction( "VSelSetDefault" )
                        .AddFunction( "ChanModeNameValue" )
                        .AddFunction( "HuiChannelModeLcdLowZoneMode" );
                    if ( ChannelViewNameEx.TryGetChannelViewParamNameForSwitchRegular( layerRegular,
                        out var switchName ) )
                    {
                        // The switch function is pinned to this DAW channel's own regular.
                        functionGroup
                            .AddFunction( "VSelOrMuteVSel",
                                AssignerRegularity.PerDawChannelLayerIn8Layers,
                                functionSpecifier.Regular, 0 );
                    }
                    else
                    {
                        // NoFunctionId keeps the switch slot occupied so the trailing function
                        // stays sixth.
                        functionGroup
                            .AddFunction( NoFunctionId );
                    }

                    functionGroup
                        .AddFunction( "ChanModeLcdZonesActive" );
                }
            }
        }
        /// <summary>
        /// Same six-slot layout per DAW channel and parameter, but with display-only functions for
        /// channels not in the active view.
        /// </summary>
        void BuildInactiveChannelViewFunctionGroups()
        {
            foreach ( var functionGroupSpecifier in 
                GetFunctionGroupSpecifiers( AssignerRegularity.PerDawChannelLayerIn8Layers ) )
            {
                // The parameter name below is read per UF8 layer, so the DAW channel regular is
                // converted to the layer it sits in.
                var layerRegular =
                    RegularityUtils.GetLayerRegularForDawChannel(
                        functionGroupSpecifier.Regular );

                foreach ( var regular in ChannelViewNameEx.GetAllParamRegulars )
                {
                    if ( !ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular( regular,
                        out var paramName ) ) continue;
                    // The ID is built from name, regularity and regular directly, with the same
                    // DAW channel regular as the specifier.
                    var functionGroup = new FunctionGroup( $"ChannelViewModeInactiveParamFunctions.{paramName}",
                        AssignerRegularity.PerDawChannelLayerIn8Layers, functionGroupSpecifier.Regular );
                    // The encoder and push slots get NoFunctionId, so they carry no function; the
                    // name slot shows the parameter name for the channel's layer.
                    functionGroup
                        .AddFunction( NoFunctionId )
                        .AddFunction( NoFunctionId )
                        .AddFunction( $"ChanViewParamName{paramName}", AssignerRegularity.PerUf8Layer, layerRegular, 0 )
                        .AddFunction( "LCDLowZoneModeBarText", AssignerRegularity.Blank, 0, 0 );
                    if ( ChannelViewNameEx.TryGetChannelViewParamNameForSwitchRegular( regular,
                        out var switchName ) )
                    {
                        // Switch slot uses the LED-off variant, pinned to this DAW channel.
                        functionGroup.AddFunction( "VSelOrMuteVSelLedOffSwitch",
                            AssignerRegularity.PerDawChannelLayerIn8Layers, functionGroupSpecifier.Regular, 0 );
                    }
                    else
                    {
                        functionGroup
                            .AddFunction( NoFunctionId );
                    }
                    // LedOffId fills the sixth slot, where the active group has
                    // ChanModeLcdZonesActive.
                    functionGroup
                        .AddFunction( LedOffId );
                }
            }
        }

        /// <summary>
        /// Per UF8 layer, with the same layout as the inactive groups except that the switch slot
        /// is always NoFunctionId.
        /// </summary>
        void BuildBlankChannelViewFunctionGroups()
        {
            foreach ( var functionGroupSpecifier in GetFunctionGroupSpecifiers( AssignerRegularity.PerUf8Layer ) )
            {
                foreach ( var regular in ChannelViewNameEx.GetAllParamRegulars )
                {
                    if ( !ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular( regular,
                        out var paramName ) ) continue;
                    var functionGroup = new FunctionGroup( $"ChannelViewModeNoSelectedChanFunctions.{paramName}",
                        AssignerRegularity.PerUf8Layer, functionGroupSpecifier.Regular );
                    // The parameter name function is pinned to this group's own layer regular,
                    // because here the specifier is already per layer.
                    functionGroup
                        .AddFunction( NoFunctionId )
                        .AddFunction( NoFunctionId )
                        .AddFunction( $"ChanViewParamName{paramName}", AssignerRegularity.PerUf8Layer,
                            functionGroupSpecifier.Regular, 0 )
                        .AddFunction( "LCDLowZoneModeBarText", AssignerRegularity.Blank, 0, 0 )
                        .AddFunction( NoFunctionId )
                        .AddFunction( LedOffId )
                    ;
                }
            }
        }
    }
    
}
