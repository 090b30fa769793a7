/*
 * Answers fixed yes-or-no and count questions about which feature set the running build has, as
 * static read-only properties on one static class that callers query directly. Each property is a
 * get-only auto-property, so its value comes from its initializer or the type default, and nothing
 * in the class changes it afterwards. Properties without an initializer read false, or 0 for the
 * one count. Among the family flags only the control-room core one is true, and the few other true
 * values turn on specific features and display styles. The one computed property is derived from
 * the break-point count, so the two always agree.
 */
using System;

namespace Options {

    /// <summary>
    /// Questions that common library consumers need answering
    /// </summary>
    public static class Options {

        /// <summary>
        /// The Is...Family flags name the product family of this build; this one has no initializer
        /// and reads false, as do all family flags except IsControlRoomCoreFamily, so exactly one
        /// family answers true here.
        /// </summary>
        public static bool IsBroadcastFamily {
            get;
        }


        public static bool IsLiveFamily {
            get;
        }


        public static bool IsDanteControllerFamily {
            get;
        }


        public static bool IsNetworkIoUpdaterFamily {
            get;
        }


        public static bool IsXlDeskFirmwareUpdaterFamily {
            get;
        }


        public static bool IsExercisesFamily {
            get;
        }


        public static bool IsGroupSnoopFamily {
            get;
        }


        public static bool IsDanteDotNetTestFamily {
            get;
        }


        public static bool IsDanteUpdateTestFamily {
            get;
        }


        /// <summary>
        /// This is the only family flag initialised to true. Moving the "= true" to another family
        /// flag changes the reported family, and nothing in the class prevents two family flags
        /// from being true if another initializer is added.
        /// </summary>
        public static bool IsControlRoomCoreFamily {
            get;
        } = true;


        /// <summary>
        /// From here on, the Uses, Has, Supports and similar flags describe individual
        /// capabilities. Each one defaults to false, so a capability is off unless its property
        /// carries an "= true" initializer.
        /// </summary>
        public static bool AlwaysShowKeyboardOnMainScreen {
            get;
        }


        public static bool UsesMouseVanishOnIdle {
            get;
        }


        public static bool UsesLiveDsp {
            get;
        }


        public static bool UsesBroadcastDsp {
            get;
        }


        public static bool HasDeactivatablePathDsp {
            get;
        }


        public static bool HasDryPaths {
            get;
        }


        public static bool HasMixMinusPaths {
            get;
        }


        public static bool HasTrackBusPaths {
            get;
        }


        public static bool HasTalkbackPaths {
            get;
        }


        public static bool HasIdentPaths {
            get;
        }


        public static bool HasTonePaths {
            get;
        }


        public static bool HasTalkbackInject {
            get;
        }


        public static bool HasPathAutoMix {
            get;
        }


        public static bool HasMuteSafe {
            get;
        }


        public static bool HasNestedVcas {
            get;
        }


        public static bool HasSoloBussesAndChans {
            get;
        }


        public static bool HasAflPflBusPaths {
            get;
        }


        public static bool HasPathInsertMeters {
            get;
        }


        /// <summary>
        /// Like most capability flags here, this one has no initializer and reads false, so the
        /// collating and sorting behaviour its name describes is reported as off.
        /// </summary>
        public static bool CollatesAndSortsPathFlowDspWrites {
            get;
        }


        public static bool HasChannelPathInputReorder {
            get;
        }


        public static bool HasFormatAwareInputTrim {
            get;
        }


        public static bool HasFaderGroupingServoModeOption {
            get;
        }


        public static bool HasGroupLockoutOption {
            get;
        }


        public static bool HasVcaGroupAutoNullOption {
            get;
        }


        public static bool HasAdditiveFaderGroupModeOption {
            get;
        }


        public static bool HasMatrices {
            get;
        }


        public static bool HasScreenQuery {
            get;
        }


        public static bool HasFunctionPanelGroupEncoderPressLabels {
            get;
        }


        public static bool HasBackstopPfl {
            get;
        }


        /// <summary>
        /// The redundancy and lock-status flags from here through SupportsMadiLockStatus all read
        /// false, so every one of those questions answers no in this configuration.
        /// </summary>
        public static bool SupportsRedundantDsp {
            get;
        }


        public static bool SupportsBackupAudioServer {
            get;
        }


        public static bool SupportsRedundantNetworksForDsp {
            get;
        }


        public static bool SupportsRedundantBlacklight {
            get;
        }


        public static bool SupportsRedundantMadi {
            get;
        }


        public static bool SupportsBlacklightLockStatus {
            get;
        }


        public static bool SupportsMadiLockStatus {
            get;
        }


        public static bool HasMonitorSection {
            get;
        }


        public static bool HasStudioMonitors {
            get;
        }


        public static bool HasSoloInPlace {
            get;
        }


        public static bool SoloInPlaceFlashes {
            get;
        }


        public static bool HasSoloPriority {
            get;
        }


        public static bool IsMeterBallisticAttackRateInstant {
            get;
        }


