/*
 * Builds the PRIRORA12 GUI page's data bindings as two parallel lists, plus a set of helper switch
 * functions. The first is a control group of paths under DataRoot.Prirora12Page, and the second is
 * a function group with exactly one entry per control, in the same order. The control side adds
 * every path for every strip and bus. The function side checks Prirora12PathRegularityConfig for
 * each feature and adds NoFunctionId or LedOnId where a feature is absent, so the two lists keep
 * the same length and order. The helper step builds real-to-switch and enum-to-switch functions
 * for the peak-hold and sends-post controls. State is limited to static readonly ids, names and
 * lookup tables.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui
{
    /// <summary>
    /// Fills in the GroupBuilder overrides for building control groups, function groups and helper
    /// functions; nothing here calls them.
    /// </summary>
    public class Prirora12DynamicGuiGroups : GroupBuilder
    {
        /// <summary>
        /// Used only to log, at Information level, that a build method has been entered.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(Prirora12DynamicGuiGroups), SourceLevels.Information);

        /// <summary>
        /// Public and static, so other code can name this control group without an instance; its
        /// regularity is Global and both indices are 0.
        /// </summary>
        public static readonly ControlGroupId DynamicPrirora12GuiControlGroupId = new ControlGroupId("Prirora12DynamicGuiControls", AssignerRegularity.Global, 0, 0);
        /// <summary>
        /// Function-group counterpart of the control group id; it uses Generic regularity rather
        /// than Global, with both indices 0.
        /// </summary>
        public static readonly FunctionGroupId DynamicPrirora12GuiFunctionGroupId = new FunctionGroupId("Prirora12DynamicGuiFunctions", AssignerRegularity.Generic, 0, 0);
        /// <summary>
        /// Display legends shared by every sends-post switch built in
        /// BuildAuxMasterSendsPostSwitches; the same array object is passed to each switch.
        /// </summary>
        private static readonly string[] s_sendsPostLegends = new[] {"Post", "Sends Post"};
        /// <summary>
        /// The two BusFeedPoint values the sends-post switch moves between: Sends first, then
        /// Matrix.
        /// </summary>
        private static readonly List<BusFeedPoint> s_sendsPostBusFeedPoints = new List<BusFeedPoint>() { BusFeedPoint.Sends, BusFeedPoint.Matrix };
        /// <summary>
        /// LED state for each feed point: the sends-post LED is On when the feed point is Sends and
        /// Off when it is Matrix.
        /// </summary>
        private static readonly Dictionary<BusFeedPoint, LedValueEventArgs> s_sendsPostLedValuesByBusFeedPoint = new Dictionary<BusFeedPoint, LedValueEventArgs>
            {{BusFeedPoint.Sends, LedValueEventArgs.On}, {BusFeedPoint.Matrix, LedValueEventArgs.Off}};
        /// <summary>
        /// The trailing dot lets control names be appended directly; for example, StartPath +
        /// "Settings.SampleRate" gives "DataRoot.Prirora12Page.Settings.SampleRate".
        /// </summary>
        private const string StartPath = "DataRoot.Prirora12Page.";
        /// <summary>
        /// Public so callers can match the pan function names that GetBusRoutingPanFunctionName and
        /// the strip pan slots produce. PanBalanceFunctionName is used by balance-panner
        /// regularities, and PanCentreFunctionName holds "PanLeftRight".
        /// </summary>
        public const string PanBalanceFunctionName = "PanBalance";
        public const string PanCentreFunctionName = "PanLeftRight";

        #region ControlGroup

        /// <summary>
        /// The order of AddControl calls here matters because BuildFunctionGroups adds one function
        /// per control in the same sequence. Inserting, removing or reordering a control here needs
        /// the matching change there, or every later control would line up with the wrong function.
        /// </summary>
        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildControlGroups called.");
            // ControlGroup containing controls
            var controlGroup = new ControlGroup(DynamicPrirora12GuiControlGroupId);
            // Paired with the IsPrirora12DspConnectedAndReady function, and OpenAppOnPRIRORA12Tab
            // with the page GUI toggler. The four view controls match the four view functions one
            // for one.
            controlGroup.AddControl(StartPath + "IsPrirora12DspConnected");
            controlGroup.AddControl(StartPath + "OpenAppOnPRIRORA12Tab");
            controlGroup.AddControl(StartPath + "ViewState.AnalogueInputsView");
            controlGroup.AddControl(StartPath + "ViewState.DigitalInputsView");
            controlGroup.AddControl(StartPath + "ViewState.PlaybackReturnsView");
            controlGroup.AddControl(StartPath + "ViewState.AuxMastersView");
            // Control indices run 0 to 2 while the matching functions use regular indices 1 to 3,
            // so UserKey[0] sits opposite UserKey regular 1 and UserKey[2] opposite regular 3.
            // Each key adds two entries, the key and then its assignment.
            for (int i = 0; i < 3; i++)
            {
                controlGroup.AddControl(StartPath + $"UserKeys.UserKey[{i}]");
                controlGroup.AddControl(StartPath + $"UserKeys.UserKeyAssignment[{i}]");
            }

            // Main Settings
            controlGroup.AddControl(StartPath + "Settings.SampleRate");
            // Twenty-three settings and button controls follow, in the same order as the functions
            // in BuildFunctionGroups. The Hpa and Hpb pairs line up with Monitor regulars 1 and 2
            // respectively.
            controlGroup.AddControl(StartPath + "Settings.IsClockSourceValid");
            controlGroup.AddControl(StartPath + "Settings.ClockSource");
            controlGroup.AddControl(StartPath + "Settings.LoopbackSource");
            controlGroup.AddControl(StartPath + "Settings.HpaUnbalancedWhenMono");
            controlGroup.AddControl(StartPath + "Settings.HpbUnbalancedWhenMono");
            controlGroup.AddControl(StartPath + "Settings.HpaStereo");
            controlGroup.AddControl(StartPath + "Settings.HpbStereo");
            controlGroup.AddControl(StartPath + "Settings.HpaGainMode");
            controlGroup.AddControl(StartPath + "Settings.HpbGainMode");
            // These three peak-hold controls line up with the NoPeakHold, HoldThreeSeconds and
            // HoldInfinite functions, which BuildHelperFunctions backs with real-to-switch
            // mappings.
            controlGroup.AddControl(StartPath + "Settings.NoPeakHold");
            controlGroup.AddControl(StartPath + "Settings.HoldThreeSeconds");
            controlGroup.AddControl(StartPath + "Settings.HoldInfinite");
            controlGroup.AddControl(StartPath + "IOModeButton");
            controlGroup.AddControl(StartPath + "SoloClearButton");
            controlGroup.AddControl(StartPath + "DimButton");
            controlGroup.AddControl(StartPath + "CutButton");
            controlGroup.AddControl(StartPath + "MonoButton");
            controlGroup.AddControl(StartPath + "PhaseInvertButton");
            controlGroup.AddControl(StartPath + "AltSpkEnableButton");
            controlGroup.AddControl(StartPath + "AltButton");
            controlGroup.AddControl(StartPath + "DimLevel");
            controlGroup.AddControl(StartPath + "AltSpkTrim");

            // ChannelStrips
            AddChannelStripControlsToGroup(controlGroup, AssignerRegularity.AnalogueInput);
            // Each regularity adds the same 35-control block per regular. The call order
            // AnalogueInput, PlaybackReturn, DigitalInput, DittoInput must match the order of the
            // AddChannelStripFunctionsToGroup calls.
            AddChannelStripControlsToGroup(controlGroup, AssignerRegularity.PlaybackReturn);
            AddChannelStripControlsToGroup(controlGroup, AssignerRegularity.DigitalInput);
            AddChannelStripControlsToGroup(controlGroup, AssignerRegularity.DittoInput);

            // MasterSections
            BuildMasterSectionControls(controlGroup);

            // Save/Load Group
            controlGroup.AddControl(StartPath + "SaveLoad.CurrentProfile");
            // The nine save/load controls line up with the nine Prirora12MixerSettings functions
            // at the end of BuildFunctionGroups.
            controlGroup.AddControl(StartPath + "SaveLoad.ProfileNameAndStatus");
            controlGroup.AddControl(StartPath + "SaveLoad.ErrorFeedback");
            controlGroup.AddControl(StartPath + "SaveLoad.SaveAsPath");
            controlGroup.AddControl(StartPath + "SaveLoad.LoadNewPath");
            controlGroup.AddControl(StartPath + "SaveLoad.NeedToSave");
            controlGroup.AddControl(StartPath + "SaveLoad.DefaultFileDialogPath");
            controlGroup.AddControl(StartPath + "SaveLoad.Save");
            controlGroup.AddControl(StartPath + "SaveLoad.Clear");
        }

        /// <summary>
        /// Adds 35 controls for every regular of the regularity, whether or not that regularity has
        /// the feature. The function side decides per feature whether to bind a real function or a
        /// placeholder, which keeps this method free of conditions.
        /// </summary>
        private void AddChannelStripControlsToGroup(ControlGroup parent, AssignerRegularity regularity)
        {
            // The path segment comes from the enum member's name, so renaming an
            // AssignerRegularity member changes every control path built for it.
            var regName = regularity.ToString();
            foreach (var regularIndex in AssignerRegularityHelper.AllRegulars(regularity))
            {
                // Paths use the index from ToIndex, while the function side uses regularIndex
                // directly. The two are converted here so each control path and its function refer
                // to the same strip.
                var i = AssignerRegularityHelper.ToIndex(regularity, regularIndex);
                // SourceValid, PathName and MeterSection are defined for all 4 types
                parent.AddControl(StartPath + $"{regName}[{i}].SourceValid");
                parent.AddControl(StartPath + $"{regName}[{i}].PathName");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.Meter");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.ClearOverloads");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.ClearAllOverloads");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.ClearPeakHolds");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.ClearAllPeakHolds");

                // AnalogueInput
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.DirectSwitch");
                // These four input-switch controls pair with PhantomPower, LineMode,
                // InstrumentMode and HPF, in that order.
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.PhantomPowerSwitch");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.MicLineInputToggleSwitch");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.InstrumentInputMode");
                parent.AddControl(StartPath + $"{regName}[{i}].MeterSection.HighPassFilterSwitch");

                // HPA
                parent.AddControl(StartPath + $"{regName}[{i}].HPA.PanOnOff");
                parent.AddControl(StartPath + $"{regName}[{i}].HPA.Pan");
                parent.AddControl(StartPath + $"{regName}[{i}].HPA.Mute");
                parent.AddControl(StartPath + $"{regName}[{i}].HPA.Gain");

                // HPB
                parent.AddControl(StartPath + $"{regName}[{i}].HPB.PanOnOff");
                parent.AddControl(StartPath + $"{regName}[{i}].HPB.Pan");
                parent.AddControl(StartPath + $"{regName}[{i}].HPB.Mute");
                parent.AddControl(StartPath + $"{regName}[{i}].HPB.Gain");

                // Line_3_4
                parent.AddControl(StartPath + $"{regName}[{i}].Line_3_4.PanOnOff");
                parent.AddControl(StartPath + $"{regName}[{i}].Line_3_4.Pan");
                parent.AddControl(StartPath + $"{regName}[{i}].Line_3_4.Mute");
                parent.AddControl(StartPath + $"{regName}[{i}].Line_3_4.Gain");
                // Line4Mute and Line4Gain pair with the Mute and Gain functions on the
                // MasterSection regular one above the minimum. The four controls before them use
                // the minimum regular itself.
                parent.AddControl(StartPath + $"{regName}[{i}].Line_3_4.Line4Mute");
                parent.AddControl(StartPath + $"{regName}[{i}].Line_3_4.Line4Gain");

                // Shared between the 4
                parent.AddControl(StartPath + $"{regName}[{i}].ScribbleStrip");
                parent.AddControl(StartPath + $"{regName}[{i}].Solo");
                parent.AddControl(StartPath + $"{regName}[{i}].Cut");
                parent.AddControl(StartPath + $"{regName}[{i}].Talkback");
                // These three controls take the three pan slots; with a balance panner only
                // MonoPan gets a real function, and LeftPan and RightPan get placeholders.
                parent.AddControl(StartPath + $"{regName}[{i}].LeftPan");
                parent.AddControl(StartPath + $"{regName}[{i}].RightPan");
                parent.AddControl(StartPath + $"{regName}[{i}].MonoPan");
                parent.AddControl(StartPath + $"{regName}[{i}].Fader");
                parent.AddControl(StartPath + $"{regName}[{i}].Stereo");
            }
        }

        /// <summary>
        /// Adds 15 controls per regular of every PRIRORA12 bus regularity, nested under
        /// MasterSection, in the same order BuildMasterSectionFunctions adds its 15 functions.
        /// </summary>
        private void BuildMasterSectionControls(ControlGroup parent)
        {
            foreach (var regularity in ControlRoomConstants.AllPrirora12BusRegularities)
            {
                var regName = regularity.ToString();
                foreach (var regularIndex in AssignerRegularityHelper.AllRegulars(regularity))
                {
                    var i = AssignerRegularityHelper.ToIndex(regularity, regularIndex);
                    // For example, bus regularity name R at index i gives
                    // "DataRoot.Prirora12Page.MasterSection.R[i].SourceValid".
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].SourceValid");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].PathName");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].Meter");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].ClearOverloads");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].ClearAllOverloads");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].ClearPeakHolds");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].ClearAllPeakHolds");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].SendsPost");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].Follow");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].AFL");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].Cut");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].Mono");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].Fader");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].ScribbleStrip");
                    parent.AddControl(StartPath + $"MasterSection.{regName}[{i}].Stereo");
                }
            }
        }
        #endregion

        #region FunctionGroup

        /// <summary>
        /// Mirrors BuildControlGroups entry for entry. Each AddFunction call here stands opposite
        /// the control at the same position, so changes must be made in both methods together.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildFunctionGroups called.");

            // FunctionGroup containing functions that are related together but don't have a parent-child relationship
            var functionGroup = new FunctionGroup(DynamicPrirora12GuiFunctionGroupId);

            // Takes the place of the IsPrirora12DspConnected control.
            functionGroup.AddFunction("IsPrirora12DspConnectedAndReady", AssignerRegularity.Prirora12Device, 1, 0);
            // Fills the slot of the OpenAppOnPRIRORA12Tab control.
            functionGroup.AddFunction("Select PRIRORA12 Page GUI Toggler", AssignerRegularity.GuiPage, 0, 0);
            functionGroup.AddFunction("AnalogueInputsView");
            functionGroup.AddFunction("DigitalInputsView");
            functionGroup.AddFunction("PlaybackReturnsView");
            functionGroup.AddFunction("AuxMastersView");
            // Runs from 1 to 3, not 0 to 2, because these functions take regular indices while the
            // matching controls use 0-based paths.
            for (int i = 1; i <= 3; i++)
            {
                functionGroup.AddFunction("UserKey", AssignerRegularity.Prirora12Device, 1, i);
                functionGroup.AddFunction("UserKeyAssignment", AssignerRegularity.Prirora12Device, 1, i);
            }

            // Main Settings
            functionGroup.AddFunction("Prirora12AudioDevice.SampleRate", AssignerRegularity.Prirora12Device, 1, 0);
            functionGroup.AddFunction("Prirora12AudioDevice.IsClockSourceValid", AssignerRegularity.Prirora12Device, 1, 0);
            functionGroup.AddFunction("Prirora12AudioDevice.ClockSources", AssignerRegularity.Prirora12Device, 1, 0);
            functionGroup.AddFunction("LoopbackSource", AssignerRegularity.Prirora12Device, 1, 0);
            functionGroup.AddFunction("UnbalancedOutput", AssignerRegularity.Monitor, 1, 0);  // HPA
            functionGroup.AddFunction("UnbalancedOutput", AssignerRegularity.Monitor, 2, 0);  // HPB
            functionGroup.AddFunction("BehaveAsFormatted", AssignerRegularity.Monitor, 1, 0);  //HPA
            functionGroup.AddFunction("BehaveAsFormatted", AssignerRegularity.Monitor, 2, 0);  //HPB
            functionGroup.AddFunction("HeadphoneGainMode", AssignerRegularity.Monitor, 1, 0);  //HPA
            functionGroup.AddFunction("HeadphoneGainMode", AssignerRegularity.Monitor, 2, 0);  //HPB
            // These names match the FunctionIds that BuildHelperFunctions turns into switches over
            // the peak-hold duration.
            functionGroup.AddFunction("NoPeakHold");
            functionGroup.AddFunction("HoldThreeSeconds");
            functionGroup.AddFunction("HoldInfinite");
            functionGroup.AddFunction("IOMode", AssignerRegularity.Prirora12Device, 1, 0);
            functionGroup.AddFunction("SoloClear", AssignerRegularity.SoloSystem, 1, 0);
            functionGroup.AddFunction("Dim", AssignerRegularity.MonitorControl, 1, 0);
            functionGroup.AddFunction("Cut", AssignerRegularity.MonitorControl, 1, 0);
            functionGroup.AddFunction("MonoSum", AssignerRegularity.MonitorControl, 1, 0);
            functionGroup.AddFunction("PhaseLeft", AssignerRegularity.MonitorControl, 1, 0);
            // UseAsAltSpeaker and AltTrimLevel target MasterSection regular 3, while Dim, Cut,
            // MonoSum, PhaseLeft, FeedAltOutput and DimLevel target MonitorControl regular 1.
            functionGroup.AddFunction("UseAsAltSpeaker", AssignerRegularity.MasterSection, 3, 0);
            functionGroup.AddFunction("FeedAltOutput", AssignerRegularity.MonitorControl, 1, 0);
            functionGroup.AddFunction("DimLevel", AssignerRegularity.MonitorControl, 1, 0);
            functionGroup.AddFunction("AltTrimLevel", AssignerRegularity.MasterSection, 3, 0);

            // ChannelStrips
            AddChannelStripFunctionsToGroup(functionGroup, AssignerRegularity.AnalogueInput);
            // Same regularity order as the AddChannelStripControlsToGroup calls, so each strip's
            // functions follow the control block built for that strip.
            AddChannelStripFunctionsToGroup(functionGroup, AssignerRegularity.PlaybackReturn);
            AddChannelStripFunctionsToGroup(functionGroup, AssignerRegularity.DigitalInput);
            AddChannelStripFunctionsToGroup(functionGroup, AssignerRegularity.DittoInput);

            // MasterSections
            BuildMasterSectionFunctions(functionGroup);

            // Save/Load Group
            functionGroup.AddFunction("Prirora12MixerSettings.CurrentProfile");
            // Save/load functions carry no regularity arguments and pair with the SaveLoad
            // controls in order.
            functionGroup.AddFunction("Prirora12MixerSettings.ProfileNameAndStatus");
            functionGroup.AddFunction("Prirora12MixerSettings.ErrorFeedback");
            functionGroup.AddFunction("Prirora12MixerSettings.SaveAsPath");
            functionGroup.AddFunction("Prirora12MixerSettings.LoadNewPath");
            functionGroup.AddFunction("Prirora12MixerSettings.NeedToSave");
            functionGroup.AddFunction("Prirora12MixerSettings.DefaultFileDialogPath");
            functionGroup.AddFunction("Prirora12MixerSettings.Save");
            functionGroup.AddFunction("Prirora12MixerSettings.Clear");
        }

        /// <summary>
        /// For each regular, adds one function or placeholder per control that
        /// AddChannelStripControlsToGroup adds. Every if/else adds the same number of entries on
        /// both sides (1, 1, 5, 1, 4, 4 per Monitor regular, 6, then single slots and a 3-slot pan
        /// block), so later entries keep their positions whatever features the regularity has.
        /// </summary>
        private void AddChannelStripFunctionsToGroup(FunctionGroup parent, AssignerRegularity regularity)
        {
            // ChannelStrips
            foreach (var regularIndex in AssignerRegularityHelper.AllRegulars(regularity))
            {
                // An analogue input or playback return has a source valid indication.
                // A digital input is always valid as long as the card is present, but this doesn't actually indicate
                // that the user has software enabled digital input capture anyway.
                // Ditto is always valid - here for completeness
                if (Prirora12PathRegularityConfig.HasSourceValid(regularity))
                {
                    // Takes the SourceValid control slot for this strip.
                    parent.AddFunction("SourceValid", regularity, regularIndex);
                }
                else
                {
                    // Unlike the other missing features here, a strip without SourceValid gets
                    // LedOnId rather than NoFunctionId. The master-section method uses
                    // NoFunctionId for the same case.
                    parent.AddFunction(LedOnId);
                }

                if (Prirora12PathRegularityConfig.HasPathName(regularity))
                {
                    parent.AddFunction("PathName", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }
                // Five entries for the five meter controls. The clear-all functions take no
                // regularity, so every strip binds to the same Prirora12.ClearAllOverloads and
                // Prirora12.ClearAllPeaks.
                if (Prirora12PathRegularityConfig.HasMeter(regularity))
                {
                    parent.AddFunction("FormattedMeter", regularity, regularIndex);
                    parent.AddFunction("ClearOverloads", regularity, regularIndex);
                    parent.AddFunction("Prirora12.ClearAllOverloads");
                    parent.AddFunction("ClearPeaks", regularity, regularIndex);
                    parent.AddFunction("Prirora12.ClearAllPeaks");
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                }

                // DirectSwitch (Analogue, Playback, Digital inputs only)
                // Incorporates direct outputs for normal inputs, and disable/enable for digital inputs.
                if (Prirora12PathRegularityConfig.HasDirectRouting(regularity))
                {
                    parent.AddFunction("DirectFeed", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }

                // Four input switches for the PhantomPower, MicLine, InstrumentMode and
                // HighPassFilter control slots, or four placeholders.
                if (Prirora12PathRegularityConfig.HasInputSwitches(regularity))
                {
                    parent.AddFunction("PhantomPower", regularity, regularIndex);
                    parent.AddFunction("LineMode", regularity, regularIndex);
                    parent.AddFunction("InstrumentMode", regularity, regularIndex);
                    parent.AddFunction("HPF", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                }

                // Adds four entries per Monitor regular, which fill the HPA then HPB control
                // blocks. The Monitor regular is passed as the extra index so each strip gets a
                // separate crosspoint per monitor output.
                foreach (var otherRegulars in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Monitor))
                {
                    if (Prirora12PathRegularityConfig.HasBusRouting(regularity))
                    {
                        var regularName = AssignerRegularity.Monitor.ToString();
                        var panName = GetBusRoutingPanFunctionName(regularity);
                        // Names combine the regularity name with a suffix. For example, a
                        // balance-panner strip gets "MonitorPanBalance" and others get
                        // "MonitorPanLeftRight", alongside "MonitorUseCrosspointPan",
                        // "MonitorMute" and "MonitorGain".
                        parent.AddFunction($"{regularName}UseCrosspointPan", regularity, regularIndex, otherRegulars);
                        parent.AddFunction($"{regularName}{panName}", regularity, regularIndex, otherRegulars);
                        parent.AddFunction($"{regularName}Mute", regularity, regularIndex, otherRegulars);
                        parent.AddFunction($"{regularName}Gain", regularity, regularIndex, otherRegulars);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                    }
                }

                // Six entries for the Line_3_4 control block: the pan on/off, pan, mute and gain
                // for the lowest MasterSection regular, then mute and gain for the next one.
                if (Prirora12PathRegularityConfig.HasBusRouting(regularity))
                {
                    var regName100 = AssignerRegularity.MasterSection.ToString();
                    // The lowest MasterSection regular is used, so if Min returns n, the Line4
                    // mute and gain go to regular n + 1.
                    var regIndex100 = AssignerRegularityHelper.Min(AssignerRegularity.MasterSection);
                    var panName = GetBusRoutingPanFunctionName(regularity);
                    parent.AddFunction($"{regName100}UseCrosspointPan", regularity, regularIndex, regIndex100);
                    parent.AddFunction($"{regName100}{panName}", regularity, regularIndex, regIndex100);
                    parent.AddFunction($"{regName100}Mute", regularity, regularIndex, regIndex100);
                    parent.AddFunction($"{regName100}Gain", regularity, regularIndex, regIndex100);
                    parent.AddFunction($"{regName100}Mute", regularity, regularIndex, regIndex100 + 1);
                    parent.AddFunction($"{regName100}Gain", regularity, regularIndex, regIndex100 + 1);
                }
                else
                {
                    // Six placeholders, matching the six entries of the bus-routing branch so the
                    // scribble-strip slot stays in place.
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                }

                // ScribbleStrip
                if (Prirora12PathRegularityConfig.HasScribbleStrip(regularity))
                {
                    parent.AddFunction("ScribbleStrip", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }

                // Solo button
                if (Prirora12PathRegularityConfig.HasSolo(regularity))
                {
                    parent.AddFunction("Solo", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }
                // Cut button
                if (Prirora12PathRegularityConfig.HasCut(regularity))
                {
                    parent.AddFunction("Cut", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }

                // Talkback
                if (Prirora12PathRegularityConfig.HasTalkback(regularity))
                {
                    // Every strip that has talkback binds the same function, PlaybackReturn
                    // regular 1, rather than one indexed by its own regularity and regular.
                    parent.AddFunction("Talkback", AssignerRegularity.PlaybackReturn, 1, 0);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }

                // LeftPan to HPB Pan range
                if (Prirora12PathRegularityConfig.HasPanning(regularity))
                {
                    // A balance panner fills only the third pan slot, the MonoPan control, and
                    // leaves LeftPan and RightPan with placeholders.
                    if (Prirora12PathRegularityConfig.UsesBalancePanner(regularity))
                    {
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(PanBalanceFunctionName, regularity, regularIndex);
                    }
                    else
                    {
                        // Left, right and centre legs fill the LeftPan, RightPan and MonoPan slots
                        // in that order.
                        parent.AddFunction("PanLeftLegLeftRight", regularity, regularIndex);
                        parent.AddFunction("PanRightLegLeftRight", regularity, regularIndex);
                        parent.AddFunction("PanCentreLegLeftRight", regularity, regularIndex);
                    }
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                    parent.AddFunction(NoFunctionId);
                }

                // Fader
                parent.AddFunction("FaderGain", regularity, regularIndex);

                // Stereo
                if (Prirora12PathRegularityConfig.HasStereoLinking(regularity))
                {
                    // Stereo is the last of the 35 per-strip entries, after FaderGain, which every
                    // strip gets unconditionally.
                    parent.AddFunction("Stereo", regularity, regularIndex);
                }
                else
                {
                    parent.AddFunction(NoFunctionId);
                }
            }
        }

        /// <summary>
        /// Picks the pan suffix for bus-routing function names: "PanBalance" when the regularity
        /// uses a balance panner, otherwise "PanLeftRight". Public so other code can build the same
        /// names.
        /// </summary>
        public static string GetBusRoutingPanFunctionName(AssignerRegularity regularity)
        {
            return Prirora12PathRegularityConfig.UsesBalancePanner(regularity) ? PanBalanceFunctionName : PanCentreFunctionName;
        }

        /// <summary>
        /// For each regular of every PRIRORA12 bus regularity, adds 15 entries that line up with
        /// BuildMasterSectionControls. Each absent feature is filled by NoFunctionId so positions
        /// stay fixed.
        /// </summary>
        private void BuildMasterSectionFunctions(FunctionGroup parent)
        {
            // MasterSections
            foreach (var regularity in ControlRoomConstants.AllPrirora12BusRegularities)
            {
                foreach (var regularIndex in AssignerRegularityHelper.AllRegulars(regularity))
                {
                    // A Mix Bus or Aux has a source valid indication.
                    if (Prirora12PathRegularityConfig.HasSourceValid(regularity))
                    {
                        parent.AddFunction("SourceValid", regularity, regularIndex);
                    }
                    else
                    {
                        // Master sections fall back to NoFunctionId for source valid, whereas
                        // channel strips fall back to LedOnId.
                        parent.AddFunction(NoFunctionId);
                    }

                    if (Prirora12PathRegularityConfig.HasPathName(regularity))
                    {
                        parent.AddFunction("PathName", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }
                    if (Prirora12PathRegularityConfig.HasMeter(regularity))
                    {
                        parent.AddFunction("FormattedMeter", regularity, regularIndex);
                        parent.AddFunction("ClearOverloads", regularity, regularIndex);
                        parent.AddFunction("Prirora12.ClearAllOverloads");
                        parent.AddFunction("ClearPeaks", regularity, regularIndex);
                        // Same five meter slots as on channel strips; the clear-all functions are
                        // shared by every bus.
                        parent.AddFunction("Prirora12.ClearAllPeaks");
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                        parent.AddFunction(NoFunctionId);
                    }

                    // SendsPost
                    if (Prirora12PathRegularityConfig.HasSendsPost(regularity))
                    {
                        // SendsPost is the function name the helper switches in
                        // BuildAuxMasterSendsPostSwitches are built under, for aux bus
                        // regularities.
                        parent.AddFunction("SendsPost", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                    // Follow
                    if (Prirora12PathRegularityConfig.HasFollow(regularity))
                    {
                        parent.AddFunction("FollowMainMix", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                    // AFL
                    if (Prirora12PathRegularityConfig.HasAfl(regularity))
                    {
                        // The AFL control slot binds to the Solo function of this bus.
                        parent.AddFunction("Solo", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                    // Cut button
                    if (Prirora12PathRegularityConfig.HasCut(regularity))
                    {
                        parent.AddFunction("Cut", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                    // Mono
                    if (Prirora12PathRegularityConfig.HasMono(regularity))
                    {
                        parent.AddFunction("MonoOutput", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                    // Fader
                    // All master sections have faders
                    parent.AddFunction("FaderGain", regularity, regularIndex);

                    // ScribbleStrip
                    if (Prirora12PathRegularityConfig.HasScribbleStrip(regularity))
                    {
                        // FaderGain above is added unconditionally, so scribble strip is the
                        // fourteenth of the 15 slots.
                        parent.AddFunction("ScribbleStrip", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                    // Stereo
                    if (Prirora12PathRegularityConfig.HasStereoLinking(regularity))
                    {
                        parent.AddFunction("Stereo", regularity, regularIndex);
                    }
                    else
                    {
                        parent.AddFunction(NoFunctionId);
                    }

                }

            }
        }

        /// <summary>
        /// Builds switch-style functions that the function-group entries refer to by name: first
        /// the aux sends-post switches, then the three peak-hold switches.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            BuildAuxMasterSendsPostSwitches();

            //Meter Peak Hold Level Selector
            var functionGroup = new FunctionId("Prirora12MeterPeakHoldDuration", AssignerRegularity.Generic, 0, 0);
            // Each RealToSwitch ties a named switch to a value of the shared
            // Prirora12MeterPeakHoldDuration function, with two legends. For example, the switch
            // labelled "3s" maps to the value 3.0.
            new RealToSwitch(functionGroup, new FunctionId("NoPeakHold", AssignerRegularity.Generic, 0, 0), new[] {"Off", "Hold Off"}, 0.0);
            new RealToSwitch(functionGroup, new FunctionId("HoldThreeSeconds", AssignerRegularity.Generic, 0, 0), new[] {"3s", "Hold 3s"}, 3.0);
            // The infinite-hold switch maps to 1e12 rather than to a special marker, so it is an
            // ordinary, very large duration value.
            new RealToSwitch(functionGroup, new FunctionId("HoldInfinite", AssignerRegularity.Generic, 0, 0), new[] {"Inf", "Hold Infinite"}, 1e12);
        }

        /// <summary>
        /// For every regular of every PRIRORA12 aux bus regularity, builds one SendsPost switch
        /// over that bus's DefaultRouteFeed enum function.
        /// </summary>
        private static void BuildAuxMasterSendsPostSwitches()
        {
            foreach (var auxRegularity in ControlRoomConstants.Prirora12AuxBusRegularities)
            {
                foreach (var auxRegularIndex in AssignerRegularityHelper.AllRegulars(auxRegularity))
                {
                    // The switch chooses between the two feed points in s_sendsPostBusFeedPoints,
                    // shows the "Post"/"Sends Post" legends, and lights its LED only for Sends.
                    // All the static tables are shared by every switch built here.
                    new EnumToSwitch<BusFeedPoint>("DefaultRouteFeed", auxRegularity, auxRegularIndex, 0, "SendsPost", s_sendsPostLegends, s_sendsPostBusFeedPoints, s_sendsPostLedValuesByBusFeedPoint);
                }
            }
        }
        #endregion
    }
}
