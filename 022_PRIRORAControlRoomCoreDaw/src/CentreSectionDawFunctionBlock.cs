/*
 * Builds the centre-section DAW assigner functions for one port of a control surface. The
 * constructor calls a fixed sequence of creation methods, each with the Centre regularity and the
 * port number, and then resets every DAW function to its default. CreateSelectAssignFunctions
 * pairs each function id with a legend set and a DawControlMessage, and stores it with an LED
 * colour. Some functions also get latch or press-release wrapper switches that point at their id.
 * All instances share one static flip notifier manager, and the method ends by combining the send,
 * mute and default switches into derived OR and AND state functions.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Daw.Functions;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// Every creation call receives this regularity. Each FunctionId joins a name, this
        /// regularity and the port number, so the same name such as "SendA" on two ports gives two
        /// different ids.
        /// </summary>
        private const AssignerRegularity DefaultCsFunctionRegularity = AssignerRegularity.Centre;

        #region Legend definitions

        /// <summary>
        /// Each array lists alternative labels for one function. Where there are several, the short
        /// abbreviation comes first and the longer spellings follow, for example "SndA" before
        /// "SEND A".
        /// </summary>
        private static readonly string[] s_csPanLegends = { "PAN" };
        private static readonly string[] s_csSendaLegends = { "SndA", "SEND A"};
        private static readonly string[] s_csSendbLegends = { "SndB", "SEND B"};
        private static readonly string[] s_csSendcLegends = { "SndC", "SEND C"};
        private static readonly string[] s_csSenddLegends = { "SndD", "SEND D"};
        private static readonly string[] s_csSendeLegends = { "SndE", "SEND E"};
        /// <summary>
        /// The mute legends include "SEND MUTE", which matches the AssignSendMute message this
        /// array is paired with below.
        /// </summary>
        private static readonly string[] s_csMuteLegends = { "MUTE", "SEND MUTE"};
        private static readonly string[] s_autoOffLegends = { "OFF" };
        private static readonly string[] s_tcNudgeRightLegends = { ">" };
        private static readonly string[] s_tcNudgeLeftLegends = { "<" };
        private static readonly string[] s_jogWheelLegends = { "JOGWHEEL" };
        private static readonly string[] s_zoomLegends = { "ZOOM" };
        private static readonly string[] s_cursorUpLegends = { "UP", "CURSOR UP" };
        private static readonly string[] s_cursorDownLegends = { "DOWN", "CURSOR DOWN" };
        private static readonly string[] s_cursorLeftLegends = { "LEFT", "CURSOR LEFT" };
        private static readonly string[] s_cursorRightLegends = { "RIGHT", "CURSOR RIGHT" };
        private static readonly string[] s_fillLegends = { "FILL" };
        private static readonly string[] s_keypadPlusLegends = { "+" };
        private static readonly string[] s_keypadMinusLegends = { "-" };
        private static readonly string[] s_keypadClrLegends = { "CLR" };
        private static readonly string[] s_keypadEqualsLegends = { "=" };
        private static readonly string[] s_keypadSlashLegends = { "/" };
        private static readonly string[] s_keypadAsteriskLegends = { "*" };
        private static readonly string[] s_keypadEnterLegends = { "Enter" };
        private static readonly string[] s_keypadDotLegends = { "." };
        private static readonly string[] s_keypadOneLegends = { "1" };
        private static readonly string[] s_keypadTwoLegends = { "2" };
        private static readonly string[] s_keypadThreeLegends = { "3" };
        private static readonly string[] s_keypadFourLegends = { "4" };
        private static readonly string[] s_keypadFiveLegends = { "5" };
        private static readonly string[] s_keypadSixLegends = { "6" };
        private static readonly string[] s_keypadSevenLegends = { "7" };
        private static readonly string[] s_keypadEightLegends = { "8" };
        private static readonly string[] s_keypadNineLegends = { "9" };
        private static readonly string[] s_keypadZeroLegends = { "0" };
        private static readonly string[] s_chanDownLegends = { "ChDn", "CH DOWN", "CHAN DOWN" };
        private static readonly string[] s_chanUpLegends = { "ChUp", "CH UP", "CHAN UP" };
        private static readonly string[] s_bankDownLegends = { "BkDn", "BANK DOWN" };
        private static readonly string[] s_bankUpLegends = { "BkUp", "BANK UP" };
        /// <summary>
        /// The 2X, 3X and 4X bank arrays reuse the single-bank short forms "BkDn" and "BkUp", so
        /// only the long legend tells those variants apart.
        /// </summary>
        private static readonly string[] s_bankDown2Legends = { "BkDn", "BANK 2X DOWN" };
        private static readonly string[] s_bankUp2Legends = { "BkUp", "BANK 2X UP" };
        private static readonly string[] s_bankDown3Legends = { "BkDn", "BANK 3X DOWN" };
        private static readonly string[] s_bankUp3Legends = { "BkUp", "BANK 3X UP" };
        private static readonly string[] s_bankDown4Legends = { "BkDn", "BANK 4X DOWN" };
        private static readonly string[] s_bankUp4Legends = { "BkUp", "BANK 4X UP" };
        private static readonly string[] s_defaultLegends = { "DEFAULT" };
        private static readonly string[] s_allRecordLegends = { "ALL RECORD" };
        private static readonly string[] s_csAssignLegends = { "ASSIGN" };
        private static readonly string[] s_csBypassLegends = { "BYPASS" };
        private static readonly string[] s_csInputLegends = { "INPUT" };
        private static readonly string[] s_csOutputLegends = { "OUTPUT" };
        private static readonly string[] s_groupPhaseLegends = { "PHASE" };
        private static readonly string[] s_csPluginVPot1Legends = { "PL ENC1", "PLUGIN ENCODER 1" };
        private static readonly string[] s_csPluginVPot2Legends = { "PL ENC2", "PLUGIN ENCODER 2" };
        private static readonly string[] s_csPluginVPot3Legends = { "PL ENC3", "PLUGIN ENCODER 3" };
        private static readonly string[] s_csPluginVPot4Legends = { "PL ENC4", "PLUGIN ENCODER 4" };
        private static readonly string[] s_csPluginSel1Legends = { "PSEL 1", "PLUGIN SEL 1", "PLUGIN SELECT 1" };
        private static readonly string[] s_csPluginSel2Legends = { "PSEL 2", "PLUGIN SEL 2", "PLUGIN SELECT 2" };
        private static readonly string[] s_csPluginSel3Legends = { "PSEL 3", "PLUGIN SEL 3", "PLUGIN SELECT 3" };
        private static readonly string[] s_csPluginSel4Legends = { "PSEL 4", "PLUGIN SEL 4", "PLUGIN SELECT 4" };
        private static readonly string[] s_csPluginScrollLegends = { "SCROLL", "PLUGIN SCROLL" };
        /// <summary>
        /// The first entry is the same "ASSIGN" string as s_csAssignLegends, so the short form
        /// alone does not separate plugin assign from centre-section assign.
        /// </summary>
        private static readonly string[] s_csPluginAssignLegends = { "ASSIGN", "PLUGIN ASSIGN" };
        private static readonly string[] s_csPluginCompareLegends = { "COMP", "Compare" };
        private static readonly string[] s_csPluginBypassLegends = { "BYPS", "Bypass" };
        private static readonly string[] s_csPluginInsertLegends = { "INS PARAM", "PLUGIN INSERT/PARAM" };
        private static readonly string[] s_timecodeLegends = { "TIME" };
        private static readonly string[] s_centreLabelLegends = { "CLbl" };
        private static readonly string[] s_centreScribLegends = { "CScb" };
        private static readonly string[] s_anySendLegends = { "Sn" };
        private static readonly string[] s_sendMutedLegends = { "SnM" };
        private static readonly string[] s_rudeSoloLegends = { "R SOLO", "RUDE SOLO"};
        private static readonly string[] s_parameterGroupLeftLegends = { "PrmL", "PARAM L", "PARAM GROUP LEFT", "PARAMETER GROUP LEFT"};
        private static readonly string[] s_parameterGroupRightLegends = { "PrmR", "PARAM R", "PARAM GROUP RIGHT", "PARAMETER GROUP RIGHT"};
        private static readonly string[] s_previousDeviceLegends = { "PREV", "PREVIOUS DEVICE" };
        private static readonly string[] s_nextDeviceLegends = { "NEXT", "NEXT DEVICE" };
        private static readonly string[] s_soloDefeatLegends = { "S Dft", "SOLO DEFEAT" };
        private static readonly string[] s_followLegends = { "FOLLOW" };
        private static readonly string[] s_stopPlayLegends = { "STOP/PLAY" };
        private static readonly string[] s_masterFaderLegends = { "MSTR", "MASTER FADER" };
        /// <summary>
        /// Unlike the fixed arrays, this cache holds three format strings with a {0} slot, so the
        /// label includes a value. Formatting the bank number 3 into them gives "3", "FAD BNK 3"
        /// and "FADER BANK 3".
        /// </summary>
        private static readonly FormattedLegendCache s_faderBankLegendCache = new FormattedLegendCache("{0}", "FAD BNK {0}", "FADER BANK {0}");
        private static readonly string[] s_relayClickLegends = { "CLICK", "RELAY CLICK" };
        private static readonly string[] s_smpteOnLegends = { "SMPTE" };
        private static readonly string[] s_barBeatOnLegends = { "BARBEATS" };
        private static readonly string[] s_dawOfflineLegends = { "OFFLINE", "DAW OFFLINE"};

        #endregion


        /// <summary>
        /// This field is static, so every CentreSectionDawFunctionBlock on every port shares this
        /// one manager, built with the On and Off switch event types. Each constructor run adds one
        /// more Flip.InputNotify function to it.
        /// </summary>
        private static readonly SwitchInputNotifierManager s_flipSwitchInputNotifierManager =
            new DawPortSwitchInputNotifierManager(SwitchEventType.On, SwitchEventType.Off);

        /// <summary>
        /// portRegular goes both to the base class and to every creation call, so all ids made here
        /// carry this port number. isFirstPortOfDaw is used only by the plugin editor area
        /// functions.
        /// </summary>
        public CentreSectionDawFunctionBlock(int portRegular, bool isFirstPortOfDaw) : base(portRegular)
        {
            CreateSelectAssignFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateHuiStatusGroupFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateHuiAutoEnableFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateAutomationSetterFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateMiscFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateHuiWindowSelectFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateHuiPluginEditorAreaFunctions(DefaultCsFunctionRegularity, portRegular, isFirstPortOfDaw);
            CreateHuiKeyPadAreaFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateFunctionKeyFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateTransportFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateEditFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateMcuTransportFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateMcuAssignModeFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateMcuViewFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateMcuMiscFunctions(DefaultCsFunctionRegularity, portRegular);
            CreateWrapperFunctions(DefaultCsFunctionRegularity, portRegular);

            // This reset runs last so that it reaches every function the calls above have stored.
            // Moving it earlier would leave later functions at whatever state they were built
            // with.
            ResetAllDawFunctionsToDefault();
        }

        /// <summary>
        /// Registers the select/assign area: automation suspend, record-all, assign modes, the
        /// assign scribble strip, pan, sends A–E, send mute, flip and swap. It ends with the
        /// derived "any send" and "send mute mode" functions. The steps run in this order because
        /// the later steps use ids of functions made earlier.
        /// </summary>
        private void CreateSelectAssignFunctions(AssignerRegularity regularity, int regular)
        {
            // These three functions take their legends from DawCommandLegends, keyed by their
            // message, rather than from the static arrays above.
            var autosuspendLegends = DawCommandLegends.LookUpLegends(DawControlMessage.AutoSuspend);
            var flipLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Flip);
            var swapLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Swap);

            // The LED colour given on store follows a pattern in this method: green for assign and
            // mode switches, red for record-all and send mute, blue for pan and the sends.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                        new FunctionId("AutoSuspend", regularity, regular),
                        autosuspendLegends,
                        DawControlMessage.AutoSuspend
                    ),
                LedColourType.Green
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                        new FunctionId("CsRdyAll", regularity, regular),
                        s_allRecordLegends,
                        DawControlMessage.RecordAll
                    ),
                LedColourType.Red
            );

            var csAssignFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("CsAssign", regularity, regular),
                s_csAssignLegends,
                DawControlMessage.AssignEngage
                );
            StoreAssignerFunction(
                csAssignFunction,
                LedColourType.Green
                );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                        new FunctionId("CsBypass", regularity, regular),
                        s_csBypassLegends,
                        DawControlMessage.AssignBypass
                    ),
                LedColourType.Green
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                        new FunctionId("CsOutput", regularity, regular),
                        s_csOutputLegends,
                        DawControlMessage.AssignOutput
                    ),
                LedColourType.Green
            );

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                        new FunctionId("CsInput", regularity, regular),
                        s_csInputLegends,
                        DawControlMessage.AssignInput
                    ),
                LedColourType.Green
            );

            // The default function is kept in a variable because its id is needed twice: by the
            // latch switch below and as the third input of the SendMuteMode function.
            var csDefaultFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("CsDefault", regularity, regular),
                s_defaultLegends,
                DawControlMessage.DefaultAssign
            );
            StoreAssignerFunction(
                csDefaultFunction,
                LedColourType.Green
            );
            // The switch is not kept here. It is built from csDefaultFunction.Id under its own
            // name "Latch.Default", so the default function must exist before this line.
            new MomentaryToLatchSwitch(csDefaultFunction.Id, "Latch.Default");

            // The label function uses the centre scribble legend "CScb" and the LabelCsName
            // message, and shows in the Horizontal6BitAltScriber display mode. It is kept in a
            // variable because the mode converter below attaches to its id.
            var csAssignScrib = new LabelDawAssignerFunction(
                new FunctionId("SelectAssignScrib", regularity, regular),
                s_centreScribLegends,
                DawControlMessage.LabelCsName,
                4, DisplayAs.Horizontal6BitAltScriber
            );
            StoreAssignerFunction(
                csAssignScrib,
                LedColourType.Green
            );
            // The converter attaches its listener control to the scribble function's id, so it can
            // be created only after csAssignScrib. It relies on that id matching exactly.
            var selectAssignModeListener = new SelectAssignTextToEnumConverter("SelectAssignMode", regularity, regular);
            selectAssignModeListener.AssignListenerControlToFunctionId(csAssignScrib.Id);

            var csPanFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Pan", regularity, regular),
                s_csPanLegends,
                DawControlMessage.AssignPan
            );
            StoreAssignerFunction(csPanFunction,
                LedColourType.Blue
            );
            // Pan gets a press-release wrapper named "PressRelease.Pan". The event control and
            // PanModeActivatorFunction below are then tied to that wrapper by name.
            new PressReleaseSwitch(csPanFunction.Id, "PressRelease.Pan");
            var activatePanModeControl = new EventAssignerControl("ActivatePanMode.Ctrl", regularity, regular);
            new PanModeActivatorFunction(new FunctionId("PressRelease.ActivatePanMode", regularity, regular),
                activatePanModeControl, null, null, true);
            Assigner.TheAssigner.AssignById(activatePanModeControl.Id, new FunctionId("PressRelease.Pan", regularity, regular));

            // Each of sends A to E follows the same three steps: store a blue-LED switch, then
            // wrap it in a latch switch "Latch.SendX" and a press-release switch
            // "PressRelease.SendX". The functions stay in variables because all five feed the
            // AnySendSelected function at the end.
            var sendAFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("SendA", regularity, regular),
                s_csSendaLegends,
                DawControlMessage.AssignSendA
            );
            StoreAssignerFunction(sendAFunction,
                LedColourType.Blue
            );
            new MomentaryToLatchSwitch(sendAFunction.Id, "Latch.SendA");
            new PressReleaseSwitch(sendAFunction.Id, "PressRelease.SendA");
            var sendBFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("SendB", regularity, regular),
                s_csSendbLegends,
                DawControlMessage.AssignSendB
            );
            StoreAssignerFunction(sendBFunction,
                LedColourType.Blue
            );
            new MomentaryToLatchSwitch(sendBFunction.Id, "Latch.SendB");
            new PressReleaseSwitch(sendBFunction.Id, "PressRelease.SendB");
            var sendCFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("SendC", regularity, regular),
                s_csSendcLegends,
                DawControlMessage.AssignSendC
            );
            StoreAssignerFunction(sendCFunction,
                LedColourType.Blue
            );
            new MomentaryToLatchSwitch(sendCFunction.Id, "Latch.SendC");
            new PressReleaseSwitch(sendCFunction.Id, "PressRelease.SendC");
            var sendDFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("SendD", regularity, regular),
                s_csSenddLegends,
                DawControlMessage.AssignSendD
            );
            StoreAssignerFunction(sendDFunction,
                LedColourType.Blue
            );
            new MomentaryToLatchSwitch(sendDFunction.Id, "Latch.SendD");
            new PressReleaseSwitch(sendDFunction.Id, "PressRelease.SendD");
            var sendEFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("SendE", regularity, regular),
                s_csSendeLegends,
                DawControlMessage.AssignSendE
            );
            StoreAssignerFunction(sendEFunction,
                LedColourType.Blue
            );
            new MomentaryToLatchSwitch(sendEFunction.Id, "Latch.SendE");
            new PressReleaseSwitch(sendEFunction.Id, "PressRelease.SendE");

            // The mute switch stays in a variable because its id is the second input of
            // SendMuteMode.
            var csMuteFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("CsMute", regularity, regular),
                s_csMuteLegends,
                DawControlMessage.AssignSendMute
            );
            StoreAssignerFunction(
                csMuteFunction,
                LedColourType.Red
            );

            // Flip uses the input-notifier variant, tied to the shared static manager, so Flip
            // activity can be passed on to the notifier functions that the manager holds.
            var flipFunction = new InputNotifierSwitchLedDawAssignerFunction(
                            new FunctionId("Flip", regularity, regular),
                            flipLegends,
                            DawControlMessage.Flip,
                            s_flipSwitchInputNotifierManager);

            StoreAssignerFunction(flipFunction, LedColourType.Green);

            // now store the switch value sender function that notifies input changes
            SwitchValueSenderAssignerFunction flipSwitchInputNotifyFunction = new SwitchValueSenderAssignerFunction(
                new FunctionId("Flip.InputNotify", regularity, regular)
            );
            // Each constructed block adds its own Flip.InputNotify function, for its own port, to
            // the static manager. After blocks are built for several ports, the manager holds one
            // such function per block.
            s_flipSwitchInputNotifierManager.AddInputNotifierFunction(flipSwitchInputNotifyFunction);


            // Swap, like AutoSuspend and Flip, takes its legends from the DawCommandLegends
            // lookup.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                        new FunctionId("Swap", regularity, regular),
                        swapLegends,
                        DawControlMessage.Swap
                    ),
                LedColourType.Green
            );

            // Function which indicates whether any of send A - send E functions are on.
            var anySendFunction = new OrSwitchFunction("AnySendSelected", regularity, regular, 0, s_anySendLegends,
                                            (new[] { sendAFunction, sendBFunction, sendCFunction, sendDFunction, sendEFunction }).Select(curSendFunction => new NetworkFunctionId(curSendFunction.Id)).ToArray());
            // The desired states pair with the combined functions by position, so reordering
            // either array changes the meaning: the first two inputs (any send selected, CsMute)
            // count when off and the third (CsDefault) when on. Adding or removing a function
            // needs a matching state. The result is not latched, so it follows its inputs live.
            new AndSwitchFunction("SendMuteMode", regularity, regular, 0, s_sendMutedLegends,
                (new[] { anySendFunction.Id, csMuteFunction.Id, csDefaultFunction.Id }).Select(curFunctionId => new NetworkFunctionId(curFunctionId)).ToArray(),
                desiredStates: new[] { false, false, true });
        }
    }
}
