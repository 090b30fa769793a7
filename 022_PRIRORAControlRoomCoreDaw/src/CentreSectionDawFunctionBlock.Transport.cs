/*
 * Builds the centre section's transport, jog, zoom, cursor and timecode controls as DAW assigner
 * functions. For each DAW command it gets legends, either from DawCommandLegends keyed on that
 * command's DawControlMessage or from static legend fields of the class. It wraps the command in a
 * switch, encoder or stepped encoder function whose FunctionId is a name plus the shared
 * regularity/regular pair. Each function goes to StoreAssignerFunction with an LED colour. Play,
 * stop, record, rewind, forward, loop and a combined stop/play toggle are also registered with the
 * process-wide DawTransportFunctionsRegister singleton. The toggle is built last because it refers
 * to the already created stop and play IDs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// Every FunctionId built here gets the same regularity and regular arguments, so within
        /// one call the name string is the only part that tells the IDs apart. All functions are
        /// created and stored in one pass with no early return. Any function added must be created
        /// before the toggle at the end if the toggle refers to it.
        /// </summary>
        private void CreateTransportFunctions(AssignerRegularity regularity, int regular)
        {
            // Each lookup is keyed on the same DawControlMessage that the matching function sends,
            // so a command's legends and its message stay paired.
            string[] playLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawPlay);
            string[] stopLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawStop);
            string[] recordLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawRecord);
            string[] rewindLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawRewind);
            string[] forwardsLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawForwards);

            // These locals are string arrays, because they hold the result of the same
            // LookUpLegends call as the string[] locals above.
            var scrubLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcScrub);
            var shuttleLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcShuttle);
            var tcAuditionLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcAudition);
            var tcPreLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcPre);
            var tcInLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcIn);
            var tcOutLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcOut);
            var tcPostLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawTcPost);
            var rtzLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawRtz);
            var endLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawEnd);
            var markerLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawMarker);
            var onlineLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawOnline);
            var quickPunchLegends = DawCommandLegends.LookUpLegends(DawControlMessage.EDawQuickPunch);


            // Play, stop, record, rewind, forward and loop are kept in locals rather than built
            // inline, because their Id is needed again after storing: for registration and, for
            // play and stop, for the toggle.
            var playFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Play", regularity, regular),
                playLegends,
                DawControlMessage.EDawPlay, true, true);

            // The function is stored with its LED colour first and then registered with the
            // transport register; later functions follow the same order.
            StoreAssignerFunction(playFunction, LedColourType.Green);
            // The register is a Singleton instance, so every block that registers transport
            // functions adds to the same set of IDs.
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(playFunction.Id);

            // Stop's Id is reused at the end as one of the two inputs of the ToggleStopPlay
            // switch.
            var stopFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Stop", regularity, regular),
                stopLegends,
                DawControlMessage.EDawStop, true, true);

            StoreAssignerFunction(stopFunction, LedColourType.Red);
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(stopFunction.Id);

            var recordFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Rec", regularity, regular),
                recordLegends,
                DawControlMessage.EDawRecord, true, true);

            // Record is the only transport key given an amber LED; play is green, and stop, rewind
            // and forward are red.
            StoreAssignerFunction(recordFunction, LedColourType.Amber);
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(recordFunction.Id);

            var rewindFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Rw", regularity, regular),
                rewindLegends,
                DawControlMessage.EDawRewind, true, true);

            StoreAssignerFunction(rewindFunction, LedColourType.Red);
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(rewindFunction.Id);

            var ffFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Fw", regularity, regular),
                forwardsLegends,
                DawControlMessage.EDawForwards, true, true);

            StoreAssignerFunction(ffFunction, LedColourType.Red);
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(ffFunction.Id);

            // Nudge right and left take their legends from static fields rather than from
            // DawCommandLegends, and they are stored but not registered as transport functions.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("NudgeRight", regularity, regular),
                    s_tcNudgeRightLegends,
                    DawControlMessage.EDawTcNudgeRight,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("NudgeLeft", regularity, regular),
                    s_tcNudgeLeftLegends,
                    DawControlMessage.EDawTcNudgeLeft,
                    true,
                    true),
                LedColourType.Default);

            // Rtz and End are stored only; unlike play or loop they do not get a transport
            // register entry.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("Rtz", regularity, regular),
                    rtzLegends,
                    DawControlMessage.EDawRtz,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("End", regularity, regular),
                    endLegends,
                    DawControlMessage.EDawEnd,
                    true,
                    true),
                LedColourType.Default);

            // The function named Loop sends EDawMarker and shows the marker legends, so its name
            // differs from the command it carries.
            var loopFunction = new SwitchLedDawAssignerFunction(
                new FunctionId("Loop", regularity, regular),
                markerLegends,
                DawControlMessage.EDawMarker,
                true,
                true);

            StoreAssignerFunction(loopFunction, LedColourType.Default);
            // Loop is registered as a transport function, while Online and QuickPunch below are
            // stored only.
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(loopFunction.Id);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("Online", regularity, regular),
                    onlineLegends,
                    DawControlMessage.EDawOnline,
                    true,
                    true),
                LedColourType.Default);

             StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("QuickPunch", regularity, regular),
                    quickPunchLegends,
                    DawControlMessage.EDawQuickPunch,
                    true,
                    true),
                LedColourType.Default);

            // Three jog wheel functions share s_jogWheelLegends and EDawJogWheel, so they differ
            // only by name, function type and resolution. Which one is assigned to a control
            // decides how its movement is reported.
            StoreAssignerFunction(
                new EncoderDawAssignerFunction(
                    new FunctionId("JogWheel", regularity, regular), s_jogWheelLegends,
                    DawControlMessage.EDawJogWheel, resolution:1),
                LedColourType.Default);

            // Same command and legends as JogWheel, but with resolution 2 instead of 1.
            StoreAssignerFunction(
                new EncoderDawAssignerFunction(
                    new FunctionId("DoubleSpeedJogWheel", regularity, regular), s_jogWheelLegends,
                    DawControlMessage.EDawJogWheel, resolution: 2),
                LedColourType.Default);

            // A SteppedEncoderDawAssignerFunction rather than an EncoderDawAssignerFunction, with
            // resolution 1 like the plain jog wheel.
            StoreAssignerFunction(
                new SteppedEncoderDawAssignerFunction(
                    new FunctionId("SteppedJogWheel", regularity, regular), s_jogWheelLegends,
                    DawControlMessage.EDawJogWheel, resolution: 1),
                LedColourType.Default);

            // Zoom and the four cursor keys use static legend fields and all get white LEDs.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("Zoom", regularity, regular),
                    s_zoomLegends,
                    DawControlMessage.EDawZoom,
                    true,
                    true),
                LedColourType.White);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                    new FunctionId("CursorUp", regularity, regular),
                    s_cursorUpLegends,
                    DawControlMessage.EDawCursorUp,
                    true,
                    true),
                LedColourType.White);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                    new FunctionId("CursorDown", regularity, regular),
                    s_cursorDownLegends,
                    DawControlMessage.EDawCursorDown,
                    true,
                    true),
                LedColourType.White);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                    new FunctionId("CursorLeft", regularity, regular),
                    s_cursorLeftLegends,
                    DawControlMessage.EDawCursorLeft,
                    true,
                    true),
                LedColourType.White);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                    new FunctionId("CursorRight", regularity, regular),
                    s_cursorRightLegends,
                    DawControlMessage.EDawCursorRight,
                    true,
                    true),
                LedColourType.White);

            // The timecode scrub, shuttle, audition, pre, in, out and post switches use the
            // legends looked up at the top. They are stored with the default LED colour and not
            // registered as transport functions.
            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcScrub", regularity, regular),
                    scrubLegends,
                    DawControlMessage.EDawTcScrub,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcShuttle", regularity, regular),
                    shuttleLegends,
                    DawControlMessage.EDawTcShuttle,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcAudition", regularity, regular),
                    tcAuditionLegends,
                    DawControlMessage.EDawTcAudition,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcPre", regularity, regular),
                    tcPreLegends,
                    DawControlMessage.EDawTcPre,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcIn", regularity, regular),
                    tcInLegends,
                    DawControlMessage.EDawTcIn,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcOut", regularity, regular),
                    tcOutLegends,
                    DawControlMessage.EDawTcOut,
                    true,
                    true),
                LedColourType.Default);

            StoreAssignerFunction(
                new SwitchLedDawAssignerFunction(
                    new FunctionId("TcPost", regularity, regular),
                    tcPostLegends,
                    DawControlMessage.EDawTcPost,
                    true,
                    true),
                LedColourType.Default);

            // The toggle refers to stop and play through NetworkFunctionId wrappers of their IDs
            // rather than to the function objects, so it depends on those two IDs. Play's Id is
            // passed twice: once as the second input and again after the ToggleStopPlay
            // FunctionId. The TwoToOneSwitch itself is not passed to StoreAssignerFunction in this
            // method.
            var combinedSwitchFunction = new TwoToOneSwitch(new NetworkFunctionId(stopFunction.Id), new NetworkFunctionId(playFunction.Id),
                new FunctionId("ToggleStopPlay", regularity, regular), new NetworkFunctionId(playFunction.Id), s_stopPlayLegends);

            // What goes to the register is the Id of the switch's CombinedSwitchFunction member,
            // not the FunctionId built from the ToggleStopPlay name on the line above.
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(
                combinedSwitchFunction.CombinedSwitchFunction.Id);
        }
    }
}
