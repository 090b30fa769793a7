using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering {
    /// <summary>
    /// Proxy for one DAW-hosted plugin instance. It tracks ordering scheme, display slot, track
    /// name, restored or duplicate state and the packed group/session identifier, and pushes
    /// display values out through the shared assigner functions.
    /// </summary>
    public abstract class DawPluginProxy : PluginProxy {
        #region Fields and event

        private DeletedPluginData m_deletedPluginData;
        private bool m_isDuplicate;
        private bool m_hasInvalidSessionData;

        public event EventHandler OrderingChanged;

        #endregion

        protected DawPluginProxy(PluginInstantiationData instantiationData) : base(instantiationData) {}

        /// <summary>
        /// Null until the plugin has reported a GUI slot, which lets callers tell "never sent"
        /// apart from a real value.
        /// </summary>
        public int? GuiPositionInfo => GetCurIntParamValue(PluginParam.GuiPositionInfo);

        /// <summary>
        /// -1 is the "no GUI position" marker. CheckForInvalidGuiPositionOnDawTrackOrderedPlugin
        /// also sends -1 to clear the slot.
        /// </summary>
        public int GuiPosition => GuiPositionInfo ?? -1;

        /// <summary>
        /// 0 means the host has given no track index; any positive value moves the plugin to DAW
        /// ordering.
        /// </summary>
        public int DawTrackIndex => GetCurIntParamValue(PluginParam.TrackIndex) ?? 0;

        public int SessionId => GetCurIntParamValue(PluginParam.SessionId) ?? 0;

        /// <summary>
        /// Normally only set for restored plugins. Mandated when ControlRoom starts up.
        /// </summary>
        public int GroupIdSendValue { get; protected set; }

        public int PluginIdent => GetCurIntParamValue(PluginParam.PluginIdent) ?? 0;

        /// <summary>
        /// The low 11 bits hold the group id, so values 0..2047. For example, PluginIdent 0x1805
        /// gives GroupId 5.
        /// </summary>
        public int GroupId => PluginIdent & 0x7FF; //bits 0-10

        /// <summary>
        /// Bits 11 to 22 hold the session count, 0..4095. For example, PluginIdent 0x1805 gives
        /// SessionCount 3. UpdateSessionCount packs the value the same way.
        /// </summary>
        public int SessionCount => (PluginIdent >> 11) & 0xFFF; //bits 11-22

        public int PluginUniqueId => GetCurIntParamValue(PluginParam.UniqueId) ?? 0;

        /// <summary>
        /// Defines mono/stereo metering wrapper format of this plugin.
        /// </summary>
        public PluginWrapperFormat OutputFormat => InstantiationData.ControlsAndFunctions.OutputFormat;

        /// <summary>
        /// Returns the ordering scheme of this plugin.
        /// </summary>
        public OrderingScheme Ordering { get; private set; }

        /// <summary>
        /// Returns true if this plugin has been previously deleted and is restored from deleted data.
        /// </summary>
        public bool IsRestoredPlugin => m_deletedPluginData != null && !HasInvalidSessionData;

        /// <summary>
        /// Returns true only immediately after the plugin is transiently deleted by deleting a mm group.
        /// </summary>
        public bool WasTransientlyDeleted => m_deletedPluginData != null && m_deletedPluginData.IsNewlyCreated;

        /// <summary>
        /// Returns the deletion time if this is a restored plugin.  Else returns DateTime.MinValue
        /// </summary>
        public DateTime DeletionTimeIfRestored => m_deletedPluginData?.DeletionTime ?? DateTime.MinValue;

        /// <summary>
        /// This is the name provided by the host for the bus or track of the plugin.
        /// </summary>
        public string TrackName { get; private set; }

        /// <summary>
        /// Reads back the last value shown by the function, not TrackName. It is empty until the
        /// function has displayed a text value.
        /// </summary>
        public string DisplayTrackName {
            get {
                var textValue = ControlsAndFunctions.DisplayTrackNameFunction.LastDisplayedValue as TextValueEventArgs;
                return textValue == null ? string.Empty : textValue.TxtValue;
            }
        }

        /// <summary>
        /// Stays false while a GuiPositionInfo write is still unconfirmed by the plugin, so callers
        /// do not act on a stale slot.
        /// </summary>
        public bool GuiChangesUpToDate =>
            AllInitialParametersReceived && !Parameters[PluginParam.GuiPositionInfo].ValueInTransit;

        public bool GuiPositionInfoComplete => AllInitialParametersReceived && DisplayPosition > 0;

        public int SessionCountSendValue { get; private set; }

        public bool HasInvalidData => IsDuplicate || HasInvalidSessionData;

        public bool IsDuplicate => m_isDuplicate || (m_deletedPluginData != null && m_deletedPluginData.IsDuplicate);

        /// <summary>
        /// Set either on this proxy or carried over from the deleted data this plugin was restored
        /// from.
        /// </summary>
        public bool HasInvalidSessionData {
            get {
                return m_hasInvalidSessionData || (m_deletedPluginData != null && m_deletedPluginData.HasInvalidSessionData);
            }
        }

        /// <summary>
        /// Returns the current track display index as known by functions. This is the value that will be 
        /// shown by most parts of the ControlRoom GUI.
        /// </summary>
        public int DisplayPosition => ControlsAndFunctions.CurrentDisplayIndexValue;

        /// <summary>
        /// All four checks must hold. A duplicate, invalid or unordered plugin is never given a
        /// display slot, even when it has a positive position.
        /// </summary>
        public bool HasValidDisplayInformation =>
            IsDisplayable() && DisplayPosition > 0 && !HasInvalidData && !NeedsOrdering;

        /// <summary>
        /// Can be used externally to mark as not sortable if the layout has not
        /// achieved a valid track ordering.
        /// </summary>
        public bool NeedsOrdering { get; set; }

        #region Member methods

        /// <summary>
        /// Derived classes narrow this further: hidden multimono legs, or Logic plugins with no
        /// track info.
        /// </summary>
        public virtual bool IsDisplayable() {
            return InitialisedForDisplaying;
        }

        /// <summary>
        /// Display position (starting with 1) which causes the GUI to display this plugin as a single channel strip.
        /// Value of 0 causes the GUI to not show anything.
        /// </summary>
        /// <param name="newDisplayPosition"></param>
        public virtual void SetDisplayPosition(int newDisplayPosition) {
            // Logged at Information level because display position changes drive the GUI layout.
            s_trace.TraceEvent(TraceEventType.Information,
                $"SetDisplayPosition {PluginRegularAndRegularity} called: changing {DisplayPosition}->{newDisplayPosition} " +
                $"GUI={GuiPosition}");

            // The base class sends straight to the function. The multimono override routes group
            // members through the manager instead.
            SendDisplayPositionToFunction(newDisplayPosition);
        }

        public void SendDisplayPositionToFunction(int newDisplayPosition) {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"SendDisplayPositionToFunction {PluginRegularAndRegularity} called with {newDisplayPosition}");

            // Positions start at 1. Zero or negative values are rejected, so the function never
            // receives a non-positive index.
            if (newDisplayPosition > 0) {
                ControlsAndFunctions.DisplayIndexFunction.SendValue(newDisplayPosition);

                // Hosts without track names get a name built from the slot ("Track N"), so it must
                // be refreshed whenever the slot changes.
                if (HostDoesNotSendTrackNames())
                    UpdateDisplayTrackNameFunction();
            }
            else {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"SendDisplayPositionToFunction {PluginRegularAndRegularity} cannot set this value {newDisplayPosition}");
            }
        }

        /// <summary>
        /// Pushes the display slot back to the plugin only when it differs, which avoids a needless
        /// parameter round trip.
        /// </summary>
        public void SyncDisplayPositionToPlugin() {
            if (DisplayPosition > 0 && DisplayPosition != GuiPosition) {
                SetPluginGuiPositionInfo(DisplayPosition);
            }
        }

        /// <summary>
        /// Gui order is based on Daw ordering scheme in this case.
        /// </summary>
        public void CheckForInvalidGuiPositionOnDawTrackOrderedPlugin() {
            // A DAW-ordered plugin must not also hold a GUI slot, because two ordering sources
            // would conflict. -1 clears it.
            if (Ordering == OrderingScheme.AutomaticByDaw && GuiPosition != -1) {
                s_trace.TraceEvent(TraceEventType.Warning,
                    $"CheckForInvalidGuiPositionOnDawTrackOrderedPlugin for {PluginRegularAndRegularity}: DAW pos {DawTrackIndex} " +
                    $"GUI pos {GuiPosition}! resetting GUI pos.");
                SendIntParamValueToPlugin(PluginParam.GuiPositionInfo, -1);
            }
        }

        /// <summary>
        /// Setting certain GUI positions may not be guaranteed to work and may corrupt Ordering as well,
        /// the implementation must return false in such a case and no attempt to set the position will be made.
        /// In particular, reordering a manually ordered plugin must be forbidden (unless the manual ordering
        /// scheme has been is no longer in use).
        ///  Same applies from restored plugins, in this scenario they must keep previously
        /// established manual position.  Daw ordered plugins must always return false.
        /// Note that this method is only called when DisplayPosition != GuiPosition.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        protected bool SetPluginGuiPositionInfo(int position) {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"SetPluginGuiPositionInfo: called for {PluginRegularAndRegularity} cur={GuiPosition} new={position}");
            // Subclasses can veto the write. When vetoed, nothing is sent and the method returns
            // false.
            if (GuiPositionSettingAllowed(position)) {
                return SendIntParamValueToPlugin(PluginParam.GuiPositionInfo, position);
            }

            s_trace.TraceEvent(TraceEventType.Error, $"SetPluginGuiPositionInfo: bad or disallowed position value for {this}");
            return false;
        }

        /// <summary>
        /// Only the first deleted-data record is kept. Later calls are logged and ignored until
        /// ResetRestoredStatus clears it.
        /// </summary>
        public void SetRestoredStatus(DeletedPluginData data) {
            if (m_deletedPluginData == null) {
                m_deletedPluginData = data;
            }
            else {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"SetRestoredStatus: cannot set {data} on {PluginRegularAndRegularity}, there's already some deleted data.");
            }
        }

        /// <summary>
        /// Marks the record as consumed before dropping it, then returns the plugin to PostInit.
        /// </summary>
        public void ResetRestoredStatus() {
            if (m_deletedPluginData != null) {
                m_deletedPluginData.UsedInRestore = true;
                m_deletedPluginData = null;
                // Get back to normal for transiently restored plugins
                SetInitStatus(PluginInitStatus.PostInit);
            }
        }

        /// <summary>
        /// A non-restored plugin returns a fresh empty list, never null.
        /// </summary>
        public IReadOnlyList<int> LowerSiblingIds {
            get {
                if (m_deletedPluginData == null) {
                    return new List<int>();
                }

                return m_deletedPluginData.LowerSiblingIds;
            }
        }
        public IReadOnlyList<int> UpperSiblingIds {
            get {
                if (m_deletedPluginData == null) {
                    return new List<int>();
                }

                return m_deletedPluginData.UpperSiblingIds;
            }
        }

        /// <summary>
        /// Valid only if every session-saved parameter has left its default and the plugin has some
        /// ordering, either a DAW index or a GUI slot.
        /// </summary>
        protected override bool HasValidSessionSavedParameters() {
            return AllInitialParametersReceived &&
                   AllSessionSavedParameters.All(s => (!Parameters[s].IsAtDefaultValue())) &&
                   (DawTrackIndex > 0 || GuiPosition > 0);
        }

        protected override bool HasValidDefaultParameters() {
            return AllInitialParametersReceived &&
                   AllSessionSavedParameters.All(s => (Parameters[s].IsAtDefaultValue()));
        }

        protected override void HandleParameterChange(PluginProxyParameterEventArgs e) {
            TraceParameterChangeMessage(e);
            // Only a positive index counts. Index 0 leaves the ordering and display slot
            // untouched.
            if (e.Param == PluginParam.TrackIndex && DawTrackIndex > 0) {
                int prevTrackIndex = 0;
                var intEvent = e.PreviousValue as IntValueEventArgs;
                if (intEvent != null)
                    prevTrackIndex = intEvent.IntValue;
                // The ordering must switch to DAW before the display position is set, so that
                // later logic sees the new scheme.
                CheckAndUpdateOrderingScheme(DawTrackIndex);
                SetDisplayPosition(DawTrackIndex);

                // Flags a display update only on a real change. A missing previous value counts as
                // 0, so the first index always flags.
                HasDisplayUpdate = prevTrackIndex != DawTrackIndex && DawTrackIndex > 0;
            }

            // Adopts the GUI slot only when it differs from the current display, which avoids
            // echoing our own value back.
            if (e.Param == PluginParam.GuiPositionInfo && GuiPosition != DisplayPosition) {
                SetDisplayPositionFromGuiPositionInfo(e);
            }

            if (e.Param == PluginParam.TrackName) {
                HasDisplayUpdate = HandleTrackNameChange(GetCurTextParamValue(PluginParam.TrackName));
            }

            // Runs after the display position is set so the init state reflects the new slot.
            UpdateInitStatus(); // Must be done after setting display position when loading a preset!

            if (InitialisedForDisplaying && PluginInitStateUpdated) {
                s_trace.TraceEvent(TraceEventType.Information, $"HandleParameterChange initialised plugin: {this}");
            }

            // This will update Status if we use multi-stage initialisation.
            base.HandleParameterChange(e);
            // HasDisplayUpdate lasts only for the base handler call and is cleared afterwards.
            HasDisplayUpdate = false;
        }

        /// <summary>
        /// This is just used for debugging to make the logs more readable.
        /// </summary>
        /// <param name="e"></param>
        private void TraceParameterChangeMessage(PluginProxyParameterEventArgs e) {
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) {
                s_trace.TraceEvent(TraceEventType.Verbose, $"HandleParameterChange called: {e}");
            }
        }

        /// <summary>
        /// In some cases, for example while loading a session with an unordered plugin set, the host becomes 
        /// the ordering authority by sending a GuiPositionInfo parameter before plugins have DAW ordering info 
        /// available, or when a plugin has been manually ordered by the user previously. The plugin can't continue 
        /// to operate with two ordering schemes so must be marked as having a valid display position.
        /// </summary>
        /// <param name="e"></param>
        private void SetDisplayPositionFromGuiPositionInfo(PluginProxyParameterEventArgs e) {
            if (e.Param == PluginParam.GuiPositionInfo) {
                var intValueEventArgs = e.Value as IntValueEventArgs;
                // Fix to GH-1144 (Protools cannot change L/R mono-mono group order)
                if (intValueEventArgs != null
                    && !IsUnsolicitedParameterChange(e)
                    && Ordering == OrderingScheme.ManualByGui
                    && intValueEventArgs.IntValue > 0) {
                    SetDisplayPosition(intValueEventArgs.IntValue);
                }
            }
        }

        /// <summary>
        /// Unsolicited means sent by the plugin without a request, after init has completed.
        /// </summary>
        private bool IsUnsolicitedParameterChange(PluginProxyParameterEventArgs e) {
            return e.Status == RxValueStatus.UnsolicitedValue && CurInitStatus == PluginInitStatus.PostInit;
        }

        /// <summary>
        /// Override to deny setting of plugin GUI position values.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual bool GuiPositionSettingAllowed(int value) {
            return true;
        }

        /// <summary>
        /// Only Automatic-ordered plugins can be flagged; DAW-ordered ones are left alone.
        /// </summary>
        public void MarkAsDuplicate() {
            if (Ordering == OrderingScheme.ManualByGui) {
                s_trace.TraceEvent(TraceEventType.Information, $"MarkAsDuplicate for {PluginRegularAndRegularity}");
                m_isDuplicate = true;
            }
        }

        public void MarkAsInvalidSessionData() {
            if (Ordering == OrderingScheme.ManualByGui) {
                s_trace.TraceEvent(TraceEventType.Information, $"MarkAsInvalidSessionData for {PluginRegularAndRegularity}");
                m_hasInvalidSessionData = true;
            }
        }

        /// <summary>
        /// Reset invalid data and duplication flags. This will only work effectively for manually-
        /// ordered plugins, since before a DAW has spoken, we cannot really know whether things are
        /// really valid or not.
        /// </summary>
        public void ResetInvalidDataFlags() {
            // Flags are cleared only under Automatic ordering, the same scheme that can set them.
            // Flags held in deleted data are untouched.
            if (Ordering == OrderingScheme.ManualByGui) {
                m_isDuplicate = false;
                m_hasInvalidSessionData = false;
            }
        }

        /// <summary>
        /// AutomaticByDaw is one-way: once reached, later track indexes never revert it. The event
        /// fires only on a real change.
        /// </summary>
        private void CheckAndUpdateOrderingScheme(int trackIndexValue) {
            if (Ordering != OrderingScheme.AutomaticByDaw) {
                OrderingScheme newScheme = trackIndexValue > 0 ? OrderingScheme.AutomaticByDaw : OrderingScheme.ManualByGui;
                if (newScheme != Ordering) {
                    Ordering = newScheme;
                    OrderingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool HandleTrackNameChange(string dawName) {
            // Null is treated as empty, so a null name after an empty one is not reported as a
            // change.
            string name = dawName ?? string.Empty;
            if (name != TrackName) {
                TrackName = name;
                UpdateDisplayTrackNameFunction();
                return true;
            }

            return false;
        }

        private void UpdateDisplayTrackNameFunction() {
            string displayName = TrackName;
            // Without host names, the name comes from the slot, for example "Track 3", or "----"
            // while there is no slot.
            if (HostDoesNotSendTrackNames()) {
                //For some plugin hosts like Garageband/Logic Audio Unit every instance should have it's own name.
                displayName = DisplayPosition > 0 ? $"Track {DisplayPosition}" : "----";
            }
            // External process plugins (hosted in Pro Tools for example) should use it's own Wrapper name, not the host track name.
            if (Host == PluginHost.NativeAaxProHost && InstantiationData.WrapperType == PluginWrapperType.HostedWrapped) {
                // A hosted wrapper under the native AAX host keeps a non-empty host name over the
                // generated one.
                if (!string.IsNullOrEmpty(TrackName)) {
                    displayName = TrackName;
                }
            }

            ControlsAndFunctions.DisplayTrackNameFunction.SendValue(displayName);
        }

        /// <summary>
        /// Logic AUv2, Garageband wrappers don't send track name information. In some cases it is created in Function
        /// Processing Module from the DisplayPosition, other times (in CR Gui only) we set it directly.
        /// </summary>
        /// <returns></returns>
        public bool HostDoesNotSendTrackNames() {
            // True for AU3 app extension wrappers, and for hosted wrappers under any host other
            // than AUHostV2.
            return InstantiationData.WrapperType == PluginWrapperType.NativeAu3Appex
                   || (InstantiationData.Host != PluginHost.AUHostV2 &&
                       InstantiationData.WrapperType == PluginWrapperType.HostedWrapped);
        }

        /// <summary>
        /// This send data directly to the plugin bypassing functions. This should only be called by the 
        /// message processor since it must send datagrams to the plugin.
        /// </summary>
        /// <param name="sessionCount"></param>
        public void UpdateSessionCount(int sessionCount) {
            // A group id fixed at startup or by multimono takes precedence over the one the plugin
            // reported.
            int newSessionId = GroupId;
            if (GroupIdSendValue != 0) {
                newSessionId = GroupIdSendValue;
            }

            SessionCountSendValue = sessionCount;

            // Packs group id into bits 0-10 and count into bits 11-22. For example, group 5 with
            // count 3 gives 5 | (3<<11) = 6149. Values that are too large are masked, not
            // rejected.
            SendIntParamValueToPlugin(PluginParam.PluginIdent, (newSessionId & 0x7FF) | ((SessionCountSendValue & 0xFFF) << 11));
        }

        private int PluginParameterPos {
            // A positive DAW index wins; otherwise it falls back to the GUI slot, which may be -1.
            get { return DawTrackIndex <= 0 ? GuiPosition : DawTrackIndex; }
        }

        public override string ToString() {
            return $"{PluginRegularAndRegularity} {CurInitStatus} DPos={DisplayPosition} DAWPos={DawTrackIndex} GPos={GuiPosition} {Ordering} "
                   + $"Name=\"{TrackName}\" "
                   + $"S/C/U={SessionId}/{SessionCount}/{PluginUniqueId} T={InstantiationTime} GID={GroupId} Fmt={OutputFormat} "
                   + $"{(IsRestoredPlugin ? "RESTORED" : "")} {(HasInvalidData ? " X" : "")} {(IsDuplicate ? "DUP" : "")} ";
        }

        public string ToShortDebugStr() {
            return $"Regular={PluginRegular} {TrackName} DPos={DisplayPosition} GPId={GroupIdSendValue}/{GroupId} Sid={SessionId}";
        }

        #endregion
    }
}
