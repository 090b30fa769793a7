using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Controls;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering {
    /// <summary>
    /// This class asigns IDs to control and function UIDs and standard control and function containers
    /// such as display track name and display track index.
    ///
    /// All instances of this class will use the same instances of standard containers. It also assigns
    /// controls to track specific functions. Note the containers for plugin parameters are
    /// stored in AssignerResourceAllocator instance for Logitonix-specific use.
    /// </summary>
    public class PluginInformationControlsAndFunctions {
        #region Fields

        private readonly RegularAndRegularity m_regularAndRegularity;

        #endregion Fields

        /// <summary>
        /// These constructors use double-indirected calls to create functions and controls for this
        /// plugin instance. This allows lazy initialization and optimization.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="updateQueueAndFunctions"></param>
        public PluginInformationControlsAndFunctions(PluginInstanceValueEventArgs args, IUpdateQueueAndFunctions updateQueueAndFunctions) {
            m_updateQueueAndFunctions = updateQueueAndFunctions;
            m_regularAndRegularity = args.RegularAndRegularity;
            // Regular and regularity make up every function and control id created here.
            int regular = m_regularAndRegularity.Regular;
            AssignerRegularity regularity = m_regularAndRegularity.Regularity;

            // Plugin code version 2 and above gets the V2 parameter set. Controls below are still
            // made for every enum value.
            AllPluginParameters = args.PluginCodeVersion >= 2 ? PluginParamEx.AllV2Params : PluginParamEx.AllV1Params;

            // Both regular and transient plugins can have parameter changes.
            foreach (PluginParam param in Enum.GetValues(typeof(PluginParam))) {
                AddPluginParamControl(param);
            }

            m_hostTrackIndexFnId = new FunctionId("HostTrackIndex", regularity, regular);
            m_guiOrderInfoFnId = new FunctionId("GuiSlotIndex", regularity, regular);
            m_sessionIdFnId = new FunctionId("SessionDataId", regularity, regular);
            m_pluginIdFnId = new FunctionId("PluginIdent", regularity, regular);
            m_groupSenseFnId = new FunctionId("GroupSense", regularity, regular);
            m_trackNameFnId = new FunctionId("HostTrackName", regularity, regular);
            m_uniqueIdFnId = new FunctionId("UniqueId", regularity, regular);
            m_outputMeterFnId = new FunctionId("OutputMeter", regularity, regular);
            m_requestSlotIndexChangeFnId = new FunctionId("ChangeDisplayedSlotIndex", regularity, regular);

            // The displayed track name is sent independently of the host track name
            // PluginParam.TrackName. Some wrappers do not send track name parameters
            // so this support independent action.
            var displayTrackName = new FunctionId("DisplayTrackName", regularity, regular);
            // The function is found or created in a shared allocator, so instances with the same
            // id share it.
            DisplayTrackNameFunction = PluginAssignerResourceAllocator.Instance.FindOrCreateReadonlyStringAssignerFunction(displayTrackName, m_regularAndRegularity);

            // The displayed track index is a readonly function shared by all plugins.
            // The reason index is used instead of name is makes it easy to shift all names
            // without complex rework.
            var displayTrackIndex = new FunctionId("DisplayedSlotIndex", regularity, regular);
            DisplayIndexFunction = PluginAssignerResourceAllocator.Instance.FindOrCreateReadonlyIntAssignerFunction(displayTrackIndex, m_regularAndRegularity, 0);
            // Registered with -1, the same value RequestSlotIndexChange treats as "no request".
            PluginAssignerResourceAllocator.Instance.FindOrCreateDisplayIntAssignerFunction(m_requestSlotIndexChangeFnId, m_regularAndRegularity, -1);
        }

        public ReadonlyStringAssignerFunction DisplayTrackNameFunction { get; }

        public ReadonlyIntAssignerFunction DisplayIndexFunction { get; }

        /// <summary>
        /// Returns 0 until a value has been displayed. Callers treat 0 as "no slot".
        /// </summary>
        public int CurrentDisplayIndexValue {
            get {
                var intArgs = DisplayIndexFunction.LastDisplayedValue as IntValueEventArgs;
                return intArgs?.IntValue ?? 0;
            }
        }

        public PluginWrapperFormat OutputFormat { get; private set; } = PluginWrapperFormat.Mono;

        public IReadOnlyList<PluginParam> AllPluginParameters { get; }

        private void AddPluginParamControl(PluginParam param) {
            // The parameter's enum value serves as the control index.
            // PluginParamCtrlOnClearableDisplayChanged casts it back.
            var controlId = new ControlId($"{param}.Ctrl", m_regularAndRegularity.Regularity, m_regularAndRegularity.Regular, (int)param);
            ClearableEventAssignerControl control = PluginAssignerResourceAllocator.Instance.FindOrCreateClearableEventAssignerControl(controlId, m_regularAndRegularity);
            // Dictionary.Add throws if the same parameter is added twice.
            m_pluginParamControls.Add(param, control);
            control.ClearableDisplayChanged += PluginParamCtrlOnClearableDisplayChanged;
        }

        /// <summary>
        /// This routine sends track parameter changes to plugin instances via the controls. This
        /// should only be called from the transmitter threads.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="value"></param>
        public void SendValueToPlugin(PluginParam param, ValueEventArgs value) {
            if (m_pluginParamControls.TryGetValue(param, out var ctrl)) {
                ctrl.Send(value);
            }
            else {
                // Throws for a parameter that has no control, rather than dropping the value
                // silently.
                throw new ArgumentException($"Bad {nameof(param)} param");
            }
        }

        private void RequestSlotIndexChange(object sender, ValueEventArgs e) {
            if (e is IntValueEventArgs newSlotIdx) {
                if (DisplayIndexFunction.LastDisplayedValue is IntValueEventArgs curSlotIdx) {
                    // -1 is the idle value of the request function, so it does not trigger a move.
                    if (newSlotIdx.IntValue == -1) return;
                    // Moves are queued from the current slot to the requested one and handled
                    // elsewhere.
                    m_updateQueueAndFunctions.EnqueueUpdateData(new PluginMoveData(curSlotIdx.IntValue, newSlotIdx.IntValue));
                }
            }
        }

        private void PluginParamCtrlOnClearableDisplayChanged(object sender, ValueEventArgs e) {
            if (sender is ClearableEventAssignerControl ctrl) {
                PluginParam param = (PluginParam)ctrl.Index;
                m_updateQueueAndFunctions.EnqueueUpdateData(new PluginParameterUpdateData(m_regularAndRegularity, param, e));
            }
        }

        /// <summary>
        /// Annoyingly, because we use controls which are shared with the Control Room controls, we must
        /// tie the controls to the functions *after* Control Room or other entities send values, because
        /// once expression/automation provider/surface controls are bound, they will send their values
        /// (often zeros) when the device starts up.
        /// </summary>
        public void AssignControlsToFunctions() {
            // Binding happens only once. Repeated calls do nothing, which avoids duplicate
            // bindings and duplicate event handlers.
            if (m_assigned) {
                return;
            }

            AssignParamControlToFunctionId(PluginParam.TrackIndex, m_hostTrackIndexFnId);
            AssignParamControlToFunctionId(PluginParam.GuiPositionInfo, m_guiOrderInfoFnId);
            AssignParamControlToFunctionId(PluginParam.SessionId, m_sessionIdFnId);
            AssignParamControlToFunctionId(PluginParam.PluginIdent, m_pluginIdFnId);
            AssignParamControlToFunctionId(PluginParam.GroupSense, m_groupSenseFnId);
            AssignParamControlToFunctionId(PluginParam.UniqueId, m_uniqueIdFnId);
            AssignParamControlToFunctionId(PluginParam.TrackName, m_trackNameFnId);

            // Output meter and slot-change controls exist only for channel strip plugins.
            if (m_updateQueueAndFunctions.PluginType == HostedPluginType.ChannelStrip) {
                var outputMeterControlId = new ControlId("OutputMeter.Ctrl", m_regularAndRegularity.Regularity, m_regularAndRegularity.Regular);
                ClearableEventAssignerControl outputMeterControl = PluginAssignerResourceAllocator.Instance.FindOrCreateClearableEventAssignerControl(outputMeterControlId,
                    m_regularAndRegularity);
                outputMeterControl.ClearableDisplayChanged += OutputMeterOnDisplayChanged;
                Assigner.TheAssigner.AssignById(outputMeterControl.Id, m_outputMeterFnId);

                var requestSlotIndexChangeId = new ControlId($"SlotIndex.ChangeSlotIndex{m_regularAndRegularity.Regular}", m_regularAndRegularity.Regularity, m_regularAndRegularity.Regular);
                ClearableEventAssignerControl requestSlotIndexControl = PluginAssignerResourceAllocator.Instance.FindOrCreateClearableEventAssignerControl(requestSlotIndexChangeId,
                    m_regularAndRegularity);
                requestSlotIndexControl.ClearableDisplayChanged += RequestSlotIndexChange;
                Assigner.TheAssigner.AssignById(requestSlotIndexControl.Id, m_requestSlotIndexChangeFnId);
            }

            m_assigned = true;
        }

        private void OutputMeterOnDisplayChanged(object sender, ValueEventArgs e) {
            if (e is MeterConfigurationValueEventArgs cfg) {
                // Enabled meter channel count sets the format: 0 means no plugin, 1 mono, 2
                // stereo. Any other count leaves the format unchanged.
                switch (cfg.NumEnabledValues) {
                    case 0: {
                        OutputFormat = PluginWrapperFormat.HostedNoPlugin;
                        break;
                    }

                    case 1: {
                        OutputFormat = PluginWrapperFormat.Mono;
                        break;
                    }

                    case 2: {
                        OutputFormat = PluginWrapperFormat.Stereo;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Well-known function identifiers for use with assigner. These may be
        /// changed to other suitable values.
        /// </summary>
        private readonly FunctionId m_hostTrackIndexFnId;
        private readonly FunctionId m_guiOrderInfoFnId;
        private readonly FunctionId m_sessionIdFnId;
        private readonly FunctionId m_pluginIdFnId;
        private readonly FunctionId m_groupSenseFnId;
        private readonly FunctionId m_trackNameFnId;
        private readonly FunctionId m_uniqueIdFnId;
        private readonly FunctionId m_outputMeterFnId;
        private readonly FunctionId m_requestSlotIndexChangeFnId;

        private bool m_assigned;

        private readonly IUpdateQueueAndFunctions m_updateQueueAndFunctions;

        private void AssignParamControlToFunctionId(PluginParam param, FunctionId id) {
            if (m_pluginParamControls.TryGetValue(param, out var control)) {
                Assigner.TheAssigner.AssignById(control.Id, id);
            }
        }

        private readonly Dictionary<PluginParam, ClearableEventAssignerControl> m_pluginParamControls =
            new Dictionary<PluginParam, ClearableEventAssignerControl>();
    }
}
