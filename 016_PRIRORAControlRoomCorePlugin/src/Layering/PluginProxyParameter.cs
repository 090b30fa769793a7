/*
 * Tracks one parameter of one plugin in both directions: the value the plugin last reported, the
 * value last sent to it, whether that send still awaits its echo, and how the latest report
 * relates to the send. PluginProxy creates one instance per parameter, passes reports to
 * ReceiveCurValueFromPlugin and sends through SendNewValueToPlugin, which forwards to
 * ControlsAndFunctions.SendValueToPlugin. A send stays in transit until the plugin reports a value
 * equal to it. The static helpers check and format values according to the parameter's kind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginProxyParameter
    {
        public PluginProxyParameter(PluginParam param, PluginProxy proxy)
        {
            Param = param;
            m_proxy = proxy;
        }

        public PluginParam Param { get; }
        public ValueEventArgs CurPluginValue { get; private set; }
        public ValueEventArgs LastSendValue { get; private set; }
        public bool ValueInTransit { get; private set; }
        public RxValueStatus LastRxStatus { get; private set; }

        public PluginProxyParameterEventArgs ReceiveCurValueFromPlugin(ValueEventArgs value)
        {
            var oldVal = CurPluginValue;
            CurPluginValue = value;

            // object.Equals is used here, so a null LastSendValue matches only a null report;
            // otherwise the value type's own Equals decides what counts as the echo.
            if (Equals(LastSendValue, value))
            {
                ValueInTransit = false;
                LastRxStatus = RxValueStatus.PendingRequestCompleted;
            }
            else
            {
                // The first report with no matching send is marked Unsolicited and every later
                // mismatch Subsequent. A mismatch leaves ValueInTransit set, so an earlier send
                // stays pending until its own value comes back.
                LastRxStatus = LastRxStatus == RxValueStatus.Unset ? RxValueStatus.UnsolicitedValue : RxValueStatus.SubsequentValue;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"ReceiveCurValueFromPlugin {m_proxy.PluginRegular} called for {Param} with {oldVal}->{CurPluginValue} Status {LastRxStatus} LastSendValue {LastSendValue}");

            // The event args hold both the value before this report and the new one, so listeners
            // can compare them.
            return new(m_proxy, Param, oldVal, CurPluginValue, LastRxStatus);
        }

        /// <summary>
        /// Returns true only when the value is actually handed to the plugin; failed validation and
        /// suppressed repeats both return false.
        /// </summary>
        public bool SendNewValueToPlugin(ValueEventArgs value)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"SendNewValueToPlugin called for {Param} with new={value} cur={CurPluginValue} last={LastSendValue}");
            var success = false;
            // The value's type must fit the parameter's kind, and the parameters in
            // s_invalidSendParams are never sent.
            if (IsValidParamAndValue(Param, value) && IsValidParamForSend(Param))
            {
                // Nothing is sent when the plugin already holds the value and no other value is
                // in flight.
                if (!value.Equals(CurPluginValue) || ValueInTransit)
                {
                    // Repeating the same send is suppressed while it awaits its echo, unless the plugin
                    // has only reported a value without being asked, in which case the send is allowed again.
                    if (LastRxStatus == RxValueStatus.UnsolicitedValue || !ValueInTransit || !value.Equals(LastSendValue))
                    {
                        // Example: with current value 3 and nothing in transit, sending 5 goes out
                        // and is marked in transit. Sending 5 again before the echo is refused.
                        // Sending 3 in the meantime differs from the last sent value, so it goes
                        // out.
                        m_proxy.ControlsAndFunctions.SendValueToPlugin(Param, value);
                        LastSendValue = value;
                        // Only a matching report in ReceiveCurValueFromPlugin clears this flag
                        // again.
                        ValueInTransit = true;
                        success = true;
                    }
                }
                else
                {
                    // Reached when the new value equals the current one and nothing is in transit.
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendNewValueToPlugin Param {0}: value {1} matches the last sent value", Param, value);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SendNewValueToPlugin Param {Param} is not valid to send {value}");
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"SendNewValueToPlugin called for {Param} with {value}, returning {success}");
            return success;
        }

        public bool IsAtDefaultValue()
        {
            return IsAtDefaultValue(Param, CurPluginValue);
        }

        /// <summary>
        /// A null value, a non-integer parameter or a non-integer value gives false. TrackIndex and
        /// GuiPositionInfo count both 0 and -1 as default, and the other integer parameters count
        /// only 0.
        /// </summary>
        public static bool IsAtDefaultValue(PluginParam param, ValueEventArgs paramValue)
        {
            if (paramValue == null)
            {
                return false;
            }

            if (param.IsIntegerParam() && paramValue is IntValueEventArgs paramInt)
            {
                switch (param)
                {
                    case PluginParam.TrackIndex:
                    case PluginParam.GuiPositionInfo:
                        return paramInt.IntValue == 0 || paramInt.IntValue == -1;

                    case PluginParam.PluginIdent:
                    case PluginParam.SessionId:
                    case PluginParam.GroupSense:
                    case PluginParam.UniqueId:
                        return paramInt.IntValue == 0;

                    // Throws for any integer parameter not listed above, so adding a parameter to
                    // s_intParams also needs a case here.
                    default:
                        throw new ArgumentException($"Bad arg for IsAtDefaultValue ({param})");
                }
            }

            s_trace.TraceEvent(TraceEventType.Warning, 0, $"IsAtDefaultValue: bad value or parameter {paramValue.GetType()} {param}");
            return false;
        }

        private static bool IsValidParamAndValue(PluginParam param, ValueEventArgs paramValue)
        {
            if (param.IsIntegerParam() && paramValue is IntValueEventArgs)
            {
                return true;
            }

            if (param.IsTextParam() && paramValue is TextValueEventArgs)
            {
                return true;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"IsValidParamAndValue: bad paramValue or parameter {paramValue.GetType()} {param}");

            return false;
        }

        public static int? GetIntParameterValue(PluginParam param, ValueEventArgs paramValue)
        {
            // Null when the parameter is not an integer parameter or the value is not an integer
            // value, null included.
            return param.IsIntegerParam() ? (paramValue as IntValueEventArgs)?.IntValue : default;
        }

        public static string GetTextParameterValue(PluginParam param, ValueEventArgs paramValue)
        {
            return param.IsTextParam() ? (paramValue as TextValueEventArgs)?.TxtValue : default;
        }

        /// <summary>
        /// Gives "null" when the value is missing or has the wrong type, and "ERROR" for a
        /// parameter that is neither text nor integer.
        /// </summary>
        public static string GetValueDebugStr(PluginParam param, ValueEventArgs args)
        {
            if (param.IsTextParam()) return GetTextParameterValue(param, args) ?? "null";
            if (param.IsIntegerParam())
            {
                var isValue = GetIntParameterValue(param, args);
                return !isValue.HasValue ? "null" : $"{isValue}";
            }
            return "ERROR";
        }

        private static bool IsValidParamForSend(PluginParam param)
        {
            if (s_invalidSendParams.Contains(param))
            {
                s_trace.TraceEvent(TraceEventType.Error, "IsValidParamAndValue: Cannot use parameter " + param);
                return false;
            }
            return true;
        }

        private static readonly SeverityTraceSource s_trace = new(
            nameof(PluginProxyParameter),
            SourceLevels.Warning);

        private readonly PluginProxy m_proxy;
        /// <summary>
        /// Parameters in this set are refused by SendNewValueToPlugin even when the value has the
        /// right type.
        /// </summary>
        private static readonly HashSet<PluginParam> s_invalidSendParams = new() { PluginParam.TrackIndex, PluginParam.TrackName };
    }
}
