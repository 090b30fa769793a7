/*
 * Binds an assigner function to one parameter of a remote plugin and relays values both ways. The
 * function name is hashed into three message keys: one for the parameter value, one for its
 * gesture events and one for its automation actions. Messages from the plugin are decoded by
 * HandleNewPluginPrepareData and HandleNewPluginValueData, wrapped in PluginData items and put on
 * one static queue shared by every instance. That queue's callback applies each item to the
 * function that owns it. Control input goes the other way through Input, which tracks whether the
 * parameter is being adjusted, tells the adjustment processors when adjustment starts and ends,
 * and serialises the value to the plugin over the current connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using ProtoBuf;
using PRIRORA.DrameTia;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Hashing;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{

    /// <summary>
    /// Subclasses supply the value handling: DecodeValueMemoryStream turns plugin bytes into
    /// assigner values, ProcessPluginInput applies them, ProcessInputForPlugin turns control input
    /// into plugin data, and DefaultDisplayAs sets how the invalid placeholder state is shown.
    /// </summary>
    public abstract class AudioParameterAssignerFunction : AssignableFunction
    {
        /// <summary>
        /// Declared before s_queue because static initialisers run in text order; moving it below
        /// would hand the queue a null trace source.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AudioParameterAssignerFunction), SourceLevels.Information);

        /// <summary>
        /// Current link to the plugin, or null when there is none. It changes only through
        /// SetPluginRemoteConnection, and SendToPlugin reads it once into a local.
        /// </summary>
        private PluginRemoteConnection m_connection;

        /// <summary>
        /// Base of the queued items. Each item carries its function because the queue and its
        /// callback are static and serve every instance.
        /// </summary>
        private class PluginData
        {
            public AudioParameterAssignerFunction Function { get; }

            public PluginData(AudioParameterAssignerFunction function)
            {
                Function = function;
            }
        }
        /// <summary>
        /// The undo and automation flags travel with the prepare args so that both are applied in
        /// the same dequeue.
        /// </summary>
        private class PluginPrepareData : PluginData
        {
            public PrepareEventArgs PrepareArgs { get; }
            public bool Undoable { get; }
            public bool Automatable { get; }

            public PluginPrepareData(AudioParameterAssignerFunction function, PrepareEventArgs prepareArgs, bool undoable, bool automatable)
                : base(function)
            {
                PrepareArgs = prepareArgs;
                Undoable = undoable;
                Automatable = automatable;
            }
        }
        private class PluginValueData : PluginData
        {
            public ValueEventArgs ValueArgs { get; }

            public PluginValueData(AudioParameterAssignerFunction function, ValueEventArgs valueArgs)
                : base(function)
            {
                ValueArgs = valueArgs;
            }
        }
        /// <summary>
        /// Has no payload: only gesture begins are queued, so the type alone says what happened.
        /// </summary>
        private class PluginGestureBeginData : PluginData
        {
            public PluginGestureBeginData(AudioParameterAssignerFunction function)
                : base(function)
            {
            }
        }

        /// <summary>
        /// One static queue for all instances; QueueCallback is passed in as its callback and
        /// dispatches each item by its runtime type.
        /// </summary>
        private static PcDataQueue<PluginData> s_queue = new PcDataQueue<PluginData>("Single Thread Plugin Data", s_trace, QueueCallback, ThreadPriority.Normal);

        /// <summary>
        /// JUCE hash of the bare function name; incoming values with this key are decoded, and
        /// outgoing parameter values are sent with it.
        /// </summary>
        public long PluginParameterHashId { get; }
        public long GestureEventHashId { get; }
        public long PluginParameterAutomatedActionHashId { get; }
        public bool Undoable { get; private set; }
        public bool Automatable { get; private set; }
        
        protected abstract DisplayAs DefaultDisplayAs { get; }

        /// <summary>
        /// Static, so subscribers hear gesture begins from every plugin parameter; it is raised
        /// from the queue callback with the function as sender.
        /// </summary>
        public static event EventHandler<FunctionIdValueEventArgs> GestureStarted;

        protected AudioParameterAssignerFunction(FunctionId functionId)
            : base(functionId, null)
        {
            PluginParameterHashId = HashingJuce.GetJuceHash(functionId.Name);
            PluginParameterAutomatedActionHashId = HashingJuce.GetJuceHash(functionId.Name + ".AutomationAction");
            GestureEventHashId = HashingJuce.GetJuceHash(functionId.Name + ".GestureEvent");

            // Created with no due time, so it does not fire until UpdateBeingAdjustedFromInput
            // arms it.
            m_adjustmentEndedTimer = new Timer(AdjustmentEndedTimerCallback);

            // Processors are told about adjustment start and end in list order: first the
            // automation controller, then the undo controller fetched from the store for this
            // regularity and regular. Both exist before the function registers itself below.
            m_adjustmentActionProcessors = new List<IProcessesFunctionAdjustment>
            {
                new PluginAutomatableActionController(this),
                Singleton<PluginUndoableActionControllerStore>.Instance.GetPluginUndoableActionController(functionId.Regularity, functionId.Regular),
            };

            ((IAssignerInternals)Assigner.TheAssigner).RegisterFunction(this);
        }

        /// <summary>
        /// Sealed: until the plugin sends prepare data, controls see both input and output invalid,
        /// which also makes Input drop all control input.
        /// </summary>
        protected sealed override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = GetInputOutputInvalidPrepareEventArgs();
            }
        }

        /// <summary>
        /// This is here because it's so common for the INPUT and OUTPUT validity to be the same where both are invalid.
        /// </summary>
        private PrepareEventArgs GetInputOutputInvalidPrepareEventArgs()
        {
            return new PrepareEventArgs
                   {
                       InputValid = InputValidity.Invalid,
                       OutputValid = OutputValidity.Invalid,
                       DisplayAs = DefaultDisplayAs
                   };
        }

        /// <summary>
        /// Decodes now but applies later: the args reach PrepareData only when the queue callback
        /// runs. A null decode, including prepare args of another type, is logged and dropped.
        /// </summary>
        public void HandleNewPluginPrepareData(MemoryStream memStream)
        {
            PrepareEventArgs prepareArgs = DecodePrepareMemoryStream(memStream, out bool undoable, out bool automatable);
            if (prepareArgs != null)
            {
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"HandleNewPluginPrepareData function '{Id}' got prepare data {prepareArgs}");
                }

                // Queue this value to be sent to displays later.
                s_queue.Enqueue(new PluginPrepareData(this, prepareArgs, undoable, automatable));
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleNewPluginPrepareData '{Id}' received NULL value!");
            }
        }

        /// <summary>
        /// The flags are updated even when the args are null. Only non-null args replace
        /// PrepareData and re-prepare every control.
        /// </summary>
        private static void HandlePluginPrepareData(PluginPrepareData pluginPrepareData)
        {
            pluginPrepareData.Function.Undoable = pluginPrepareData.Undoable;
            pluginPrepareData.Function.Automatable = pluginPrepareData.Automatable;
            if (pluginPrepareData.PrepareArgs != null)
            {
                pluginPrepareData.Function.PrepareData = pluginPrepareData.PrepareArgs;
                pluginPrepareData.Function.PrepareAllControls(PrepareDisplayAction.WaitForUpdate);
            }
        }
        
        /// <summary>
        /// The gesture key is tested first; of the gesture events only a begin is queued, and any
        /// other is read and discarded. Values with the parameter key are decoded by the subclass
        /// and queued, and any other key is logged as unhandled.
        /// </summary>
        public void HandleNewPluginValueData(long hashId, MemoryStream memStream)
        {
            if (hashId == GestureEventHashId)
            {
                PluginGestureValueEventArgs gestureEventArgs = Serializer.Deserialize<PluginGestureValueEventArgs>(memStream);
                if (gestureEventArgs.GestureEvent == GestureEventType.GET_GestureBeginEvent)
                {
                    s_queue.Enqueue(new PluginGestureBeginData(this));
                }
                return;
            }

            if (hashId == PluginParameterHashId)
            {
                ValueEventArgs valueEventArgs = DecodeValueMemoryStream(memStream);
                if (valueEventArgs != null)
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"HandleNewPluginValueData function '{Id}' got value {valueEventArgs.ToDisplayString()}");
                    }
                    // Queue this value to be sent to displays later.
                    s_queue.Enqueue(new PluginValueData(this, valueEventArgs));
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleNewPluginValueData '{Id}' received NULL value!");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleNewPluginValueData '{Id}' received unhandled hashid value - {hashId}!");
            }
        }
        private static void HandlePluginValueData(PluginValueData pluginValueData)
        {
            pluginValueData.Function.ProcessPluginInput(pluginValueData.ValueArgs);
        }
        private static void HandlePluginGestureBeginData(PluginGestureBeginData pluginGestureBeginData)
        {
            GestureStarted?.Invoke(pluginGestureBeginData.Function, new FunctionIdValueEventArgs(pluginGestureBeginData.Function.Id));
        }

        /// <summary>
        /// Unknown item types are logged, not thrown, so one bad item does not stop the queue
        /// callback.
        /// </summary>
        private static void QueueCallback(PluginData pluginData)
        {
            if (pluginData is PluginPrepareData pluginPrepareData)
            {
                HandlePluginPrepareData(pluginPrepareData);
            }
            else if (pluginData is PluginValueData pluginValueData)
            {
                HandlePluginValueData(pluginValueData);
            }
            else if (pluginData is PluginGestureBeginData pluginGestureBeginData)
            {
                HandlePluginGestureBeginData(pluginGestureBeginData);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"QueueCallback got data of unexpected type {pluginData}");
            }
        }

        public abstract ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream);

        /// <summary>
        /// The as cast yields null when the converted args are not prepare args;
        /// HandleNewPluginPrepareData then logs a NULL value.
        /// </summary>
        public virtual PrepareEventArgs DecodePrepareMemoryStream(MemoryStream memStream, out bool isUndoable, out bool isAutomatable)
        {
            PluginPrepareEventArgs argsPrepare = Serializer.Deserialize<PluginPrepareEventArgs>(memStream);
            isUndoable = argsPrepare.ParameterIsUndoable;
            isAutomatable = argsPrepare.ParameterIsAutomatable;

            return argsPrepare.GetAsAssignerArgs() as PrepareEventArgs;
        }

        /// <summary>
        /// Both automation messages go to the automation-action key. The result of SendToPlugin is
        /// ignored, so a missing connection shows only in the trace.
        /// </summary>
        public void SendBeginAutomatedActionToPlugin()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} sending BeginAutomatedAction to plugin", Id);
            SendToPlugin(PluginAutomationActionEventArgs.AutomatedActionStart, PluginParameterAutomatedActionHashId);
        }

        public void SendEndAutomatedActionToPlugin()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} sending EndAutomatedAction to plugin", Id);
            SendToPlugin(PluginAutomationActionEventArgs.AutomatedActionEnd, PluginParameterAutomatedActionHashId);
        }

        /// <summary>
        /// Before valid prepare data arrives, input is ignored entirely, including touch tracking.
        /// Touch events change only the adjustment state; other values are converted by the
        /// subclass, and a null conversion sends nothing.
        /// </summary>
        protected internal sealed override void Input(ValueEventArgs e)
        {
            if ((PrepareData != null) &&
                (PrepareData.InputValid == InputValidity.Valid))
            {
                UpdateBeingAdjustedFromInput(e);

                if (!(e is TouchValueEventArgs))
                {
                    PluginDataBridge protoUpload = ProcessInputForPlugin(e);
                    if ((protoUpload != null) && (!SendToPlugin(protoUpload, PluginParameterHashId)))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, string.Format("Input for [{0}] failed to send [{1}]", Id, e));
                    }
                }
            }
        }

        #region AdjustmentActionProcessors

        /// <summary>
        /// Example with no touch: a value at 0 ms starts the adjustment and arms the timer for 500
        /// ms, and a value at 300 ms re-arms it. With no further values, the adjustment ends at 800
        /// ms. With touch, Touch stops the timer, values while touched don't re-arm it, and
        /// releasing ends the adjustment at once.
        /// </summary>
        private void UpdateBeingAdjustedFromInput(ValueEventArgs e)
        {
            bool adjusting;

            if (e is TouchValueEventArgs tve)
            {
                m_touched = tve.TouchValue == TouchEventType.Touch;
                adjusting = m_touched;
                m_adjustmentEndedTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else
            {
                adjusting = true;

                // There's no touch event for non-touch controls so we'll just start a timeout.
                if (!m_touched)
                {
                    m_adjustmentEndedTimer?.Change(AdjustmentEndTimeoutMs, Timeout.Infinite);
                }
            }

            SetBeingAdjusted(adjusting);
        }

        /// <summary>
        /// Acts only on transitions, so a stream of values while adjusting calls AdjustmentStarted
        /// once. It is also reached from the timer thread.
        /// </summary>
        private void SetBeingAdjusted(bool beingAdjusted)
        {
            if (beingAdjusted != m_beingAdjusted)
            {
                m_beingAdjusted = beingAdjusted;

                if (m_adjustmentActionProcessors != null)
                {
                    foreach (IProcessesFunctionAdjustment adjustmentProcessor in m_adjustmentActionProcessors)
                    {
                        if (m_beingAdjusted)
                        {
                            adjustmentProcessor.AdjustmentStarted(this);
                        }
                        else
                        {
                            adjustmentProcessor.AdjustmentEnded(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Exceptions are logged and rethrown only when the process
        /// is set to terminate on unhandled exceptions. The debug name is cleared on every path.
        /// </summary>
        private void AdjustmentEndedTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(AdjustmentEndedTimerCallback));
                SetBeingAdjusted(false);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(AdjustmentEndedTimerCallback)} for {Id} failed with {ex}");

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        #endregion

        /// <summary>
        /// Only a change does anything. Losing the connection invalidates the prepare data; a new
        /// connection does nothing more here until the plugin sends prepare data.
        /// </summary>
        public void SetPluginRemoteConnection(PluginRemoteConnection conn)
        {
            if (m_connection != conn)
            {
                m_connection = conn;
                if (m_connection == null)
                {
                    OnRemoteConnectionRemoved();
                }
            }
        }


        /// <summary>
        /// While true, non-touch input does not arm the timeout, so only the touch release ends the
        /// adjustment.
        /// </summary>
        private bool m_touched = false;
        private bool m_beingAdjusted;
        /// <summary>
        /// Quiet time after the last non-touch value before the adjustment counts as ended.
        /// </summary>
        private const int AdjustmentEndTimeoutMs = 500;
        private readonly Timer m_adjustmentEndedTimer;
        private readonly List<IProcessesFunctionAdjustment> m_adjustmentActionProcessors;

        /// <summary>
        /// If the plugin connection goes away then the prepare data becomes invalid.
        /// </summary>
        protected virtual void OnRemoteConnectionRemoved()
        {
            // The cached value is cleared without sending it. The invalid prepare data set next
            // makes Input drop control input until the plugin prepares again.
            ClearLastDisplayedValueWithoutSending();
            PrepareData = GetInputOutputInvalidPrepareEventArgs();
            PrepareAllControls(PrepareDisplayAction.Defer);
        }

        public abstract void ProcessPluginInput(ValueEventArgs valueToProcess);

        protected abstract PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs);

        /// <summary>
        /// Copies the connection to a local so that a concurrent change cannot swap it mid-send.
        /// Returns the send result only when connected; no connection, a closed connection or any
        /// exception gives false after a trace.
        /// </summary>
        protected bool SendToPlugin(PluginDataBridge pluginData, long sendTo)
        {
            try
            {
                PluginRemoteConnection conn = m_connection;
                if (conn != null)
                {
                    byte[] bytes = null;
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        Serializer.Serialize(ms, pluginData);
                        bytes = ms.ToArray();
                    }

                    if (conn.Connected)
                    {
                        // A failed send logs an error and writes the current stack trace to the
                        // console.
                        bool rc = conn.SendNewMessage(EMessageEventType.EMET_ValueArgsUpdate, sendTo, bytes);
                        if (!rc)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendToPlugin: Failed for [{0}]", Id));
                            Console.WriteLine(Environment.StackTrace);
                        }
                        return rc;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("SendToPlugin: Requested for [{0}] but connection is not connected.", Id));
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SendToPlugin: Requested for [{0}] but there's no plugin connection available.", Id));
                }
            }
            catch(Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendToPlugin: For [{0}] threw exception {1}", Id, ex));
            }
            return false;
        }
    }
}