        public static bool MuteLocksProcessingOrder {
            get;
        }


        public static bool HasKvmCard {
            get;
        }


        public static bool Has020SoundCard {
            get;
        }


        public static bool Has120SoundCard {
            get;
        }


        public static bool HasD124Cards {
            get;
        }


        public static bool HasDanteBrooklynOnSoundCard {
            get;
        }


        public static bool CanConfigureDanteHcClockingOverBlacklight {
            get;
        }


        /// <summary>
        /// Surface hibernation is one of the few capabilities turned on by an initializer; removing
        /// the "= true" would make it read false like the flags around it.
        /// </summary>
        public static bool SupportsSurfaceHibernation {
            get;
        } = true;


        public static bool HasOcpSyncSource {
            get;
        }


        public static bool CanLockToMadiOverBlacklight {
            get;
        }


        public static bool SupportsInteropMode {
            get;
        }


        public static bool HasToneGeneratorResetButton {
            get;
        }


        public static bool HasProductionAutomation {
            get;
        }


        public static bool HasAfvControl {
            get;
        }


        public static bool HasAutomationProtectFilter {
            get;
        }


        public static bool PathEqUsesLowSampleRateBiquadCoeffCalculator {
            get;
        }


        public static bool HasRoutingSpillAcrossDisparateArrangement {
            get;
        }


        public static bool HasFunctionQuickLinks {
            get;
        }


        /// <summary>
        /// The count of meter colour break points; with no initializer it is 0, the int default.
        /// </summary>
        public static int NumberOfMeterColourBreakPoints {
            get;
        }


        /// <summary>
        /// The value is computed from the count rather than stored, so it cannot disagree with it.
        /// A count of 0 gives false, any positive count such as 3 gives true, and a negative count
        /// would also give false.
        /// </summary>
        public static bool HasMeterColourBreakPoints {
            get {
                return NumberOfMeterColourBreakPoints > 0;
            }
        }


        public static bool HasLoudnessMeters {
            get;
        }


        public static bool HasChannelNameOptionSetting {
            get;
        }


        public static bool HasLabellingSystemIntegration {
            get;
        }


        public static bool SupportsMovablePathProcessing {
            get;
        }


        public static bool RecorderRehearseModeDrivesPathInput {
            get;
        }


        public static bool HasGlobalRecordReturnInSwitching {
            get;
        }


        public static bool HasPerRecorderRehearseMode {
            get;
        }


        public static bool CanUseAlternativeInputChannelPathNumbering {
            get;
        }


        public static bool HasOfflineIoIndication {
            get;
        }


        public static bool AssignerControlViewModelsHaveSurfaceIds {
            get;
        }


        public static bool VcasAlwaysEnabled {
            get;
        }


        public static bool HasLiveOutputBlockDefaultFeedPoints {
            get;
        }


        /// <summary>
        /// Allows a source endpoint to route to a destination
        /// endpoint when that endpoint has a lesser channel count
        /// (e.g. 32 channel source to 24 channel destination)
        /// 
        /// When Hydra1 supports this, the Hydra1 'surfaces' will
        /// need to reflect this as well i.e. views built to show
        /// unequal path counts are splayed can use a 'path arrow'
        /// renderer or something to show this.
        /// </summary>
        public static bool CanRouteUnequalSourceAndDestination {
            // Defaults to false, so routing to a destination with a lesser channel count, as
            // described above, is not allowed in this configuration.
            get;
        }


        public static bool HasPathLayerLock {
            get;
        }


        /// <summary>
        /// When disconnecting source + destination components,
        /// allow the 'all routes' behaviour to work.
        /// 
        /// See also:  <see cref="CanUnmakeRoutesWhenSubjectHasMultipleComponents"/>
        /// </summary>
        public static bool CanUnmakeAllRoutesToSubjects {
            // False here, so the 'all routes' disconnect behaviour stays off; it is read together
            // with the two unmake options that follow.
            get;
        }


        /// <summary>
        /// When disconnecting source + destination components,
        /// if selected element has an assembly (e.g. input preset section
        /// has several components:  DIR/preset-deck/trim/phase/delay)
        /// Core wants to disallow 'remove all matched' behaviour and only
        /// disconnect individually.  Set option to True to allow the
        /// original, less sophisticated behaviour.
        /// </summary>
        public static bool CanUnmakeRoutesWhenSubjectHasMultipleComponents {
            // False here, which keeps the behaviour of disconnecting individually when the
            // selected element has several components.
            get;
        }


        /// <summary>
        /// When disconnecting source + destination components,
        /// if operation is in respect of a non-selected component
        /// core wants to break all possible matched connections.
        /// Set option to True to preserve other non-selected results.
        /// </summary>
        public static bool CanUnmakeAllRoutesToSelectedResults {
            // False here, so all matched connections are broken and other non-selected results are
            // not preserved.
            get;
        }


        public static bool AllowsRoutesWithMismatchedAudioSampleRates {
            get;
        }


        public static bool HasGroupingModeAwareRouting {
            get;
        }


