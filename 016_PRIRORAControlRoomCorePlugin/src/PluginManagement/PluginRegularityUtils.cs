/*
 * Maps each supported plugin type to its assigner regularity and back. It uses a fixed forward
 * table and a reverse table that the static constructor builds once. Both lookups are extension
 * methods that trace an error and return a fallback value for unmapped input.
 */
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public static class PluginRegularityUtils
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( nameof(PluginRegularityUtils) );
        /// <summary>
        /// Five entries; a plugin type missing here falls back to DAW_Generic. Each regularity may
        /// appear only once, so the reverse table stays 1:1.
        /// </summary>
        private static readonly Dictionary<PluginType, AssignerRegularity> s_regularityFromPluginType = new Dictionary<PluginType, AssignerRegularity>
        {
            { PluginType.EPT_NativeChannelStrip, AssignerRegularity.PriroraChannelStrip },
            { PluginType.EPT_NativeBusComp, AssignerRegularity.BusComp },
            { PluginType.EPT_4k_B, AssignerRegularity.BusComp4k },
            { PluginType.EPT_4k_E, AssignerRegularity.VST3Channelstrip4k },
            { PluginType.EPT_Meter, AssignerRegularity.PriroraMeter }
        };

        private static readonly Dictionary<AssignerRegularity, PluginType> s_pluginTypeFromRegularity = new Dictionary<AssignerRegularity, PluginType>();

        /// <summary>
        /// Builds a new list on every access, in the forward dictionary's enumeration order.
        /// </summary>
        public static IReadOnlyList<AssignerRegularity> ValidPluginRegularities => s_regularityFromPluginType.Values.ToList();

        static PluginRegularityUtils()
        {
            foreach ( var v in s_regularityFromPluginType )
            {
                // If two types shared a regularity, this assert would fire, and Add on the next
                // line would throw on the duplicate key.
                PriroraAssert.Assert( !s_pluginTypeFromRegularity.ContainsKey( v.Value ), "Mapping from Regularity to PluginType must be 1:1" );

                s_pluginTypeFromRegularity.Add( v.Value, v.Key );
            }
        }

        public static AssignerRegularity GetRegularityForPluginType(this PluginType type)
        {
            if ( s_regularityFromPluginType.TryGetValue( type, out var regularity ) )
            {
                return regularity;
            }

            s_trace.TraceEvent( TraceEventType.Error, 0, "Unexpected plugin type " + type );
            // DAW_Generic is returned as a fallback for any type without an entry.
            return AssignerRegularity.DAW_Generic;
        }

        public static PluginType GetPluginTypeForRegularity(this AssignerRegularity regularity)
        {
            if ( s_pluginTypeFromRegularity.TryGetValue( regularity, out var type ) )
            {
                return type;
            }

            s_trace.TraceEvent( TraceEventType.Error, 0, "Unexpected plugin regularity  " + regularity );
            // Falls back to the enum's default value, which callers cannot tell apart from a
            // mapped type that has that same value.
            return default(PluginType);
        }
    }
}
