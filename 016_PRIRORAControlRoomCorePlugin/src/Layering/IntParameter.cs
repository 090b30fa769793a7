/*
 * Tracks one integer parameter of a plugin, holding both the value the plugin last reported and
 * any value sent to it that the plugin has not yet echoed back. ReceiveCurValueFromPlugin stores
 * each incoming value, works out a receive status against the pending send, and returns event args
 * carrying the old value, the new value and that status. SendNewValueToPlugin forwards a value
 * through the proxy unless it would be redundant, and records it as pending until a matching value
 * arrives. The static IsAtDefaultValue checks a value against the default accepted for its
 * parameter.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class IntParameter
    {
        /// <summary>
        /// Describes how the most recent received value relates to this object's history: first
        /// value, echo of a pending send, or anything else.
        /// </summary>
        public enum RxValueStatus
        {
            Unset = 0,
            InitialPluginValue,
            UnsolicitedValue,
            PendingRequestCompleted
        }

        public const int DefaultPluginPositionVal = -1;

        public IntParameter(IntParam param, PluginProxy proxy)
        {
            Param = param;
            m_proxy = proxy;
        }

        public IntParam Param { get; }
        public int CurPluginValue { get; private set; }
        public int? LastSendValue { get; private set; }
        public RxValueStatus LastRxStatus { get; private set; }

        public IntParameterEventArgs ReceiveCurValueFromPlugin(int value)
        {
            int oldValue = CurPluginValue;
            CurPluginValue = value;

            // Only an exact echo completes the pending send. For example, after sending 5 a report
            // of 5 clears LastSendValue and gives PendingRequestCompleted, while a report of 3
            // leaves LastSendValue at 5 and gives UnsolicitedValue.
            if (LastSendValue == value)
            {
                LastSendValue = null;
                LastRxStatus = RxValueStatus.PendingRequestCompleted;
            }
            else
            {
                // InitialPluginValue is given only while the status is still Unset. Nothing sets
                // it back to Unset, so every later value that is not an echo is UnsolicitedValue.
                LastRxStatus = (LastRxStatus == RxValueStatus.Unset) ? RxValueStatus.InitialPluginValue : RxValueStatus.UnsolicitedValue;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"ReceiveCurValueFromPlugin {m_proxy.PluginRegular} called for {Param} with {oldValue}->{CurPluginValue} Status {LastRxStatus} LastSendValue {LastSendValue}");

            return new IntParameterEventArgs(m_proxy, Param, oldValue, CurPluginValue, LastRxStatus);
        }

        public bool SendNewValueToPlugin(int value)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"SendNewValueToPlugin called for {Param} with {value}");
            if (IsValidParamForSend(Param))
            {
                // Skips the send when the plugin already holds the value with nothing else in
                // flight, or the same value is still in flight, so repeated requests do not flood the plugin.
                if ((value != LastSendValue) && ((value != CurPluginValue) || LastSendValue.HasValue))
                {
                    m_proxy.ControlsAndFunctions.SendIntValue(Param, value);
                    LastSendValue = value;
                    return true;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SendNewValueToPlugin Param {Param} is not valid to send {value}");
            }
            return false;
        }

        /// <summary>
        /// True from a successful send until the plugin reports that same value.
        /// </summary>
        public bool PendingValueChanges => LastSendValue.HasValue;

        public bool IsAtDefaultValue()
        {
            return IsAtDefaultValue(Param, CurPluginValue);
        }

        public static bool IsAtDefaultValue(IntParam param, int paramValue)
        {
            switch (param)
            {
                case IntParam.SessionCount:
                case IntParam.GroupIdAndRandomId:
                case IntParam.PluginPositionNumber:
                case IntParam.PeerPluginPositionNumber:
                    // Both 0 and -1 count as default for these parameters (-1 is
                    // DefaultPluginPositionVal); the others accept only 0.
                    return (paramValue == 0) || (paramValue == -1);
                case IntParam.UniqueId:
                case IntParam.PluginVersion:
                    return (paramValue == 0);
                // Any parameter other than the six listed throws, so add new IntParam members here
                // before calling this with them.
                default:
                    throw new ArgumentException($"Bad arg for IsAtDefaultValue ({param})");
            }
        }

        /// <summary>
        /// Every parameter except SessionCount may be sent; a SessionCount send is logged as an
        /// error and returns false.
        /// </summary>
        private static bool IsValidParamForSend(IntParam param)
        {
            return (param != IntParam.SessionCount);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IntParameter", SourceLevels.Warning);

        private readonly PluginProxy m_proxy;
    }
}
