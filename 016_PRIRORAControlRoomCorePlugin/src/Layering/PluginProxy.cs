/*
 * Holds one plugin instance's parameters as the plugin reports them and tracks its initialisation
 * state. Incoming PluginParameterUpdateData goes through HandleParameterUpdateData, which creates
 * one PluginProxyParameter per parameter the first time it is seen, records the value and raises
 * ParameterChanged. Sends go the other way through the same PluginProxyParameter and are refused
 * until every parameter named by ControlsAndFunctions has arrived at least once. Derived classes
 * supply the validity checks that UpdateInitStatus uses to step the status, and the hook that runs
 * after each accepted send. The flags PluginInitStateUpdated and HasDisplayUpdate feed
 * RequiresRedisplaying and are cleared on every parameter change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class PluginProxy
    {
        protected PluginProxy(PluginInstantiationData instantiationData)
        {
            InstantiationData = instantiationData;
        }

        /// <summary>
        /// Only SetInitStatus writes this, and only together with CurInitStatus, so it holds the
        /// status from before the latest real transition.
        /// </summary>
        public PluginInitStatus PrevInitStatus { get; private set; }
        public PluginInitStatus CurInitStatus { get; private set; }

        public bool NewlyInitialised => CurInitStatus is PluginInitStatus.InitialisedWithDefaultValues or PluginInitStatus.InitialisedWithSessionValues;

        public bool InitialisedForDisplaying => NewlyInitialised || CurInitStatus == PluginInitStatus.PostInit;

        protected abstract void OnParameterSentToPlugin(PluginParam param);
        protected PluginInstantiationData InstantiationData { get; }

        public event EventHandler<PluginProxyParameterEventArgs> ParameterChanged;

        public RegularAndRegularity PluginRegularAndRegularity => InstantiationData.PluginRegularAndRegularity;
        public PluginInformationControlsAndFunctions ControlsAndFunctions => InstantiationData.ControlsAndFunctions;
        public PluginHost Host => InstantiationData.Host;

        public AssignerRegularity PluginRegularity => PluginRegularAndRegularity.Regularity;
        public int PluginRegular => PluginRegularAndRegularity.Regular;

        public long InstantiationTime => InstantiationData.InstantiationTime;

        /// <summary>
        /// Becomes true once Parameters holds a key for every entry of
        /// ControlsAndFunctions.AllPluginParameters. Both send methods and SendRequestsPending
        /// return false until then.
        /// </summary>
        public bool AllInitialParametersReceived { get; private set; }

        /// <summary>
        /// Keyed by parameter. An entry exists only after the plugin has reported that parameter
        /// once.
        /// </summary>
        protected Dictionary<PluginParam, PluginProxyParameter> Parameters { get; } = new();

        public bool PluginInitStateUpdated { get; protected set; }
        public bool HasDisplayUpdate { get; protected set; }

        protected IReadOnlyList<PluginParam> AllSessionSavedParameters { get; set; }

        /// <summary>
        /// Setting the status it already has does nothing, so repeats neither overwrite
        /// PrevInitStatus nor raise PluginInitStateUpdated.
        /// </summary>
        protected void SetInitStatus(PluginInitStatus initStatus)
        {
            if (CurInitStatus != initStatus)
            {
                PrevInitStatus = CurInitStatus;
                CurInitStatus = initStatus;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SetInitStatus on {PluginRegularAndRegularity} from {PrevInitStatus} to {CurInitStatus}");
                PluginInitStateUpdated = true;
            }
        }

        protected static readonly SeverityTraceSource s_trace = new("PluginProxy", SourceLevels.Information);

        /// <summary>
        /// Returns null when the parameter has not been reported, is not the text parameter, or its
        /// current value is not a text value.
        /// </summary>
        public string GetCurTextParamValue(PluginParam param)
        {
            if (Parameters.TryGetValue(param, out var p) && param.IsTextParam())
            {
                if (p.CurPluginValue is TextValueEventArgs text)
                {
                    return text.TxtValue;
                }
            }
            return null;
        }

        public int? GetCurIntParamValue(PluginParam param)
        {
            if (Parameters.TryGetValue(param, out var p) && param.IsIntegerParam())
            {
                if (p.CurPluginValue is IntValueEventArgs i)
                {
                    return i.IntValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false without sending before all initial parameters are in, or for a parameter
        /// that has not been reported. Otherwise it returns the result of
        /// PluginProxyParameter.SendNewValueToPlugin, and only an accepted send runs
        /// OnParameterSentToPlugin.
        /// </summary>
        public bool SendIntParamValueToPlugin(PluginParam param, int value)
        {
            if (AllInitialParametersReceived && Parameters.TryGetValue(param, out var p))
            {
                var ok = p.SendNewValueToPlugin(new IntValueEventArgs(value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendIntParamValueToPlugin for {PluginRegularAndRegularity} with {param} value {value}, returned {ok}");
                if (ok)
                {
                    OnParameterSentToPlugin(param);
                }
                return ok;
            }
            return false;
        }

        public bool SendTextParamValueToPlugin(PluginParam param, string value)
        {
            if (AllInitialParametersReceived && Parameters.TryGetValue(param, out var p))
            {
                var ok = p.SendNewValueToPlugin(new TextValueEventArgs(value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendTextParamValueToPlugin for {PluginRegularAndRegularity} with {param} value {value}, returned {ok}");
                if (ok)
                {
                    OnParameterSentToPlugin(param);
                }
                return ok;
            }
            return false;
        }

        /// <summary>
        /// True when the proxy has just reached an initialised state and its status changed after
        /// the last parameter change. Also true when it is displayable and a display update is
        /// flagged. HandleParameterChange clears both flags.
        /// </summary>
        public virtual bool RequiresRedisplaying()
        {
            return (NewlyInitialised && PluginInitStateUpdated) || (InitialisedForDisplaying && HasDisplayUpdate);
        }

        public int? GetIntParamLastSentValue(PluginParam param)
        {
            if (Parameters.TryGetValue(param, out var p) && param.IsIntegerParam())
            {
                if (p.LastSendValue is IntValueEventArgs i)
                {
                    return i.IntValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Stays true while any parameter has a sent value that the plugin has not yet reported
        /// back.
        /// </summary>
        public bool SendRequestsPending()
        {
            return AllInitialParametersReceived && Parameters.Values.Any(p => p.ValueInTransit);
        }

        public void HandleParameterUpdateData(PluginParameterUpdateData data)
        {
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"HandleParameterUpdateData {PluginRegularAndRegularity} called with {data}");
            }

            // Completeness is recomputed only when a new parameter appears, because a report for
            // an existing key cannot change it.
            if (!Parameters.TryGetValue(data.Param, out var p))
            {
                p = new(data.Param, this);
                Parameters.Add(data.Param, p);
                UpdateAllInitialParametersReceived();
            }

            var args = p.ReceiveCurValueFromPlugin(data.Value);
            // The change is raised after ReceiveCurValueFromPlugin has stored the value, so
            // handlers that call GetCurIntParamValue see the new value.
            HandleParameterChange(args);
        }

        private void UpdateAllInitialParametersReceived()
        {
            var holdStatus = AllInitialParametersReceived;
            // If AllPluginParameters is empty, this becomes true as soon as the first parameter
            // arrives. The trace below fires only on the change from false to true.
            AllInitialParametersReceived = ControlsAndFunctions.AllPluginParameters.All(p => Parameters.ContainsKey(p));
            if (holdStatus != AllInitialParametersReceived && AllInitialParametersReceived)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateAllInitialParametersReceived for \"{InstantiationData}\"");
            }
        }

        /// <summary>
        /// Moves at most one step per call. NewlyConnected goes to Initialising. Initialising goes
        /// to session values when the session-saved check passes, or else to default values when
        /// the default check passes. Default values can later move up to session values. Any other
        /// status, or failing checks, leave it unchanged.
        /// </summary>
        protected virtual void UpdateInitStatus()
        {
            switch (CurInitStatus)
            {
                case PluginInitStatus.NewlyConnected:
                    SetInitStatus(PluginInitStatus.Initialising);
                    break;

                // These cases are tried in order, so when both checks pass, session values win
                // over defaults.
                case PluginInitStatus.Initialising when HasValidSessionSavedParameters():
                    SetInitStatus(PluginInitStatus.InitialisedWithSessionValues);
                    break;

                case PluginInitStatus.Initialising when HasValidDefaultParameters():
                    SetInitStatus(PluginInitStatus.InitialisedWithDefaultValues);
                    break;

                case PluginInitStatus.InitialisedWithDefaultValues when HasValidSessionSavedParameters():
                    SetInitStatus(PluginInitStatus.InitialisedWithSessionValues);
                    break;
            }
        }

        protected abstract bool HasValidSessionSavedParameters();
        protected abstract bool HasValidDefaultParameters();

        /// <summary>
        /// This clears the display flags, so an override that sets them has to do so after calling
        /// this base method or its settings are lost.
        /// </summary>
        protected virtual void HandleParameterChange(PluginProxyParameterEventArgs e)
        {
            ParameterChanged?.Invoke(this, e);
            PluginInitStateUpdated = false;
            HasDisplayUpdate = false;
        }

        /// <summary>
        /// Shows "-" when no integer value has been sent for the parameter, which includes every
        /// text parameter.
        /// </summary>
        public string LastSendDiagStatusStr(PluginParam param)
        {
            var s = GetIntParamLastSentValue(param);
            return s == null ? "-" : $"{s.Value}";
        }

        public override string ToString()
        {
            return $"\"{InstantiationData}\"";
        }
    }
}
