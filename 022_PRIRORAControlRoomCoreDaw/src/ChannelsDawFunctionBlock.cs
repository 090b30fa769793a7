/*
 * Builds the DAW functions for eight channel strips on one port, in three groups: those common to
 * both protocols, HUI-only and MCU-only. Each function is stored with an LED colour. Every id uses
 * CurrentDawFirstChannelType and a regular derived from the port and strip number, so the same
 * names repeat on each strip and differ only by that regular. Each function is tied to a
 * DawControlMessage whose legends come from Init.DawCommandLegends. A few switches get extra
 * wrappers: DawSel gets double-press handling and a blinking colour change, VSel gets a red colour
 * change and a press/release wrapper, and Insert goes through a per-port InsertSwitchManager.
 */
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DawControlAssigner.HuiPluginEditor;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
    /// <summary>
    /// Ids made here, such as "RecReady", are the targets that centre-section soft keys forward to
    /// under the same regularity.
    /// </summary>
    public class ChannelsDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// The time window in milliseconds handed to both DoublePressRejectSwitch wrappers around
        /// DawSel.
        /// </summary>
        private const ulong HuiSelDoublePressThresholdMs = 500;
        /// <summary>
        /// Every id in this block uses this regularity, so strips are told apart only by their
        /// regular.
        /// </summary>
        private const AssignerRegularity DefaultChanRegularity = AssignerRegularity.CurrentDawFirstChannelType;
        /// <summary>
        /// Created once per block, so the Insert functions of all eight strips are added to the
        /// same manager for this port.
        /// </summary>
        private readonly InsertSwitchManager m_insertSwitchManager;
        /// <summary>
        /// Legends for the Meter function, which is built from legends alone and takes no
        /// DawControlMessage.
        /// </summary>
        private static readonly string[] s_meterLegends = {"Mtr", "DawMeter"};
        /// <summary>
        /// Legends given to the red colour-change wrapper around VSel.
        /// </summary>
        private static readonly string[] s_vselMuteLegends = {"VSel", "V-Sel Mute"};

        /// <summary>
        /// The insert manager has to exist before the loop, because CreateHuiStripFunctions adds to
        /// it on every strip.
        /// </summary>
        public ChannelsDawFunctionBlock (int port) : base (port)
        {
            m_insertSwitchManager = new InsertSwitchManager (port);

            // Strips run from 1 to 8 inclusive. For each strip, the three builders run in order
            // and then ResetAllDawFunctionsToDefault is called.
            for (var i = 1; i <= 8; i++)
            {
                // For example, strip 3 on this port gets its own regular, and every function built
                // in this pass carries it.
                var regular = RegularityUtils.GetPerDawChanRegularFromPortAndStripNumber (port, i);
                CreateCommonStripFunctions (regular);
                CreateHuiStripFunctions (regular);
                CreateMcuStripFunctions (regular);
                ResetAllDawFunctionsToDefault ();
            }
        }

        private void CreateCommonStripFunctions (int regular)
        {
            StoreAssignerFunction (new ControlRoomMeterDawAssignerFunction (new FunctionId ("Meter", DefaultChanRegularity, regular), s_meterLegends),
                LedColourType.Black);

            // The fader is given separate messages for the gain value and for touch.
            StoreAssignerFunction (new FaderDawAssignerFunction (new FunctionId ("FaderGain", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiGainFader), DawControlMessage.ImHuiGainFader,
                DawControlMessage.ImHuiGainFaderTouch), LedColourType.Black);

            StoreAssignerFunction (new EncoderDawAssignerFunction (new FunctionId ("VPot", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiPan), DawControlMessage.ImHuiPan), LedColourType.Black);

            // Sends the same ImHuiPan message as VPot but passes outputMultiply 0.1, leaving both
            // behaviours null.
            StoreAssignerFunction (new EncoderDawAssignerFunction (new FunctionId ("VPot.Slow", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiPan), DawControlMessage.ImHuiPan,
                ouputBehaviour: null, inputBehaviour: null, outputMultiply: 0.1), LedColourType.Black);

            StoreAssignerFunction (new LedDawAssignerFunction (new FunctionId ("VPotLed", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiPanLedSend), DawControlMessage.ImHuiPanLedSend), LedColourType.Black);

            // Mute is the only strip function stored with the VsySel colour.
            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("Mute", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiMute), DawControlMessage.ImHuiMute), LedColourType.VsySel);

            // Kept in a variable because both wrappers below are built on its Id as well as
            // storing it.
            var dawSelFunction = new SwitchLedDawAssignerFunction (new FunctionId ("DawSel", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiSelect), DawControlMessage.ImHuiSelect);
            StoreAssignerFunction (dawSelFunction, LedColourType.Black);

            // The first double-press wrapper wraps the DawSel id directly.
            var doublePressDawSelSwitch = new DoublePressRejectSwitch (dawSelFunction.Id, "DawSel.DblPressRejectSwitch",
                HuiSelDoublePressThresholdMs);

            var blinkingColour = LedColourType.WhiteBlinking;
            // The colour-change wrapper exposes its own function, and a second double-press
            // wrapper is placed on that function's Id so the colour-change path also gets the 500
            // ms window.
            var baseColourChangeSwitch = new BaseColourChangeSwitch (dawSelFunction.Id, "Channel.DawSel", blinkingColour);
            new DoublePressRejectSwitch (baseColourChangeSwitch.ColourChangeAssignerFunction.Id,
                    "Channel.DawSel.DblPressRejectSwitch", HuiSelDoublePressThresholdMs);

            // RecReady passes two extra true flags that the other switches leave out, and it is
            // stored in red.
            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("RecReady", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiRecReady), DawControlMessage.ImHuiRecReady, true, true), LedColourType.Red);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("Solo", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiSolo), DawControlMessage.ImHuiSolo), LedColourType.Yellow);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("FaderToZero", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiGainToZero), DawControlMessage.ImHuiGainToZero), LedColourType.Black);

            // Track name label for HUI; PathScribble below is the MCU counterpart, built with the
            // same 8 and DisplayAs.Standard1.
            StoreAssignerFunction (new LabelDawAssignerFunction (new FunctionId ("PathLabel", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiTrackName), DawControlMessage.ImHuiTrackName, 8,
                DisplayAs.Standard1, true), LedColourType.Black);

            // The VSel switch sends ImHuiWrite. Its Id is then wrapped twice, once in a colour
            // change and once in a press/release switch.
            var dawSelSwitchFunction = new SwitchLedDawAssignerFunction (new FunctionId ("VSel", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiWrite), DawControlMessage.ImHuiWrite);
            StoreAssignerFunction (dawSelSwitchFunction, LedColourType.Black);
            // A red colour change that carries the VSel mute legends.
            var muteColourChangeWrapper = new BaseColourChangeSwitch (dawSelSwitchFunction.Id, "Mute.VSel", LedColourType.Red, s_vselMuteLegends);
            var pressReleaseWrapper = new PressReleaseSwitch (dawSelSwitchFunction.Id, "PressRelease.VSel");

            // The clear and all-channel commands below are still created once per strip, each with
            // its own regular.
            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("ClearSolos", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiSoloClear), DawControlMessage.ImHuiSoloClear), LedColourType.Black);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("ClearMutes", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiMuteClear), DawControlMessage.ImHuiMuteClear), LedColourType.Black);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("RecReadyAll", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiRecReadyAll), DawControlMessage.ImHuiRecReadyAll), LedColourType.Black);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("AllFaderToZero", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiAllGainToZero), DawControlMessage.ImHuiAllGainToZero), LedColourType.Black);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("SelFadersToZero", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiSelGainToZero), DawControlMessage.ImHuiSelGainToZero), LedColourType.Black);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("VSelSetDefault", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiSelectReset), DawControlMessage.ImHuiSelectReset), LedColourType.Black);
        }

        private void CreateHuiStripFunctions (int regular)
        {
            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("AutoSw", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiAutomationFunction), DawControlMessage.ImHuiAutomationFunction), LedColourType.Black);


            // An enum function over DawAutoMode whose default value is Off.
            StoreAssignerFunction (new EnumDawAssignerFunction<DawAutoMode> (new FunctionId ("AutoMode", DefaultChanRegularity, regular),
                    Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiAutomationReadAllStart), DawControlMessage.ImHuiAutomationReadAllStart,
                    false, true, null, DawAutoMode.Off),
                LedColourType.Black);

            // Insert comes from the shared manager rather than being constructed here, and
            // "Insert.SinglePressSwitch" is passed as a name; the result is stored in green.
            var insertFunction = m_insertSwitchManager.AddInsertFunction ("Insert", DefaultChanRegularity, regular, 0,
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiEffects), DawControlMessage.ImHuiEffects,
                "Insert.SinglePressSwitch");
            StoreAssignerFunction (insertFunction, LedColourType.Green);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("SelectAll", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImHuiSelectAll), DawControlMessage.ImHuiSelectAll), LedColourType.Black);
        }

        private void CreateMcuStripFunctions (int regular)
        {
            StoreAssignerFunction (new LabelDawAssignerFunction (new FunctionId ("PathScribble", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImMcuTrackName), DawControlMessage.ImMcuTrackName, 8, DisplayAs.Standard1,
                true), LedColourType.Black);

            // MCU-only commands that act across all tracks, though they are still built per strip
            // like the HUI ones.
            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("ClearAllMeterOverloads", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImMcuClearAllMeterOverloads), DawControlMessage.ImMcuClearAllMeterOverloads),
                LedColourType.Black);

            StoreAssignerFunction (new SwitchLedDawAssignerFunction (new FunctionId ("DisarmAllTracks", DefaultChanRegularity, regular),
                Init.DawCommandLegends.LookUpLegends (DawControlMessage.ImMcuDisarmAllTracks), DawControlMessage.ImMcuDisarmAllTracks), LedColourType.Black);

        }


    }
}
