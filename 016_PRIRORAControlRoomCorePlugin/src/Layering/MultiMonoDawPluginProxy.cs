/*
 * Display handling for plugins that can be legs of a multi-mono group. UpdateMultiMonoStatus
 * records the leg number and group id; legs above 1 and transiently hidden plugins are not
 * displayable, and a grouped leg's display position goes through the shared MultiMonoManager
 * rather than its own function. A group-sense check asks the manager for a new id and sends it to
 * the plugin once. Sending GroupSense leaves the init status alone, while sending any other
 * parameter moves it to PostInit.
 */
using System.Diagnostics;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering {
    public abstract class MultiMonoDawPluginProxy : DawPluginProxy {
        protected MultiMonoDawPluginProxy(PluginInstantiationData instantiationData, MultiMonoManager multiMonoMgr) : base(instantiationData) {
            MultiMonoMgr = multiMonoMgr;
        }

        protected MultiMonoManager MultiMonoMgr { get; }

        public int GroupSense => GetCurIntParamValue(PluginParam.GroupSense) ?? 0;

        public int GroupSenseSendValue { get; private set; }

        /// <summary>
        /// These are only non-zero for plugin pairs in an *actual* multimono group.
        /// </summary>
        public int MultiMonoLegNumber { get; private set; }

        /// <summary>
        /// Leg 1 stays visible so that a grouped set appears as a single strip, while every higher
        /// leg is hidden.
        /// </summary>
        public bool IsHiddenMultiMonoLeg => MultiMonoLegNumber > 1 || IsHiddenInTransientMmGroup;

        public bool IsGroupSenseTarget { get; private set; }
        public bool IsHiddenInTransientMmGroup { get; set; }

        public bool IsGroupSenseSender => GroupSenseSendValue > 0;

        public bool IsGroupSenseTargetOrSender => IsGroupSenseTarget || IsGroupSenseSender;

        /// <summary>
        /// This implies that it is in a valid MultiMono group.
        /// </summary>
        public bool IsInPermMultiMonoGroup => MultiMonoLegNumber > 0;

        public override bool IsDisplayable() {
            return base.IsDisplayable() && !IsHiddenMultiMonoLeg;
        }

        public override void SetDisplayPosition(int newDisplayPosition) {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"SetDisplayPosition {PluginRegularAndRegularity} called: changing {DisplayPosition}->{newDisplayPosition} " +
                $"GUI={GuiPosition} " +
                $"MMGroup={(IsInPermMultiMonoGroup ? GroupIdSendValue.ToString(CultureInfo.InvariantCulture) : "None")}");

            if (newDisplayPosition > 0) {
                if (IsInPermMultiMonoGroup) {
                    // A grouped leg does not set its own position: the manager applies it to all
                    // plugins sharing GroupIdSendValue, so the legs cannot drift apart.
                    MultiMonoMgr.SetDisplayPositionOfPluginsInGroup(GroupIdSendValue, newDisplayPosition);
                }
                else {
                    SendDisplayPositionToFunction(newDisplayPosition);
                }
            }
            else {
                // Zero or negative values are only traced, and the current display position is
                // kept.
                s_trace.TraceEvent(TraceEventType.Error,
                    $"SetDisplayPosition {PluginRegularAndRegularity} cannot set this value {newDisplayPosition}");
            }
        }

        public void SetIsGroupSenseTarget(bool state) {
            IsGroupSenseTarget = state;
        }

        /// <summary>
        /// Passing leg 0 takes the plugin out of the permanent group. This also clears the target
        /// and transient-hidden flags, and clears the invalid-data flags for manually ordered
        /// plugins.
        /// </summary>
        public void UpdateMultiMonoStatus(int multiMonoLeg, int groupId) {
            s_trace.TraceEvent(TraceEventType.Information,
                $"UpdateMultiMonoStatus with {multiMonoLeg} for {ToShortDebugStr()} with GID={groupId}");

            MultiMonoLegNumber = multiMonoLeg;
            // Note session CR-SESSION-CONTENT-1 caused GroupId to take precedence. The line below reverses that fixing wrong multimono id
            // problem in legacy session (where group id was written to save file *after* host seen it, and hence was sent).
            GroupIdSendValue = groupId;
            IsHiddenInTransientMmGroup = false;

            SetIsGroupSenseTarget(false);
            ResetInvalidDataFlags();
        }

        /// <summary>
        /// GroupSenseSendValue stays non-zero after the first call, so any later call only logs a
        /// warning.
        /// </summary>
        public void StartGroupSenseCheck() {
            if (GroupSenseSendValue == 0) {
                GroupSenseSendValue = MultiMonoMgr.GetNewGroupSenseId();
                SendIntParamValueToPlugin(PluginParam.GroupSense, GroupSenseSendValue);
            }
            else {
                s_trace.TraceEvent(TraceEventType.Warning, "StartGroupSenseCheck cannot run this twice.");
            }
        }

        /// <summary>
        /// Returns false only when a group-sense id has been sent and the received GroupSense reads
        /// 0.
        /// </summary>
        public bool PendingMultiMonoGroupSenseValues() {
            return GroupSenseSendValue == 0 || GroupSense != 0;
        }

        protected override void OnParameterSentToPlugin(PluginParam param) {
            // Do not go into PostInit state until GroupSense check is verified.
            if (param != PluginParam.GroupSense)
                SetInitStatus(PluginInitStatus.PostInit);
        }

        protected override void HandleParameterChange(PluginProxyParameterEventArgs e) {
            // For example, a target with GroupIdSendValue 5 that receives GroupSense 7 gets
            // HasDisplayUpdate set. The base handler then reads the flag and clears it on return.
            if (e.Param == PluginParam.GroupSense && IsGroupSenseTarget && GroupSense > 0 && GroupIdSendValue != GroupSense) {
                HasDisplayUpdate = true;
            }

            base.HandleParameterChange(e);
        }

        public override string ToString() {
            return base.ToString()
                   + $"GS(tx/rx)={GroupSenseSendValue}/{GroupSense} leg={MultiMonoLegNumber} target={IsGroupSenseTarget} ";
        }
    }
}
