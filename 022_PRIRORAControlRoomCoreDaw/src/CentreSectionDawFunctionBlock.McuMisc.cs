/*
 * Registers the centre section's miscellaneous DAW controls: status LEDs, switch buttons, fader
 * bank selectors, device stepping buttons, a mode display label and the master fader. A single
 * method first builds its legend arrays, mostly by looking up each DAW message in
 * DawCommandLegends. It then creates one assigner function per control and passes each one, with
 * an LED colour type, to StoreAssignerFunction. Every function id shares the caller's regularity
 * and regular values, so only the name string tells the functions apart within one call. The mode
 * display label must be created and stored before its LED helper, because the helper needs the
 * label's Id.
 */
using PRIRORA.ControlRoomCore.Daw.Functions;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;

using static PRIRORA.DawControl.DawControlMessage;
using static PRIRORA.NetworkTypes.DisplayAs;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        #region mcu misc functions
        /// <summary>
        /// Builds and stores the miscellaneous centre-section functions for one regularity and
        /// regular pair. Both parameters are only forwarded into each FunctionId and are never
        /// inspected here. Calling this twice with the same pair creates functions with the same
        /// ids, so the outcome then depends on StoreAssignerFunction.
        /// </summary>
        private void CreateMcuMiscFunctions(AssignerRegularity regularity, int regular)
        {
            // Each lookup resolves one message's legends before any function is built, so the
            // construction calls below only pass the resulting arrays. Each lookup uses the same
            // message that is later handed to the matching function, which keeps a control's
            // legend and its message in step.
            var groupLegends = DawCommandLegends.LookUpLegends(DwGroupOn);
            var cancelLegends = DawCommandLegends.LookUpLegends(DwGroupOff);
            var enterLegends = DawCommandLegends.LookUpLegends(DwGroupEnter);
            var markerLegends = DawCommandLegends.LookUpLegends(DwGroupBoundaryMarker);
            var nudgeLegends = DawCommandLegends.LookUpLegends(DwGroupNudge);
            // The three DwUnidentifiedButton messages get their legends the same way as the group
            // messages; nothing in this method treats them differently.
            var globalViewLegends = DawCommandLegends.LookUpLegends(DwUnidentifiedButtonGlobalView);
            var nameValueLegends = DawCommandLegends.LookUpLegends(DwUnidentifiedButtonNameValue);
            var smpteBeatsLegends = DawCommandLegends.LookUpLegends(DwUnidentifiedButtonSmpteBeats);
            // From here on, the lookups use Daw-prefixed messages rather than the Dw-prefixed
            // group ones. RelayClick, SmpteMode, BarBeatsMode, SoloDefeat, Follow, the fader
            // banks, the device buttons and the master fader are not looked up here; they use
            // class-level legend fields instead.
            var returnTracksLegends = DawCommandLegends.LookUpLegends(DawReturnTracksSelect);
            var btaLegends = DawCommandLegends.LookUpLegends(DawBTA);
            var drawLegends = DawCommandLegends.LookUpLegends(DawDraw);
            var motorsLegends = DawCommandLegends.LookUpLegends(DawMotors);
            var punchLegends = DawCommandLegends.LookUpLegends(DawPunch);
            var punchInLegends = DawCommandLegends.LookUpLegends(DawPunchIn);
            var punchOutLegends = DawCommandLegends.LookUpLegends(DawPunchOut);
            var autoPunchLegends = DawCommandLegends.LookUpLegends(DawAutoPunch);
            var addLocatorLegends = DawCommandLegends.LookUpLegends(DawAddLocator);
            var leftLocatorLegends = DawCommandLegends.LookUpLegends(DawLeftLocator);
            var rightLocatorLegends = DawCommandLegends.LookUpLegends(DawRightLocator);
            var soloClearLegends = DawCommandLegends.LookUpLegends(DawSoloClear);
            var launchClipLegends = DawCommandLegends.LookUpLegends(DawLaunchClip);
            var launchSceneLegends = DawCommandLegends.LookUpLegends(DawLaunchScene);
            var mixerTimelineViewLegends = DawCommandLegends.LookUpLegends(DawMixerTimelineView);
            var spillMixLegends = DawCommandLegends.LookUpLegends(DawSpillMainBus);
            var showCuesLegends = DawCommandLegends.LookUpLegends(DawShowCues);
            var showSendsLegends = DawCommandLegends.LookUpLegends(DawShowSends);
            var showAuxGroupsLegends = DawCommandLegends.LookUpLegends(DawShowAuxGroups);
            var showAuxBussesLegends = DawCommandLegends.LookUpLegends(DawShowAuxBusses);
            var showMixGroupsLegends = DawCommandLegends.LookUpLegends(DawShowMixGroups);
            var showMixBussesLegends = DawCommandLegends.LookUpLegends(DawShowMixBusses);
            var showEqStriptoolsLegends = DawCommandLegends.LookUpLegends(DawShowEqStriptools);
            var showDynStriptoolsLegends = DawCommandLegends.LookUpLegends(DawShowDynStriptools);
            var showMicPre_SectionLegends = DawCommandLegends.LookUpLegends(DawShowMicPreSection);
            // The mode display legends are written inline rather than looked up: an array of two
            // strings, with the shorter one first.
            var modeNumLegends = new[] {"MODE", "MODE DISPLAY"};

            // The first three functions are plain LED functions. Each is built from an id, a
            // static legend field and one message, and has none of the boolean flags the switch
            // functions below take. RelayClick is tied to DawReferenceLevel, not to a message
            // named after relay click, so search by the message when tracing it.
            StoreAssignerFunction(
                new LedDawAssignerFunction
                (
                    new FunctionId("RelayClick", regularity, regular)
                    ,s_relayClickLegends
                    ,DawReferenceLevel
                )
                ,LedColourType.SimpleOnOff
            );

            // SmpteMode pairs with DawSmpteActive, and BarBeatsMode below pairs with
            // DawBarsBeatsActive; both use SimpleOnOff, like the relay LED.
            StoreAssignerFunction(
                new LedDawAssignerFunction(
                    new FunctionId("SmpteMode", regularity, regular)
                    ,s_smpteOnLegends
                    ,DawSmpteActive
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new LedDawAssignerFunction(
                    new FunctionId("BarBeatsMode", regularity, regular)
                    ,s_barBeatOnLegends,
                    DawBarsBeatsActive
                )
                ,LedColourType.SimpleOnOff
            );
            
            // Switch LED functions take an id, legends, a message and two boolean flags. Every
            // switch function in this method passes true for both flags, so the flags never vary
            // here. Group, Cancel and Enter use the three group messages DwGroupOn, DwGroupOff and
            // DwGroupEnter.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Group", regularity, regular)
                    ,groupLegends
                    ,DwGroupOn
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // Cancel uses DwGroupOff, with the legends looked up for that same message.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Cancel", regularity, regular)
                    ,cancelLegends
                    ,DwGroupOff
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Enter", regularity, regular)
                    ,enterLegends
                    ,DwGroupEnter
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // GlobalView, NameVal and SmpteBeats map to the DwUnidentifiedButton messages. Their
            // function names differ from the message names, so searching by only one of the two
            // will miss the pairing.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("GlobalView", regularity, regular)
                    ,globalViewLegends
                    ,DwUnidentifiedButtonGlobalView
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("NameVal", regularity, regular)
                    ,nameValueLegends
                    ,DwUnidentifiedButtonNameValue
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("SmpteBeats", regularity, regular)
                    ,smpteBeatsLegends
                    ,DwUnidentifiedButtonSmpteBeats
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // Marker and Nudge use the remaining group messages, DwGroupBoundaryMarker and
            // DwGroupNudge.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Marker", regularity, regular)
                    ,markerLegends
                    ,DwGroupBoundaryMarker
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Nudge", regularity, regular)
                    ,nudgeLegends
                    ,DwGroupNudge
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // ReturnTracks pairs with DawReturnTracksSelect; its legends come from the lookup for
            // that message.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ReturnTracks", regularity, regular)
                    ,returnTracksLegends
                    ,DawReturnTracksSelect
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // The eight fader bank buttons take their legends from s_faderBankLegendCache by bank
            // number instead of from DawCommandLegends. The number passed to GetLegends, the digit
            // in the FunctionId name and the DwFaderBankSelect message must all agree. For
            // example, bank 3 uses GetLegends(3), FaderBank3 and DwFaderBankSelectThree.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank1", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(1)
                    ,DwFaderBankSelectOne
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank2", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(2)
                    ,DwFaderBankSelectTwo
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank3", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(3)
                    ,DwFaderBankSelectThree
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank4", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(4)
                    ,DwFaderBankSelectFour
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank5", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(5)
                    ,DwFaderBankSelectFive
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank6", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(6)
                    ,DwFaderBankSelectSix
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank7", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(7)
                    ,DwFaderBankSelectSeven
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // FaderBank8 ends the range at 8. Another bank would need its own block, with a
            // matching cache number, name and message.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("FaderBank8", regularity, regular)
                    ,s_faderBankLegendCache.GetLegends(8)
                    ,DwFaderBankSelectEight
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // BTA, Draw and Motors are looked-up switches with the same flags and colour type as
            // the group buttons above.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("BTA", regularity, regular)
                    ,btaLegends
                    ,DawBTA
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Draw", regularity, regular)
                    ,drawLegends
                    ,DawDraw
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Motors", regularity, regular)
                    ,motorsLegends
                    ,DawMotors
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // SoloDefeat uses the class-level field s_soloDefeatLegends instead of a lookup, but
            // its message DawSoloDefeat is passed the same way as the others.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("SoloDefeat", regularity, regular)
                    ,s_soloDefeatLegends
                    ,DawSoloDefeat
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // AddLocator, LeftLocator and RightLocator pair with the three locator messages, each
            // with legends looked up for its own message.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("AddLocator", regularity, regular)
                    ,addLocatorLegends
                    ,DawAddLocator
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("LeftLocator", regularity, regular)
                    ,leftLocatorLegends
                    ,DawLeftLocator
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("RightLocator", regularity, regular)
                    ,rightLocatorLegends
                    ,DawRightLocator
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // Follow also uses a class-level legend field, s_followLegends, with the DawFollow
            // message.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Follow", regularity, regular)
                    ,s_followLegends
                    ,DawFollow
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // Punch, PunchIn and PunchOut are registered as separate functions, each with its own
            // id, legends and message.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("Punch", regularity, regular)
                    ,punchLegends
                    ,DawPunch
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("PunchIn", regularity, regular)
                    ,punchInLegends
                    ,DawPunchIn
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("PunchOut", regularity, regular)
                    ,punchOutLegends
                    ,DawPunchOut
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            
            // AutoPunch is a fourth, separate punch function that uses DawAutoPunch.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("AutoPunch", regularity, regular)
                    ,autoPunchLegends
                    ,DawAutoPunch
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // SoloClear is separate from SoloDefeat above: it has a different message and uses
            // looked-up legends rather than a static field.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("SoloClear", regularity, regular)
                    ,soloClearLegends
                    ,DawSoloClear
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // LaunchClip and LaunchScene pair with DawLaunchClip and DawLaunchScene.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("LaunchClip", regularity, regular)
                    ,launchClipLegends
                    ,DawLaunchClip
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("LaunchScene", regularity, regular)
                    ,launchSceneLegends
                    ,DawLaunchScene
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // MixerTimelineView pairs with DawMixerTimelineView.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("MixerTimelineView", regularity, regular)
                    ,mixerTimelineViewLegends
                    ,DawMixerTimelineView
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // The function is named SpillMainBus, but its legends variable is called
            // spillMixLegends. Both come from the DawSpillMainBus message, so the variable name
            // makes no difference.
            StoreAssignerFunction
            (
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("SpillMainBus", regularity, regular)
                    ,spillMixLegends
                    ,DawSpillMainBus
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // The Show group, from ShowCues through ShowMicPreSection, is nine switches whose ids,
            // legend variables and messages follow one pattern. Adding another one takes a lookup
            // at the top of the method and a block here.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowCues", regularity, regular)
                    ,showCuesLegends
                    ,DawShowCues
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowSends", regularity, regular)
                    ,showSendsLegends
                    ,DawShowSends
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowAuxGroups", regularity, regular)
                    ,showAuxGroupsLegends
                    ,DawShowAuxGroups
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowAuxBusses", regularity, regular)
                    ,showAuxBussesLegends
                    ,DawShowAuxBusses
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowMixGroups", regularity, regular)
                    ,showMixGroupsLegends
                    ,DawShowMixGroups
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowMixBusses", regularity, regular)
                    ,showMixBussesLegends
                    ,DawShowMixBusses
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowEqStriptools", regularity, regular)
                    ,showEqStriptoolsLegends
                    ,DawShowEqStriptools
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowDynStriptools", regularity, regular)
                    ,showDynStriptoolsLegends
                    ,DawShowDynStriptools
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
            
            // The id name ShowMicPreSection differs from the local variable
            // showMicPre_SectionLegends; only the message DawShowMicPreSection links the two.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("ShowMicPreSection", regularity, regular)
                    ,showMicPre_SectionLegends
                    ,DawShowMicPreSection
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // PreviousDevice and NextDevice are the only switches here stored with
            // TwoColourTwoAssignmentsOffWhileHeld instead of SimpleOnOff. They use class-level
            // legend fields and the unprefixed PreviousDevice and NextDevice messages.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("PreviousDevice", regularity, regular)
                    ,s_previousDeviceLegends
                    ,PreviousDevice
                    ,true
                    ,true
                )
                ,LedColourType.TwoColourTwoAssignmentsOffWhileHeld
            );
            
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction
                (
                    new FunctionId("NextDevice", regularity, regular)
                    ,s_nextDeviceLegends
                    ,NextDevice
                    ,true
                    ,true
                )
                ,LedColourType.TwoColourTwoAssignmentsOffWhileHeld
            );

            // This is declared separately so that the assignment inside the StoreAssignerFunction
            // argument both stores the label and keeps a reference. The LED helper below needs
            // that reference's Id.
            LabelDawAssignerFunction modeDisplayFunction;
            // The label function takes the id, the inline MODE legends, DawLsbDisplayMode, the
            // number 4, the display kind File and a true flag. Its colour type is SimpleOnOff,
            // like the plain LED functions.
            StoreAssignerFunction(
                modeDisplayFunction = new LabelDawAssignerFunction
                (
                    new FunctionId("ModeDisplay", regularity, regular)
                    ,modeNumLegends
                    ,DawLsbDisplayMode
                    ,4
                    ,File
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );

            // The helper is created with the label's Id, the two LED names ModeChannelLed and
            // ModeNumberLed, the values 1 and 8, and the two-colour type. It has to come after the
            // label call, because modeDisplayFunction is only assigned inside that call.
            new ModeDisplayLedFunctions(modeDisplayFunction.Id,"ModeChannelLed",
                "ModeNumberLed",
                1,
                8,
                LedColourType.TwoColourTwoAssignmentsOffWhileHeld);

            // The master fader takes two messages, DawSetMasterFaderGain then DawMasterFaderGain,
            // plus two true flags. The arguments are positional, so swapping the two messages
            // would swap the roles the constructor gives them. It is the last function stored and
            // the only fader in this method.
            StoreAssignerFunction(
                new FaderDawAssignerFunction
                (
                    new FunctionId("MasterFaderGain", regularity, regular)
                    ,s_masterFaderLegends
                    ,DawSetMasterFaderGain
                    ,DawMasterFaderGain
                    ,true
                    ,true
                )
                ,LedColourType.SimpleOnOff
            );
        }
        #endregion
         
    }
}