        public static bool HasTransmissionModes {
            get;
        }


        public static bool HasPathLive {
            get;
        }

        public static bool SupportsDspPsuStatusMessages {
            get;
        }


        public static bool HasSampleRateAgnosticProcessingCapabilities {
            get;
        }


        public static bool HasDawControl {
            get;
        }


        public static bool HasSystemSampleRate {
            get;
        }


        public static bool HasGroupDebugging {
            // The explicit "= false" gives the same value as the bool default; it only makes the
            // setting visible where it is declared.
            get;
        } = false;


        public static bool SupportsTopSpeakers {
            get;
        }


        public static bool SupportsSideSpeakers {
            get;
        }


        public static bool HasLightStrip {
            get;
        }


        /// <summary>
        /// Wrt:  Result.Flags.AllChildrenAreOnline
        /// and Tsds/Backup and the combination of
        /// both of these in XLICS.
        /// 
        /// XLICS takes the remote Tsds online result;
        /// Core being the remote in this instance
        /// users the local Backup details.
        /// 
        /// The issue becomes:  if they both have Backup
        /// (or both not), the result of 'online' is 
        /// false instead of true (so the common switch
        /// badges don't show).  So this option is to
        /// enable core + XLICS to both ignore this detail.
        /// </summary>
        public static bool IgnoreQueryResultFlagsAllChildrenAreOnline {
            // Defaults to false, so the all-children-online flag is still taken into account and
            // not ignored.
            get;
        }


        public static bool HasSeparateChannelViews {
            get;
        }


        public static bool HasSeparateSetupMenu {
            get;
        }


        public static bool UsesIpMidi {
            get;
        }


        public static bool SupportsTcm {
            get;
        }


        public static bool SupportsIoNetSnapshotFiles {
            get;
        }


        public static bool SupportsMidiFromMadiConnectors {
            get;
        }


        public static bool SupportsDynamicAutomation {
            get;
        }


        public static bool HasSignalSwitchers {
            get;
        }


        public static bool HasFftOverlay {
            get;
        }


        public static bool SupportsThetaPan {
            get;
        }


        public static bool AlwaysStoresProtectFilterSettingInShowfile {
            get;
        }


        public static bool OptionallyStoresProtectFilterSettingInShowfile {
            get;
        }


        public static bool HasMsDecode {
            get;
        }


        public static bool HasTalkbackGroups {
            get;
        }


        /// <summary>
        /// Reads false, so this build does not report itself as a test harness.
        /// </summary>
        public static bool IsATestHarness {
            get;
        }


        public static bool HasInputTone {
            get;
        }


        public static bool HasBusSendGainGrouping {
            get;
        }


        public static bool HasBackfeedBusControl {
            get;
        }


        public static bool SupportsOscControl {
            get;
        }


        public static bool HasStudioIntegrationNic {
            get;
        }


        public static bool HasPathEvents {
            get;
        }


        /// <summary>
        /// Another capability turned on by an initializer, as is SupportsQuanoVia below.
        /// </summary>
        public static bool HasHighResolutionFaders {
            get;
        } = true;


        public static bool HasVcaControl {
            get;
        }


        public static bool SupportsQuanoVia {
            get;
        } = true;


        public static bool HasQuickLoadShowfiles {
            get;
        }


        public static bool SupportsMeterBridge {
            get;
        }

        public static bool ApplicationDataStoredPerUser {
            // True, so per-user storage of application data is what this property reports; several
            // of the remaining properties are also initialised to true.
            get;
        } = true;

        /// <summary>
        /// '-56.0' vs '-56.02'.
        /// </summary>
        public static bool SingleDecimalPlaceGainDisplay {
            // True, so the first of the two forms named in the summary is the selected style.
            get;
        } = true;


        public static bool PluginMatchingTextValueDisplay {
            get;
        } = true;


        /// <summary>
        /// This flag and PluginMatchingTextValueDisplay above are display-style choices set to
        /// true, like the gain and pan display flags.
        /// </summary>
        public static bool ConstantUnitsFrequencyDisplay {
            get;
        } = true;


        public static bool HasOptionalFxLoop {
            get;
        }


        public static bool HasAutomationRecallProtectMode {
            get;
        }


        public static bool UsesRawTouchInput {
            get;
        }


        public static bool SupportsTileScreenSaver {
            // Tile screen saver support is turned on by an initializer; without it the flag would
            // read false.
            get;
        } = true;


        public static bool HasPlusPackModels {
            get;
        }


        public static bool HasAllowedDevicesListFeature {
            get;
        }


        public static bool SupportsBlacklightPortModes {
            get;
        }


        public static bool SupportsPrirora12Tile {
            // An explicit false like HasGroupDebugging; it matches the default for bool.
            get;
        } = false;


        public static bool SupportsSnmpOnDesktop {
            get;
        }


        public static bool SingleValueTextPanDisplay {
            // The last display-style flag, also true. Like every property in the class it has no
            // setter, so its value is fixed by the initializer.
            get;
        } = true;

    } // Options
} // ns
