/*
 * Event argument types raised for plugin parameter changes, each holding the PluginProxy the
 * change belongs to. The int variant carries the parameter, its previous and new value, and the
 * receive status that IntParameter.ReceiveCurValueFromPlugin works out. The string variant carries
 * only text.
 */
using System;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class PluginParameterEventArgs : EventArgs
    {
        protected PluginParameterEventArgs(PluginProxy info)
        {
            Info = info;
        }

        public PluginProxy Info { get; }
    }

    /// <summary>
    /// Built by IntParameter.ReceiveCurValueFromPlugin. PreviousValue and Value may be equal when
    /// the plugin re-reports an unchanged value.
    /// </summary>
    public class IntParameterEventArgs : PluginParameterEventArgs
    {
        public IntParameterEventArgs(PluginProxy info, IntParam param, int oldValue, int newValue, IntParameter.RxValueStatus status)
            : base(info)
        {
            Param = param;
            PreviousValue = oldValue;
            Value = newValue;
            Status = status;
        }

        public IntParam Param { get; }
        public int PreviousValue { get; }
        public int Value { get; }
        public IntParameter.RxValueStatus Status { get; }

        public override string ToString()
        {
            return $"{Param} OldValue={PreviousValue} NewValue={Value} Status={Status}";
        }
    }

    public class StringParameterEventArgs : PluginParameterEventArgs
    {
        public StringParameterEventArgs(PluginProxy info, string text)
            : base(info)
        {
            Text = text;
        }

        public string Text { get; }

        /// <summary>
        /// Returns only the text, unlike the int variant, which also names its parameter and
        /// status.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
