/*
 * Registers the centre section's miscellaneous DAW functions and its window-select functions, each
 * as an assigner function keyed by a name string plus the regularity and regular values the caller
 * passes in. Both methods follow the same path: get legends for a DAW control message, build a
 * switch, LED or label function bound to that message, then hand it to StoreAssignerFunction with
 * an LED colour. Some legends come from lookups made at call time and others from the class's
 * static legend fields. Two foot functions are also entered in the shared transport register, and
 * the edit and mix window functions are combined into a toggle after both exist.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock
        : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// The timecode and the centre labels are text the DAW sends.
        /// </summary>
        private const DisplayAs DefaultTimecodeDisplayForm = DisplayAs.DisplayAsString;
        /// <summary>
        /// Used only by the eight CsLabel functions below, and kept apart from the timecode form so
        /// either can change without the other.
        /// </summary>
        private const DisplayAs DefaultCentreLabelDisplayForm = DisplayAs.DisplayAsString;

        /// <summary>
        /// Builds and stores every miscellaneous function for one regularity/regular pair. Every
        /// FunctionId gets the same two values, so the functions made by one call differ only by
        /// their name string.
        /// </summary>
        private void CreateMiscFunctions(AssignerRegularity regularity, int regular)
        {
            // Each lookup uses the same DawControlMessage the function is later bound to, so the
            // text shown on a control stays matched to the command it sends. Functions without a
            // lookup here use the class's static legend fields instead.
            IReadOnlyList<string> stopPlayLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FootSwitchCtr_StopPlay);
            IReadOnlyList<string> userALegends = DawCommandLegends.LookUpLegends(DawControlMessage.FootSwitchCtr_UserA);
            IReadOnlyList<string> userBLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FootSwitchCtr_UserB);
            IReadOnlyList<string> recordLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FootSwitchCtr_Record);
            IReadOnlyList<string> toStartLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_To_Start);
            IReadOnlyList<string> toEndLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_To_End);
            IReadOnlyList<string> prevLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_Prev);
            IReadOnlyList<string> nextLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_Next);
            IReadOnlyList<string> lpPrevLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_LpPrev);
            IReadOnlyList<string> lpNextLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_LpNext);
            IReadOnlyList<string> resetMarkerLegends = DawCommandLegends.LookUpLegends(DawControlMessage.Marker_Reset_Marker_to_start);
            IReadOnlyList<string> recordReadyLegends = DawCommandLegends.LookUpLegends(DawControlMessage.RecordReady);
            IReadOnlyList<string> readoutLegends = DawCommandLegends.LookUpLegends(DawControlMessage.ExternalMeterReadout);

            // DawOffline uses the LED-only function type rather than the switch-and-LED type used
            // for the keys, and it takes no LED colour.
            StoreAssignerFunction(new LedDawAssignerFunction(new FunctionId("DawOffline", regularity, regular), s_dawOfflineLegends, DawControlMessage.DAW_Offline), LedColourType.None);

            // The channel and bank up/down keys, including the X2, X3 and X4 variants, are the
            // only functions in this file stored with a red LED colour. Every other function gets
            // LedColourType.None.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ChanDown", regularity, regular), s_chanDownLegends, DawControlMessage.FootSwitchCtr_ChanDown), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ChanUp", regularity, regular), s_chanUpLegends, DawControlMessage.FootSwitchCtr_ChanUp), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankDown", regularity, regular), s_bankDownLegends, DawControlMessage.FootSwitchCtr_BankDown), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankUp", regularity, regular), s_bankUpLegends, DawControlMessage.FootSwitchCtr_BankUp), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankDownX2", regularity, regular), s_bankDown2Legends, DawControlMessage.FootSwitchCtr_BankDown2), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankUpX2", regularity, regular), s_bankUp2Legends, DawControlMessage.FootSwitchCtr_BankUp2), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankDownX3", regularity, regular), s_bankDown3Legends, DawControlMessage.FootSwitchCtr_BankDown3), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankUpX3", regularity, regular), s_bankUp3Legends, DawControlMessage.FootSwitchCtr_BankUp3), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankDownX4", regularity, regular), s_bankDown4Legends, DawControlMessage.FootSwitchCtr_BankDown4), LedColourType.Red);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("BankUpX4", regularity, regular), s_bankUp4Legends, DawControlMessage.FootSwitchCtr_BankUp4), LedColourType.Red);

            // These are the marker navigation keys. Fill is the only one of them that takes its
            // legends from a static field rather than a lookup.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ToStart", regularity, regular), toStartLegends, DawControlMessage.Marker_To_Start), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ToEnd", regularity, regular), toEndLegends, DawControlMessage.Marker_To_End), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("Fill", regularity, regular), s_fillLegends, DawControlMessage.Fill_Marker), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("Prev", regularity, regular), prevLegends, DawControlMessage.Marker_Prev), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("Next", regularity, regular), nextLegends, DawControlMessage.Marker_Next), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("LpPrev", regularity, regular), lpPrevLegends, DawControlMessage.Marker_LpPrev), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("LpNext", regularity, regular), lpNextLegends, DawControlMessage.Marker_LpNext), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ResetMarker", regularity, regular), resetMarkerLegends, DawControlMessage.Marker_Reset_Marker_to_start), LedColourType.None);

            // Stop/play is held in a local so that its Id can be registered after the function is
            // stored. The braces only group those two steps.
            SwitchLedDawAssignerFunction stopPlay = new SwitchLedDawAssignerFunction(new FunctionId("FootStopPlay", regularity, regular), stopPlayLegends, DawControlMessage.FootSwitchCtr_StopPlay);
            {
                StoreAssignerFunction(stopPlay, LedColourType.None);

                // Entering the Id in the shared transport register marks this foot key as a
                // transport function for whatever consults that register. Without this call the
                // register would not include it.
                DawTransportFunctionsRegister.Instance.RegisterTransportFunctionId(stopPlay.Id);
            }

            SwitchLedDawAssignerFunction record = new SwitchLedDawAssignerFunction(new FunctionId("FootRec", regularity, regular), recordLegends, DawControlMessage.FootSwitchCtr_Record);
            {
                StoreAssignerFunction(record, LedColourType.None);

                // Record gets the same store-then-register treatment as stop/play. The user A and
                // B foot keys below are stored but not registered.
                DawTransportFunctionsRegister.Instance.RegisterTransportFunctionId(record.Id);
            }
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("FootUserA", regularity, regular), userALegends, DawControlMessage.FootSwitchCtr_UserA), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("FootUserB", regularity, regular), userBLegends, DawControlMessage.FootSwitchCtr_UserB), LedColourType.None);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("RecReady", regularity, regular), recordReadyLegends, DawControlMessage.RecordReady), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("MeterReadout", regularity, regular), readoutLegends, DawControlMessage.ExternalMeterReadout), LedColourType.None);

            // Timecode and TimecodeRaw share the timecode legends, the value 16, the string
            // display form and the false flag. They differ only in the DAW message they are bound
            // to.
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("Timecode", regularity, regular), s_timecodeLegends, DawControlMessage.DAW_Timecode, 16, DefaultTimecodeDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("TimecodeRaw", regularity, regular), s_timecodeLegends, DawControlMessage.DAW_TimecodeRaw, 16, DefaultTimecodeDisplayForm, false), LedColourType.None);
            // The eight centre labels are built alike, each with the value 10 and the shared
            // centre label legends. They are bound one-to-one to CentreLabelDisplay1 through
            // CentreLabelDisplay8.
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel1", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay1, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel2", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay2, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel3", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay3, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel4", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay4, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel5", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay5, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel6", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay6, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel7", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay7, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);
            StoreAssignerFunction(new LabelDawAssignerFunction(new FunctionId("CsLabel8", regularity, regular), s_centreLabelLegends, DawControlMessage.CentreLabelDisplay8, 10, DefaultCentreLabelDisplayForm, false), LedColourType.None);

            // RudeSolo is the second LED-only function and is driven by the RudeSoloed message.
            // The parameter group left and right keys that follow use the switch-and-LED type.
            StoreAssignerFunction(new LedDawAssignerFunction(new FunctionId("RudeSolo", regularity, regular), s_rudeSoloLegends, DawControlMessage.RudeSoloed), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ParameterGroupLeft", regularity, regular), s_parameterGroupLeftLegends, DawControlMessage.ParameterGroupLeft), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ParameterGroupRight", regularity, regular), s_parameterGroupRightLegends, DawControlMessage.ParameterGroupRight), LedColourType.None);
        }

        /// <summary>
        /// Builds the window-select keys for one regularity/regular pair, then builds a toggle over
        /// the edit and mix windows.
        /// </summary>
        private void CreateHuiWindowSelectFunctions(AssignerRegularity regularity, int regular)
        {
            IReadOnlyList<string> transportWindowLegends = DawCommandLegends.LookUpLegends(DawControlMessage.WindowSelectTransport);
            IReadOnlyList<string> editWindowLegends = DawCommandLegends.LookUpLegends(DawControlMessage.WindowSelectEdit);
            IReadOnlyList<string> mixWindowLegends = DawCommandLegends.LookUpLegends(DawControlMessage.WindowSelectMix);
            IReadOnlyList<string> altWindowLegends = DawCommandLegends.LookUpLegends(DawControlMessage.WindowSelectAlt);
            IReadOnlyList<string> memWindowLegends = DawCommandLegends.LookUpLegends(DawControlMessage.WindowSelectMem);
            IReadOnlyList<string> statusWindowLegends = DawCommandLegends.LookUpLegends(DawControlMessage.StatusWindow);
            // The toggle is not built from a DawControlMessage lookup, so its three legends are
            // written out here.
            string[] toggleWindowLegends = new[] { "EdMx", "EDIT/MIX", "EDIT/MIX ALTERNATE" };

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("TransportWindow", regularity, regular), transportWindowLegends, DawControlMessage.WindowSelectTransport), LedColourType.None);

            // Edit and mix are assigned inside the StoreAssignerFunction call and kept in locals
            // because the toggle below needs their Ids again. The other window functions are only
            // stored.
            SwitchLedDawAssignerFunction editWindow;
            StoreAssignerFunction(editWindow = new SwitchLedDawAssignerFunction(new FunctionId("EditWindow", regularity, regular), editWindowLegends, DawControlMessage.WindowSelectEdit), LedColourType.None);

            SwitchLedDawAssignerFunction mixWindow;
            StoreAssignerFunction(mixWindow = new SwitchLedDawAssignerFunction(new FunctionId("MixWindow", regularity, regular), mixWindowLegends, DawControlMessage.WindowSelectMix), LedColourType.None);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AltWindow", regularity, regular), altWindowLegends, DawControlMessage.WindowSelectAlt), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("MemWindow", regularity, regular), memWindowLegends, DawControlMessage.WindowSelectMem), LedColourType.None);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("StatusWindow", regularity, regular), statusWindowLegends, DawControlMessage.StatusWindow), LedColourType.None);

            // The toggle is built last, so both window functions already exist. It takes the mix
            // and edit Ids as its first two arguments and its own FunctionId from the same
            // regularity and regular values. The edit Id is passed again as a further argument.
            new TwoToOneSwitch(new NetworkFunctionId(mixWindow.Id), new NetworkFunctionId(editWindow.Id), new FunctionId("ToggleEditMixWindow", regularity, regular), new NetworkFunctionId(editWindow.Id), toggleWindowLegends);
        }
    }
}
