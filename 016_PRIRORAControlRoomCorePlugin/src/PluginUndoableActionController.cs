/*
 * Starts a new undo transaction in a plugin whenever an undoable parameter adjustment begins.
 * There is one controller per RegularAndRegularity; the singleton store creates it on first
 * request under a lock. Each controller owns a send-only assigner control. Once the plugin's
 * begin-undo function is registered, that control is assigned to it. When an Undoable function
 * starts an adjustment, the controller sends a PrePress, Press, Release sequence through the
 * control. AdjustmentEnded does nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin
{
    class PluginUndoableActionController : IProcessesFunctionAdjustment
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginUndoableActionController", SourceLevels.Warning);
        private readonly RegularAndRegularity m_regularAndRegularity;
        /// <summary>
        /// Null until the first registration. It gates both further registration and sending.
        /// </summary>
        private FunctionId m_beginUndoTransactionFunctionId;
        private readonly SendOnlyAssignerControl m_beginUndoTransactionSwitchControl;

        public PluginUndoableActionController(RegularAndRegularity regularAndRegularity)
        {
            m_regularAndRegularity = regularAndRegularity;
            // The control carries the same regularity and regular as the controller's key.
            m_beginUndoTransactionSwitchControl = new SendOnlyAssignerControl("PluginUndoableActionController.BeginTransaction", regularAndRegularity.Regularity, regularAndRegularity.Regular);
        }

        public void RegisterBeginUndoTransactionFunction(FunctionId beginUndoTransactionFunctionId)
        {
            // A mismatch is only traced; registration still goes ahead below.
            if (beginUndoTransactionFunctionId.Regularity != m_regularAndRegularity.Regularity ||
                beginUndoTransactionFunctionId.Regular != m_regularAndRegularity.Regular)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"RegisterBeginUndoTransactionFunction called but specified Undo function {beginUndoTransactionFunctionId} doesn't match UndoableActionController {m_regularAndRegularity}");
            }
            // Only the first registration is kept. Later ones are traced as errors and ignored.
            if (m_beginUndoTransactionFunctionId == null)
            {
                m_beginUndoTransactionFunctionId = beginUndoTransactionFunctionId;
                // Assigning links the control to the begin-undo function, so its Send calls reach
                // it.
                Assigner.TheAssigner.AssignById(m_beginUndoTransactionSwitchControl, beginUndoTransactionFunctionId);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"RegisterBeginUndoTransactionFunction called with {beginUndoTransactionFunctionId} for {m_regularAndRegularity}, but {m_beginUndoTransactionFunctionId} has already been registered");
            }
        }

        void IProcessesFunctionAdjustment.AdjustmentStarted(AudioParameterAssignerFunction adjustedFunction)
        {
            // Any Undoable adjusted function starts a transaction; no identity check is made here.
            if (adjustedFunction.Undoable)
            {
                SendNewUndoTransactionRequestToPlugin();
            }
        }

        void IProcessesFunctionAdjustment.AdjustmentEnded(AudioParameterAssignerFunction adjustedFunction)
        {
        }

        private void SendNewUndoTransactionRequestToPlugin()
        {
            if (m_beginUndoTransactionFunctionId == null)
            {
                // Until a function is registered, adjustments only produce this error trace.
                s_trace.TraceEvent(TraceEventType.Error,
                    $"SendNewUndoTransactionRequestToPlugin called for {m_regularAndRegularity}, but no Undo function has been registered");
            }
            else
            {
                // A full switch cycle is sent in this order: PrePress, Press, Release.
                m_beginUndoTransactionSwitchControl.Send(SwitchValueEventArgs.PrePress);
                m_beginUndoTransactionSwitchControl.Send(SwitchValueEventArgs.Press);
                m_beginUndoTransactionSwitchControl.Send(SwitchValueEventArgs.Release);
            }
        }
    }

    class PluginUndoableActionControllerStore : Singleton<PluginUndoableActionControllerStore>
    {
        /// <summary>
        /// Keyed by RegularAndRegularity, so lookups rely on that type's equality.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, PluginUndoableActionController> m_pluginUndoableActionControllers =
            new Dictionary<RegularAndRegularity, PluginUndoableActionController>();
        private readonly object m_dataLock = new object();

        public PluginUndoableActionController GetPluginUndoableActionController(AssignerRegularity regularity, int regular)
        {
            return GetPluginUndoableActionController(new RegularAndRegularity(regularity, regular));
        }

        public PluginUndoableActionController GetPluginUndoableActionController(RegularAndRegularity regularAndRegularity)
        {
            lock (m_dataLock)
            {
                // Get-or-add runs under the lock, so concurrent callers with the same key get one
                // shared controller.
                if (!m_pluginUndoableActionControllers.TryGetValue(regularAndRegularity, out var controller))
                {
                    controller = new PluginUndoableActionController(regularAndRegularity);
                    m_pluginUndoableActionControllers.Add(regularAndRegularity, controller);
                }

                return controller;
            }
        }
    }
}
