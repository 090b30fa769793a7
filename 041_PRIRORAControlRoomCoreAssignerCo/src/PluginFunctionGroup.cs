/*
 * Base for function groups whose members are resolved to a plugin instance chosen at run time.
 * Members are stored with a regular that packs a slot number, the "regular to map", and an
 * optional original regular into a negative int. MapFunctionId unpacks it, asks the subclass which
 * plugin instance the slot currently maps to, and returns either that instance's function or the
 * blank function id. The first time any instance is mapped, callbacks registered per plugin
 * regularity are run, and those registrations must all happen before the first mapping. An
 * optional group swapper can be switched to match the active plugin regularity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;

using PRIRORA.AssignerGroups;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    internal abstract class PluginFunctionGroup : FunctionGroup
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PluginFunctionGroup), SourceLevels.Warning);

        /// <summary>
        /// Receives the regularity and regular of a plugin instance the first time it is mapped.
        /// </summary>
        public delegate void PluginInstanceRequiredDelegate(AssignerRegularity pluginRegularity, int pluginRegular);

        /// <summary>
        /// Shared by all groups: each instance is recorded once and never removed, so the callbacks
        /// fire only once per instance for the process.
        /// </summary>
        private static readonly HashSet<RegularAndRegularity> s_allPluginRegularAndRegularitiesEverUsed = new HashSet<RegularAndRegularity>();
        private static readonly Dictionary<AssignerRegularity, List<PluginInstanceRequiredDelegate>> s_pluginRequiredCallbacks = new Dictionary<AssignerRegularity, List<PluginInstanceRequiredDelegate>>();

        /// <summary>
        /// Any callback registered after an instance has been recorded would never hear about that
        /// instance, so a late call trips the assert. Several callbacks may be registered for one
        /// regularity; they run in registration order.
        /// </summary>
        public static void RequestPluginInstanceRequiredCallback(AssignerRegularity pluginRegularity, PluginInstanceRequiredDelegate callback)
        {
            lock (s_allPluginRegularAndRegularitiesEverUsed)
            {
                if (s_allPluginRegularAndRegularitiesEverUsed.Count > 0)
                {
                    PriroraAssert.Fail($"PluginLayerFunctionGroups.{nameof(RequestPluginInstanceRequiredCallback)}() must not be called after instances have been created");
                }
            }

            lock (s_pluginRequiredCallbacks)
            {
                if (!s_pluginRequiredCallbacks.TryGetValue(pluginRegularity, out var callbackList))
                {
                    s_pluginRequiredCallbacks.Add(pluginRegularity, callbackList = new List<PluginInstanceRequiredDelegate>());
                }
                callbackList.Add(callback);
            }
        }

        /// <summary>
        /// The set insert doubles as the "first time" test. The callback list is copied under the
        /// lock and then run outside it, so a callback can register or map without deadlocking
        /// here.
        /// </summary>
        private static void NotifyIfFirstUse(RegularAndRegularity pluginRegularAndRegularity)
        {
            bool firstUse;
            lock (s_allPluginRegularAndRegularitiesEverUsed)
            {
                firstUse = s_allPluginRegularAndRegularitiesEverUsed.Add(pluginRegularAndRegularity);
            }

            if (firstUse)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "First use of plugin instance {0}, calling callback(s).", pluginRegularAndRegularity);
                PluginInstanceRequiredDelegate[] callbacks;
                lock (s_pluginRequiredCallbacks)
                {
                    s_pluginRequiredCallbacks.TryGetValue(pluginRegularAndRegularity.Regularity, out var callbacksList);
                    callbacks = callbacksList?.ToArray();
                }

                if (callbacks != null)
                {
                    foreach (var callback in callbacks)
                    {
                        callback?.Invoke(pluginRegularAndRegularity.Regularity, pluginRegularAndRegularity.Regular);
                    }
                }
            }
        }

        private readonly PluginFunctionGroupGroupSwapper m_groupSwapper;

        protected abstract RegularAndRegularity GetMappedPluginRegularityAndRegular(int regularToMap);

        protected AssignerRegularity PluginRegularity { get; }

        /// <summary>
        /// When a swapper is given, this group is registered with it under its plugin regularity,
        /// so that it can be swapped in when that regularity is active.
        /// </summary>
        protected PluginFunctionGroup(FunctionGroupId functionGroupId, AssignerRegularity pluginRegularity, PluginFunctionGroupGroupSwapper groupSwapper)
            : base(functionGroupId)
        {
            PluginRegularity = pluginRegularity;
            m_groupSwapper = groupSwapper;
            if (m_groupSwapper != null)
            {
                m_groupSwapper.RegisterGroupToSwap(pluginRegularity, functionGroupId);
            }
        }

        /// <summary>
        /// Does nothing when the group has no swapper. A null regularity is passed on to the
        /// swapper.
        /// </summary>
        protected void ApplyGroupForPluginRegularity(AssignerRegularity? applyPluginRegularity)
        {
            if (m_groupSwapper != null)
            {
                m_groupSwapper.SwapForPluginRegularity(applyPluginRegularity);
            }
        }

        /// <summary>
        /// Bit 31 marks the value as encoded, bits 16 to 30 hold the slot and bits 0 to 15 hold the
        /// original regular. For example, slot 2 and regular 5 give 0x80020005, which is negative
        /// as an int. The asserts keep both parts inside their bit fields.
        /// </summary>
        private int EncodeRegularToMapAndFunctionRegular(int regularToMap, int functionRegular)
        {
            PriroraAssert.Assert(regularToMap >= 0 && regularToMap < 0x7fff);
            PriroraAssert.Assert(functionRegular >= 0 && functionRegular < 0xffff);
            return unchecked((int) (0x80000000U | ((uint)functionRegular + ((uint)regularToMap << 16))));
        }

        private int EncodeRegularToMap(int regularToMap)
        {
            return EncodeRegularToMapAndFunctionRegular(regularToMap, 0);
        }

        /// <summary>
        /// Any negative regular is treated as encoded. Unpacking 0x80020005 gives slot 2 and
        /// regular 5. Non-negative regulars are left alone and report false.
        /// </summary>
        private bool DecodeRegular(int potentiallyEncodedRegular, out int regularToMap, out int functionRegular)
        {
            if (potentiallyEncodedRegular < 0)
            {
                regularToMap = (potentiallyEncodedRegular & 0x7fff0000) >> 16;
                functionRegular = (potentiallyEncodedRegular & 0xffff);
                return true;
            }
            else
            {
                regularToMap = 0;
                functionRegular = 0;
                return false;
            }
        }

        protected FunctionGroup AddMappedPluginFunction(string functionName, int regularToMap, int? index = null, AssignerFunctionLocation? location = null)
        {
            // Stored as Virtual with an encoded regular; MapFunctionId later replaces both with
            // the mapped plugin instance's regularity and regular. Without an explicit index, the
            // group's own index is used.
            FunctionId functionId = new FunctionId(functionName, AssignerRegularity.Virtual, EncodeRegularToMap(regularToMap), index ?? Id.Index);
            if (location.HasValue)
            {
                functionId = new NetworkFunctionId(functionId, location: location);
            }

            AddFunction(functionId);
            return this;
        }

        protected FunctionGroup AddMappedFunctionOrBlankIfNoPlugin(FunctionId functionId, int regularToMap)
        {
            // Keeps the function's own regularity and packs its original regular beside the slot.
            // Mapping restores that regular while a matching plugin is mapped, and returns the
            // blank id otherwise.
            AddFunction(functionId.CloneAndModify(regular: EncodeRegularToMapAndFunctionRegular(regularToMap, functionId.Regular)));
            return this;
        }

        /// <summary>
        /// Encoded entries resolve only if the slot maps to an instance of this group's plugin
        /// regularity. A missing mapping, or an instance of another plugin type, gives
        /// NoFunctionId. Non-encoded entries pass through unchanged.
        /// </summary>
        protected override FunctionId MapFunctionId(FunctionId functionIdFromGroup)
        {
            FunctionId mappedId;
            if (DecodeRegular(functionIdFromGroup.Regular, out var regularToMap, out var functionRegular))
            {
                var mappedPluginRegularityAndRegular = GetMappedPluginRegularityAndRegular(regularToMap);
                if (mappedPluginRegularityAndRegular != null && mappedPluginRegularityAndRegular.Regularity == PluginRegularity)
                {
                    if (functionIdFromGroup.Regularity == AssignerRegularity.Virtual)
                    {
                        // Only Virtual entries stand for the plugin instance itself, so only they
                        // count as a use of it and trigger the first-use callbacks.
                        NotifyIfFirstUse(mappedPluginRegularityAndRegular);
                        mappedId = functionIdFromGroup.CloneAndModify(regularity: mappedPluginRegularityAndRegular.Regularity, regular: mappedPluginRegularityAndRegular.Regular);
                    }
                    else
                    {
                        mappedId = functionIdFromGroup.CloneAndModify(regular: functionRegular);
                    }
                }
                else
                {
                    mappedId = NoFunctionId;
                }
            }
            else
            {
                mappedId = functionIdFromGroup;
            }

            return mappedId;
        }

        protected internal override void ShowInfo()
        {
            base.ShowInfo();
            Console.WriteLine($"Group {nameof(PluginRegularity)}: {PluginRegularity}");
        }
    }
}
