/*
 * Exposes an enum-typed parameter that travels to and from the plugin as a real number. Decoding
 * wraps the real prepare and value args in enum-typed args. Sending converts enum entries back to
 * reals, and a reset sends the default value stored by the base prepare decode. An optional list
 * of valid entries restricts what is sent and is copied into the prepare args for displays.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    internal class PluginEnumFromRealAssignerFunction<TEnum> : PluginRealAssignerFunction where TEnum : struct
    {
        private readonly TEnum[] m_validEnumEntries;
        /// <summary>
        /// Built only when a list is given; null means every enum value is accepted.
        /// </summary>
        private readonly HashSet<TEnum> m_validEnumEntriesSet;

        public PluginEnumFromRealAssignerFunction(FunctionId functionId, TEnum[] validEnumEntries = null)
            : base(functionId)
        {
            m_validEnumEntries = validEnumEntries;
            if (m_validEnumEntries != null)
            {
                m_validEnumEntriesSet = new HashSet<TEnum>(m_validEnumEntries);
            }
        }

        public override PrepareEventArgs DecodePrepareMemoryStream(MemoryStream memStream, out bool isUndoable, out bool isAutomatable)
        {
            var enumPrepareEventArgs = new EnumPrepareEventArgs<TEnum>();
            // The base decode reads the flags and sets DefaultValue, so it must run before the
            // fields are copied.
            var prepareEventArgs = base.DecodePrepareMemoryStream(memStream, out isUndoable, out isAutomatable);
            enumPrepareEventArgs.BaseColour = prepareEventArgs.BaseColour;
            enumPrepareEventArgs.InputValid = prepareEventArgs.InputValid;
            enumPrepareEventArgs.OutputValid = prepareEventArgs.OutputValid;
            enumPrepareEventArgs.Legends = prepareEventArgs.Legends;
            enumPrepareEventArgs.DisplayUnits = prepareEventArgs.DisplayUnits;
            // DisplayAs is forced to EnumFromReal whatever was decoded, and ValidEnumEntries may
            // be null.
            enumPrepareEventArgs.DisplayAs = DisplayAs.EnumFromReal;
            enumPrepareEventArgs.ValidEnumEntries = m_validEnumEntries;

            return enumPrepareEventArgs;
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            var realValueEventArgs = base.DecodeValueMemoryStream(memStream) as RealValueEventArgs;
            // The real value is converted through RealValueAsInt, so a real of 2 becomes the enum
            // entry with value 2. The base result must be a RealValueEventArgs for this to work.
            var enumValueEventArgs = EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(realValueEventArgs.RealValueAsInt);

            // An entry outside the valid set is only logged; the enum args are still returned to
            // the caller.
            if (m_validEnumEntriesSet != null && !m_validEnumEntriesSet.Contains(enumValueEventArgs.EnumValue))
            {
                s_trace.TraceEvent(TraceEventType.Error, "PluginEnumFromRealAssignerFunction.DecodeValueMemoryStream received invalid enum entry {0}",
                    enumValueEventArgs.EnumValue);
            }

            return enumValueEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            PluginDataBridge result = null;
            // This should be called when a command of any type is received.

            if (assignerValueEventArgs is EnumValueEventArgs<TEnum> enumValueEventArgs)
            {
                // make sure the enum entry is valid
                if (m_validEnumEntriesSet == null || m_validEnumEntriesSet.Contains(enumValueEventArgs.EnumValue))
                {
                    // The enum's integer value is sent as a double, so an entry with value 3 goes
                    // out as 3.0.
                    var realValueEventArgs = new RealValueEventArgs((double)enumValueEventArgs.EnumValueAsInt);
                    var pluginRealValueEventArgs = new PluginRealValueEventArgs();
                    pluginRealValueEventArgs.ConfigureFromAssignerArgs(realValueEventArgs);
                    result = pluginRealValueEventArgs;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "PluginEnumFromRealAssignerFunction.Input received invalid enum entry {0}.",
                        enumValueEventArgs.EnumValue);
                }
            }
            else if (assignerValueEventArgs is ResetValueEventArgs resetValueEventArgs)
            {
                var realValueEventArgs = new PluginRealValueEventArgs();
                realValueEventArgs.ConfigureFromAssignerArgs(resetValueEventArgs);
                // Reset replaces whatever value came with the reset args with the default from the
                // last decoded prepare, or 0 if none has been decoded yet.
                realValueEventArgs.RealValue = DefaultValue;
                result = realValueEventArgs;
            }
            else
            {
                // Any other type leaves result null.
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "PluginEnumFromRealAssignerFunction.Input received a ValueEventArgs of unsupported type {0}.", assignerValueEventArgs.GetType());
            }

            return result;
        }
    }
}
