/*
 * Maps plug-in strip numbers onto the plug-in instances that are currently valid, so that function
 * groups follow whichever instances exist. A PluginLayerFunctionGroup gets the mapper for its
 * hosted plug-in type from PluginLayerRegularMapperStore, which creates it once and then returns
 * it to every later caller. The group asks the mapper to turn a strip regular into a plug-in
 * regularity and regular. The mapper rebuilds its state whenever a control reports a new instance
 * list, then raises LayerMappingChanged, and each group reapplies its functions in response.
 * RepeatingPluginLayerRegularMapper and TileScrollablePluginLayerRegularMapper change how strip
 * numbers become list indexes, and the tile version adds scrolling, banking, excluded tiles and a
 * refresh timer. Derived mappers must call MakePendingAssignments at the end of their own
 * constructors.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
    using PRIRORA.ControlRoomCore.Metering;
    using PRIRORA.ControlRoomCore.Plugin;
    using PRIRORA.ControlRoomCore.Plugin.Layering;
    using PRIRORA.ControlRoomCore.Plugin.Protobuf;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Ranges;
    using HostedPluginType = PRIRORA.ControlRoomCore.Plugin.Layering.HostedPluginType;

    /// <summary>
    /// Function group whose mappings are dynamically updated based on info from the plugin controller.
    /// </summary>
    internal class PluginLayerFunctionGroup : PluginFunctionGroup
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginLayerFunctionGroup", SourceLevels.Warning);

        private readonly PluginLayerRegularMapper m_layerMapper;
        /// <summary>
        /// Strip regular whose mapped plug-in regularity chooses the group swap. It is set only
        /// when a group swapper is supplied, and it stays null otherwise, so LayerMappingChanged
        /// skips the swap step.
        /// </summary>
        private int? m_stripRegularForPluginRegularityGroupSwap;

        public PluginLayerFunctionGroup(string name, AssignerRegularity regularity, int regular, int index, AssignerRegularity pluginRegularity, PluginFunctionGroupGroupSwapper groupSwapper = null, int? stripRegularForGroupSwapper = null)
            : this(new FunctionGroupId(name, regularity, regular, index), pluginRegularity, groupSwapper, stripRegularForGroupSwapper)
        {
        }

        public PluginLayerFunctionGroup(FunctionGroupId functionGroupId, AssignerRegularity pluginRegularity, PluginFunctionGroupGroupSwapper groupSwapper = null, int? stripRegularForGroupSwapper = null)
            : base(functionGroupId, pluginRegularity, groupSwapper)
        {
            if (groupSwapper != null)
            {
                // Without an explicit strip regular the group's own regular is used. The error
                // below is only logged, so the fallback still applies when the group's regularity
                // is not a strip regularity.
                this.m_stripRegularForPluginRegularityGroupSwap = stripRegularForGroupSwapper ?? this.Id.Regular;

                if (stripRegularForGroupSwapper == null && !UfUtils.IsStripRegularity(functionGroupId.Regularity))
                {
                    s_trace.TraceEvent(TraceEventType.Error, "PluginLayerFunctionGroup: no strip regular for group swapper specified, but can't use group regular for regularity: {0}", functionGroupId.Regularity);
                }
            }

            var hostedPluginType = HostedPluginTypeEx.GetHostedPluginTypeFromPluginRegularity(pluginRegularity);

            // Every group with the same hosted plug-in type shares this mapper, so one
            // instance-list change notifies all of those groups.
            this.m_layerMapper = Singleton<PluginLayerRegularMapperStore>.Instance.GetPluginLayerRegularMapper(hostedPluginType);

            this.m_layerMapper.LayerMappingChanged += this.LayerMappingChanged;
        }

        /// <summary>
        /// Declared with new, so it hides the base method only when called through this type; a
        /// call through a PluginFunctionGroup reference bypasses the fallback below. Returns this
        /// so calls can be chained.
        /// </summary>
        public new FunctionGroup AddPluginFunction(string functionName, int? stripRegular = null, int? index = null, AssignerFunctionLocation? location = null)
        {
            if (stripRegular == null && !UfUtils.IsStripRegularity(this.Id.Regularity))
            {
                s_trace.TraceEvent(TraceEventType.Error, "AddPluginFunction: no regular specified, but group regular not valid for group with regularity: {0}", this.Id.Regularity);
            }

            // A missing stripRegular falls back to the group's regular, the same rule the
            // constructor uses for the swap strip.
            this.AddMappedPluginFunction(functionName, stripRegular ?? this.Id.Regular, index, location);

            return this;
        }

        /// <summary>
        /// Same fallback and chaining as AddPluginFunction, but for a fixed function id that the
        /// base class may show as blank when no plug-in maps to the strip.
        /// </summary>
        public FunctionGroup AddFunctionOrBlankIfNoPlugin(FunctionId functionId, int? stripRegular = null)
        {
            if (stripRegular == null && !UfUtils.IsStripRegularity(this.Id.Regularity))
            {
                s_trace.TraceEvent(TraceEventType.Error, "AddBlankIfNoPluginFunction: no regular specified, but group regular not valid for group with regularity: {0}", this.Id.Regularity);
            }

            this.AddMappedFunctionOrBlankIfNoPlugin(functionId, stripRegular ?? this.Id.Regular);

            return this;
        }

        /// <summary>
        /// Returns whatever MapLayerIndex gives, including null when the strip has no valid
        /// instance behind it.
        /// </summary>
        protected override RegularAndRegularity GetMappedPluginRegularityAndRegular(int regularToMap)
        {
            return this.m_layerMapper.MapLayerIndex(regularToMap);
        }

        /// <summary>
        /// Runs on whatever thread raised the mapper event. The contained functions are reapplied
        /// under the shared group lock, and the regularity swap is done after that lock is
        /// released.
        /// </summary>
        private void LayerMappingChanged(object sender, EventArgs e)
        {
            lock (GroupManager.GroupContentLock)
            {
                this.ApplyContainedFunctionsToAllControlGroups();
            }

            if (this.m_stripRegularForPluginRegularityGroupSwap.HasValue)
            {
                var currentPluginRegularAndRegularity = this.m_layerMapper.MapLayerIndex(this.m_stripRegularForPluginRegularityGroupSwap.Value);
                // A strip with no current instance maps to null, so null is passed as the
                // regularity to swap to.
                this.ApplyGroupForPluginRegularity(currentPluginRegularAndRegularity?.Regularity);
            }
        }

        protected internal override void ShowInfo()
        {
            base.ShowInfo();

            Console.WriteLine("LayerRegularMapper info:\n{0}", this.m_layerMapper.GetDiagStateForGroups());
        }
    }

    /// <summary>
    /// Lazily creates one mapper per hosted plug-in type and hands the same instance back on every
    /// later request for that type.
    /// </summary>
    internal class PluginLayerRegularMapperStore : Singleton<PluginLayerRegularMapperStore>
    {
        private readonly Dictionary<HostedPluginType, PluginLayerRegularMapper> m_pluginLayerRegularMappers = new Dictionary<HostedPluginType, PluginLayerRegularMapper>();
        private readonly object m_dataLock = new object();

        public PluginLayerRegularMapper GetPluginLayerRegularMapper(HostedPluginType pluginType)
        {
            PluginLayerRegularMapper pluginLayerRegularMapper;
            bool mapperMissing;
            // The lock covers only the dictionary lookup and the insert; the new mapper is
            // constructed outside it.
            lock (this.m_dataLock)
            {
                mapperMissing = !this.m_pluginLayerRegularMappers.TryGetValue(pluginType, out pluginLayerRegularMapper);
            }

            if (mapperMissing)
            {
                // Channel strips get the tile-scrollable mapper, which follows the SelectedPlugin
                // function for this type; bus compressors repeat every 8 strips; every other type
                // uses the plain one-to-one mapper without selection following.
                if (pluginType == HostedPluginType.ChannelStrip)
                {
                    pluginLayerRegularMapper = new TileScrollablePluginLayerRegularMapper(pluginType, 
                        new FunctionId($"SelectedPlugin.{pluginType}",
                                AssignerRegularity.One_to_one,
                                0,
                                0));
                }
                else if (pluginType == HostedPluginType.BusCompressor)
                {
                    pluginLayerRegularMapper = new RepeatingPluginLayerRegularMapper(pluginType, 8);
                }
                else
                {
                    pluginLayerRegularMapper = new PluginLayerRegularMapper(pluginType, null);
                }

                lock (this.m_dataLock)
                {
                    this.m_pluginLayerRegularMappers.Add(pluginType, pluginLayerRegularMapper);
                }
            }

            return pluginLayerRegularMapper;
        }
    }

    /// <summary>
    /// Holds the current list of valid instances for one hosted plug-in type and turns 1-based
    /// strip numbers into entries of that list. Derived classes change the index rule through
    /// MapStripNumberOntoInstanceListIndex and react through UpdateOnPluginListChange and
    /// AttemptToDisplayListIndex.
    /// </summary>
    internal class PluginLayerRegularMapper
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginLayerRegularMapper", SourceLevels.Warning);

        /// <summary>
        /// Instance list in the order it was received; a position in this list is the index that
        /// the strip mapping produces. It is replaced as a whole on each update.
        /// </summary>
        protected IReadOnlyList<LogitonixAssignerArgs.PluginInformation> m_currentlyValidPluginInstances;

        /// <summary>
        /// Reverse lookup from an instance's regularity and regular to its position in the list,
        /// used to find the selected instance. Guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, int> m_regularityRegularToValidInstanceListIndex = new Dictionary<RegularAndRegularity, int>();
        private readonly HostedPluginType m_pluginType;
        private readonly FollowSelectedInstanceFunction m_followSelectedInstanceFunction;
        /// <summary>
        /// Assignments are queued rather than made at once, so a derived constructor can set up its
        /// own fields before its controls get wired to functions.
        /// </summary>
        private readonly List<PendingAssignment> m_pendingAssignments = new List<PendingAssignment>();

        public PluginLayerRegularMapper(HostedPluginType pluginType, FunctionId selectedInstanceFunctionId = null)
        {
            this.m_pluginType = pluginType;

            var validInstanceListControl = new DisplayIfValidEventAssignerControl("PluginLayerMapperControl" + pluginType,
                AssignerRegularity.One_to_one,
                0,
                0);
            validInstanceListControl.DisplayIfValidChanged += this.PluginInstanceListChanged;

            // The control that receives the instance list is queued for every mapper, whatever its
            // type.
            this.m_pendingAssignments.Add(new PendingAssignment
            {
                Control = validInstanceListControl,
                FunctionId = new FunctionId($"CurrentDawHostRegularAndRegularityList.{pluginType}",
                    AssignerRegularity.One_to_one,
                    0,
                    0)
            });

            // Selection following exists only when a selected-instance function id is given.
            // Without one, m_followSelectedInstanceFunction stays null and SelectedInstanceChanged
            // does nothing.
            if (selectedInstanceFunctionId != null)
            {
                var selectedInstanceControl = new DisplayIfValidEventAssignerControl("PluginLayerMapperSelectedInstanceControl" + pluginType,
                    AssignerRegularity.One_to_one,
                    0,
                    0);
                selectedInstanceControl.DisplayIfValidChanged += this.SelectedInstanceChanged;

                this.m_pendingAssignments.Add(new PendingAssignment
                {
                    Control = selectedInstanceControl,
                    FunctionId = new FunctionId(selectedInstanceFunctionId)
                });

                this.m_followSelectedInstanceFunction = new FollowSelectedInstanceFunction("LayerFollowsSelectedInstance." + pluginType,
                    AssignerRegularity.One_to_one,
                    0,
                    0,
                    new string[] { "FSel", "Banking follows sel", "Fader banking follows UC1/Plug-in Mixer selection" },
                    true,
                    FileStorageFileId.LayoutsAndTilesConfigFile,
                    FileStorageCategory.ConfigFile);
            }

            // can't call MakePendingAssignments from a constructor of a derived class so check type
            if (this.GetType() == typeof(PluginLayerRegularMapper))
            {
                this.MakePendingAssignments();
            }
        }

        public event EventHandler LayerMappingChanged;

        /// <summary>
        /// Assigns the queued controls in the order they were added, then clears the queue so that
        /// a second call assigns nothing.
        /// </summary>
        protected void MakePendingAssignments()
        {
            foreach (var pendingAssignment in this.m_pendingAssignments)
            {
                Assigner.TheAssigner.AssignById(pendingAssignment.Control, pendingAssignment.FunctionId);
            }

            this.m_pendingAssignments.Clear();
        }

        protected void AnnounceLayerMappingChanged()
        {
            this.LayerMappingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A payload that is not an instance list is treated as an empty list. A null payload is
        /// not logged, but any other wrong type is.
        /// </summary>
        private void PluginInstanceListChanged(object sender, EventArgs e)
        {
            IReadOnlyList<LogitonixAssignerArgs.PluginInformation> validInstances;
            if (e is LogitonixAssignerArgs.PluginInformationListValueEventArgs args)
            {
                validInstances = args.PluginInfoList;
            }
            else
            {
                validInstances = Array.Empty<LogitonixAssignerArgs.PluginInformation>();
                if (e != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "PluginInstanceListChanged expected PluginInformationListValueEventArgs, got {0}", e);
                }
            }

            this.m_currentlyValidPluginInstances = validInstances;

            lock (this.m_regularityRegularToValidInstanceListIndex)
            {
                this.m_regularityRegularToValidInstanceListIndex.Clear();
                for (int i = 0; i < validInstances.Count; ++i)
                {
                    var info = validInstances[i];
                    // If two entries share the same regularity and regular, the later position
                    // overwrites the earlier one.
                    this.m_regularityRegularToValidInstanceListIndex[new RegularAndRegularity(info.PluginRegularity, info.PluginRegular)] = i;
                }
            }

            // The subclass hook runs before the event, so that derived state such as the instance
            // count is current when the groups remap.
            this.UpdateOnPluginListChange();
            this.AnnounceLayerMappingChanged();
        }

        protected virtual void UpdateOnPluginListChange()
        {
        }

        protected virtual int MapStripNumberOntoInstanceListIndex(int stripNumber)
        {
            // layer index starts at 1 --> offset by 1 to convert to index
            return stripNumber - 1;
        }

        /// <summary>
        /// Returns null when the computed index falls outside the current list. For example, strip
        /// 3 with two valid instances gives index 2, which is past the end, so the result is null.
        /// </summary>
        public RegularAndRegularity MapLayerIndex(int stripNumber)
        {
            var instanceListIndex = this.MapStripNumberOntoInstanceListIndex(stripNumber);
            var validInstances = this.m_currentlyValidPluginInstances;
            RegularAndRegularity regularAndRegularity = null;

            if (instanceListIndex >= 0 && instanceListIndex < validInstances.Count)
            {
                var info = validInstances[instanceListIndex];
                regularAndRegularity = new RegularAndRegularity(info.PluginRegularity, info.PluginRegular);
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "MapLayerIndex for plugin type {0} mapping strip {1} to {2}", this.m_pluginType, stripNumber, regularAndRegularity?.ToString() ?? "Null");

            return regularAndRegularity;
        }

        /// <summary>
        /// Acts only while the follow-selection setting is true. A selected instance that is not in
        /// the reverse lookup leaves the view unchanged.
        /// </summary>
        private void SelectedInstanceChanged(object sender, ValueEventArgs e)
        {
            if (this.m_followSelectedInstanceFunction?.CurrentBoolValue?.BoolValue == true)
            {
                RegularAndRegularity selectedInstance;
                if (e is RegularityRegularValueEventArgs args)
                {
                    selectedInstance = new RegularAndRegularity(args.Regularity, args.Regular);
                }
                else
                {
                    // A payload of the wrong type becomes RegularAndRegularity.Empty, which is
                    // then looked up like any other key.
                    selectedInstance = RegularAndRegularity.Empty;
                    if (e != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, "SelectedInstanceChanged expected RegularityRegularValueEventArgs, got {0}", e);
                    }
                }

                int? listIndex = null;
                lock (this.m_regularityRegularToValidInstanceListIndex)
                {
                    if (this.m_regularityRegularToValidInstanceListIndex.TryGetValue(selectedInstance, out var foundListIndex))
                    {
                        listIndex = foundListIndex;
                    }
                }

                if (listIndex != null)
                {
                    this.AttemptToDisplayListIndex(listIndex.Value);
                }
            }
        }

        /// <summary>
        /// The base mapper cannot scroll, so it only logs; the tile-scrollable mapper overrides
        /// this to bank the view.
        /// </summary>
        protected virtual void AttemptToDisplayListIndex(int indexToBeVisible)
        {
            s_trace.TraceEvent(TraceEventType.Information, "AttemptToDisplayListIndex called with index {0} on layer mapper of type {1}.", indexToBeVisible, this.GetType());
        }

        public virtual string GetDiagStateForGroups()
        {
            // Reports the size of the current instance list for ShowInfo.
            return $"  PluginInstanceList {this.GetType()}.\n  {this.m_currentlyValidPluginInstances.Count} valid instance(s).";
        }

        private struct PendingAssignment
        {
            public AssignerControl Control { get; set; }
            public FunctionId FunctionId { get; set; }
        }
    }

    /// <summary>
    /// Repeats the same run of list entries across the strips. The repeat size must be non-zero.
    /// </summary>
    internal class RepeatingPluginLayerRegularMapper : PluginLayerRegularMapper
    {
        private readonly int m_repeatSize;

        public RepeatingPluginLayerRegularMapper(HostedPluginType pluginType, int repeatSize)
            : base(pluginType)
        {
            this.m_repeatSize = repeatSize;

            // The base constructor skips its assignments for derived types, so they are made here
            // once m_repeatSize is set.
            this.MakePendingAssignments();
        }

        /// <summary>
        /// Worked example with size 8: strip 12 gives (11 % 8) = 3. Strip 0 gives -1, because the
        /// C# remainder keeps the sign, so MapLayerIndex returns null.
        /// </summary>
        protected override int MapStripNumberOntoInstanceListIndex(int stripNumber)
        {
            // layersize of 8
            // strip 1 --> index 0
            // strip 8 --> index 7
            // strip 9 --> index 0 again
            return (stripNumber - 1) % this.m_repeatSize;
        }
    }

    /// <summary>
    /// Arranges strips in tiles of 8 across the connected tiles that are not excluded, and shows a
    /// window of the instance list that starts at m_scrollOffset. Scroll buttons move the window by
    /// one strip and bank buttons move it by the full visible width. List changes are applied
    /// through a timer so that bursts are spread out.
    /// </summary>
    internal class TileScrollablePluginLayerRegularMapper : PluginLayerRegularMapper, IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileScrollablePluginLayerRegularMapper", SourceLevels.Warning);

        private const int NumStripsPerTile = 8;
        // hack to avoid bursting the host
        private const int MinPluginListRefreshIntervalMs = 500;
        private const int MaxPluginListHoldOffTimeMs = 2000;

        private int m_scrollOffset = 0;
        /// <summary>
        /// One exclusion flag per Eighths_Of_Input_Signals regular. The flag's index is the tile
        /// number, which is the regular minus that regularity's minimum.
        /// </summary>
        private readonly bool[] m_tilesExcluded = new bool[AssignerRegularityHelper.NumRegulars(AssignerRegularity.Eighths_Of_Input_Signals)];
        private readonly object m_tilesExcludedLock = new object();
        private int m_numInstances;
        /// <summary>
        /// Count of connected tiles, taken from the NumConnectedNucleusXTiles function. Only this
        /// many leading flags in m_tilesExcluded are counted.
        /// </summary>
        private int m_numNucleusXTiles;
        /// <summary>
        /// Number of connected tiles that are not excluded; times 8 it gives the width of the
        /// visible window.
        /// </summary>
        private int m_numTilesForLayer;

        private readonly LedEventTriggerSwitchAssignerFunction m_scrollLeftFunction;
        private readonly LedEventTriggerSwitchAssignerFunction m_scrollRightFunction;
        private readonly LedEventTriggerSwitchAssignerFunction m_bankLeftFunction;
        private readonly LedEventTriggerSwitchAssignerFunction m_bankRightFunction;
        private readonly Timer m_reapplyCurrentOffsetTimer;
        /// <summary>
        /// Time of the most recent list-change request; the next request compares against it to
        /// detect a burst.
        /// </summary>
        private int m_lastPluginListUpdateRequestTickCount;
        /// <summary>
        /// Time the timer last actually reapplied the offset; it limits how long a burst can keep
        /// delaying that reapply.
        /// </summary>
        private int m_lastPluginListUpdateTickCount;
        private readonly ReadonlyIntAssignerFunction m_visiblePluginStripsStartIndex;
        private readonly ReadonlyIntAssignerFunction m_visiblePluginStripsCount;

        public TileScrollablePluginLayerRegularMapper(HostedPluginType pluginType, FunctionId selectedInstanceFunctionId)
            : base(pluginType, selectedInstanceFunctionId)
        {
            // A timer built with only a callback does not start; UpdateOnPluginListChange
            // schedules it as a one-shot.
            m_reapplyCurrentOffsetTimer = new Timer(ReapplyCurrentOffsetTimerCallback);

            this.m_scrollLeftFunction = new LedEventTriggerSwitchAssignerFunction("ScrollLeft." + pluginType, AssignerRegularity.One_to_one, 0, 0, new[] { "<", "Scroll Left" }, this.HandleScrollLeftPress, LedStatus.NoFlash, LedStatus.On, LedColourType.Red);
            this.m_scrollRightFunction = new LedEventTriggerSwitchAssignerFunction("ScrollRight." + pluginType, AssignerRegularity.One_to_one, 0, 0, new[] { ">", "Scroll Right" }, this.HandleScrollRightPress, LedStatus.NoFlash, LedStatus.On, LedColourType.Red);
            this.m_bankLeftFunction = new LedEventTriggerSwitchAssignerFunction("BankLeft." + pluginType, AssignerRegularity.One_to_one, 0, 0, new[] { "<<", "Bank Left" }, this.HandleBankLeftPress, LedStatus.NoFlash, LedStatus.On, LedColourType.Red);
            this.m_bankRightFunction = new LedEventTriggerSwitchAssignerFunction("BankRight." + pluginType, AssignerRegularity.One_to_one, 0, 0, new[] { ">>", "Bank Right" }, this.HandleBankRightPress, LedStatus.NoFlash, LedStatus.On, LedColourType.Red);

            this.m_visiblePluginStripsStartIndex = new ReadonlyIntAssignerFunction("VisiblePluginStripsStartIndex", AssignerRegularity.One_to_one, 0, 0);
            this.m_visiblePluginStripsCount = new ReadonlyIntAssignerFunction("VisiblePluginStripsCount", AssignerRegularity.One_to_one, 0, 0);

            var scrollAdaptor = new PRIRORA.AssignerLib.Adaptors.SwitchesToScroll(
                this.m_scrollRightFunction.Id,
                this.m_scrollLeftFunction.Id,
                "Scroll." + pluginType,
                new string[] { "<>", "Scroll" });

            var numNucleusXTilesControl = new DisplayIfValidEventAssignerControl("ScrollableLayer." + pluginType + ".NumTiles",
                AssignerRegularity.One_to_one,
                0,
                0);
            // When the tile count changes, the tile total is recomputed and the offset is
            // reapplied.
            numNucleusXTilesControl.DisplayIfValidChanged += this.NumNucleusXTilesChanged;
            Assigner.TheAssigner.AssignById(numNucleusXTilesControl, new FunctionId("NumConnectedNucleusXTiles",
                AssignerRegularity.One_to_one,
                0,
                0));

            // One control for each tile regular. The shared handler works out which tile changed
            // from the sender's Id.Regular.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Eighths_Of_Input_Signals))
            {
                new DisplayIfValidEventAssignerControl("ExcludeTileFromLayer." + pluginType,
                        AssignerRegularity.Eighths_Of_Input_Signals,
                        regular,
                        0).DisplayIfValidChanged += this.ExcludeTileFromLayerDisplayChanged;
            }

            // Makes the queued base assignments now that the timer and the functions exist.
            this.MakePendingAssignments();
        }

        /// <summary>
        /// Runs on a timer thread. It reclamps the current offset against the new instance count,
        /// forces a LayerMappingChanged, and records when the refresh happened. Exceptions are
        /// logged and are rethrown only when the process is set to terminate on unhandled
        /// exceptions.
        /// </summary>
        private void ReapplyCurrentOffsetTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ReapplyCurrentOffsetTimerCallback");

                this.SetScrollOffset(restrictOffsetIfRequired: true, forceLayerUpdate: true);
                this.m_lastPluginListUpdateTickCount = Environment.TickCount;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReapplyCurrentOffsetTimerCallback failed with {e}");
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

        /// <summary>
        /// The instance count is stored straight away, so that offset limits use it even before the
        /// timer fires.
        /// </summary>
        protected override void UpdateOnPluginListChange()
        {
            this.m_numInstances = this.m_currentlyValidPluginInstances.Count;

            // hack to avoid bursting the host
            var tickCount = Environment.TickCount;
            var msSinceLastPluginListUpdateRequest = tickCount - this.m_lastPluginListUpdateRequestTickCount;
            this.m_lastPluginListUpdateRequestTickCount = tickCount;

            int dueTimeMs;
            // The uint cast makes any negative difference count as a long gap. A request more than
            // 500 ms after the previous one refreshes at once. Inside a burst the timer is pushed
            // 500 ms out on every request, until 2000 ms have passed since the last refresh. For
            // example, with requests every 100 ms after a refresh at time 0, the request at 2000
            // ms fires immediately.
            if ((uint)msSinceLastPluginListUpdateRequest > MinPluginListRefreshIntervalMs)
            {
                dueTimeMs = 0;
            }
            else
            {
                var msSinceLastPluginListUpdate = tickCount - this.m_lastPluginListUpdateTickCount;
                dueTimeMs = (uint)msSinceLastPluginListUpdate < MaxPluginListHoldOffTimeMs
                    ? MinPluginListRefreshIntervalMs
                    : 0;
            }
            // Change replaces any pending due time, so only the last schedule in a burst counts.
            this.m_reapplyCurrentOffsetTimer.Change(dueTimeMs, Timeout.Infinite);
        }

        private void ExcludeTileFromLayerDisplayChanged(object sender, ValueEventArgs e)
        {
            if (sender is not AssignableControl senderAssignableControl)
            {
                PriroraAssert.Fail("ExcludeTileFromLayerDisplayChanged called but can't identify sender to get tile number");
                return;
            }

            // Converts the control's regular into a 0-based tile number, which indexes
            // m_tilesExcluded.
            var tileNumber = senderAssignableControl.Id.Regular - AssignerRegularityHelper.Min(AssignerRegularity.Eighths_Of_Input_Signals);
            bool excluded;
            if (e is LedValueEventArgs args)
            {
                // A tile takes part in the layer only while its LED status is On; any other status
                // excludes it. A payload of the wrong type, or none, keeps the tile included.
                excluded = args.LedStatus != LedStatus.On;
            }
            else
            {
                excluded = false;

                if (e != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "ExcludeTileFromLayerDisplayChanged received unsupported ValueEventArgs {0}", e);
                }
            }

            lock (this.m_tilesExcludedLock)
            {
                this.m_tilesExcluded[tileNumber] = excluded;
            }

            this.UpdateNumTilesForLayer();
            // Forces remapping, because strip indexes shift when a tile is added or dropped. The
            // offset is reapplied without clamping.
            this.SetScrollOffset(restrictOffsetIfRequired: false, forceLayerUpdate: true);
        }

        private void HandleScrollLeftPress()
        {
            this.SetScrollOffset(this.m_scrollOffset - 1);
        }

        private void HandleScrollRightPress()
        {
            this.SetScrollOffset(this.m_scrollOffset + 1);
        }

        private void HandleBankLeftPress()
        {
            // Banking moves by the whole visible width; with 2 tiles in the layer that is 16
            // strips. SetScrollOffset then clamps the result.
            this.SetScrollOffset(this.m_scrollOffset - (this.m_numTilesForLayer * NumStripsPerTile));
        }

        private void HandleBankRightPress()
        {
            this.SetScrollOffset(this.m_scrollOffset + (this.m_numTilesForLayer * NumStripsPerTile));
        }

        private void NumNucleusXTilesChanged(object sender, ValueEventArgs e)
        {
            if (e is IntValueEventArgs intArgs)
            {
                this.m_numNucleusXTiles = intArgs.IntValue;
            }
            else
            {
                if (e != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "NumNucleusXTilesChanged received unsupported args {0}", e);
                }

                // Anything other than an int payload means no tiles, which leaves an empty window.
                this.m_numNucleusXTiles = 0;
            }

            this.UpdateNumTilesForLayer();
            this.SetScrollOffset(forceLayerUpdate: true);
        }

        /// <summary>
        /// Counts connected tiles that are not excluded and publishes the visible strip count, 8
        /// per such tile.
        /// </summary>
        private void UpdateNumTilesForLayer()
        {
            var numTiles = 0;
            lock (this.m_tilesExcludedLock)
            {
                for (int i = 0; i < this.m_numNucleusXTiles; ++i)
                {
                    if (this.m_tilesExcluded[i] == false)
                    {
                        ++numTiles;
                    }
                }
            }

            this.m_numTilesForLayer = numTiles;
            this.m_visiblePluginStripsCount.SendValue(NumStripsPerTile * numTiles);
        }

        private int RestrictScrollOffset(int unrestrictedOffset)
        {
            int off;
            if (this.m_numTilesForLayer < 1)
            {
                off = 0;
            }
            else
            {
                var numTiledInstances = NumStripsPerTile * this.m_numTilesForLayer;
                // The largest offset is the start of the last full page. With 2 tiles (width 16)
                // and 20 instances: (20 + 15) / 16 * 16 = 32, and 32 - 16 = 16. With 16 instances
                // the result is 0. With 0 instances the result is -16, which Math.Max raises to 0.
                var maxOffset = Math.Max(((this.m_numInstances + numTiledInstances - 1) / numTiledInstances * numTiledInstances) - (NumStripsPerTile * this.m_numTilesForLayer), 0);
                // Limited by RangeLimit to the range 0 to maxOffset; with no tiles in the layer
                // the offset is always 0.
                off = unrestrictedOffset.RangeLimit(0, maxOffset);
            }
            return off;
        }

        /// <summary>
        /// A null desired offset reapplies the current offset, which is how the timer and the tile
        /// handlers reclamp it. The start index is published only when the offset actually changes,
        /// while listeners are notified on a change or when forced.
        /// </summary>
        private void SetScrollOffset(int? desiredScrollOffset = null, bool restrictOffsetIfRequired = true, bool forceLayerUpdate = false)
        {
            var desiredOffset = desiredScrollOffset ?? this.m_scrollOffset;
            var finalOffset = restrictOffsetIfRequired ? this.RestrictScrollOffset(desiredOffset) : desiredOffset;

            var offsetWasUpdated = false;
            if (this.m_scrollOffset != finalOffset)
            {
                offsetWasUpdated = true;
                this.m_scrollOffset = finalOffset;
                this.m_visiblePluginStripsStartIndex.SendValue(this.m_scrollOffset);
                s_trace.TraceEvent(TraceEventType.Verbose, "SetScrollOffset applying offset {0} (desired offset {1}).", this.m_scrollOffset, desiredScrollOffset);
            }

            if (offsetWasUpdated || forceLayerUpdate)
            {
                AnnounceLayerMappingChanged();
            }
        }

        /// <summary>
        /// Strips 1 to 8 belong to tile 0, strips 9 to 16 to tile 1, and so on. Excluded tiles are
        /// skipped, so the next included tile carries on where the previous one stopped. An
        /// excluded tile, or a tile number outside the range, gives -1, which MapLayerIndex turns
        /// into null.
        /// </summary>
        protected override int MapStripNumberOntoInstanceListIndex(int stripNumber)
        {
            var invalidIndex = -1;
            // layer index starts at 1 --> offset by 1 to convert to strip index
            var tileNumber = (stripNumber - 1) / NumStripsPerTile;

            // represented regular = floor( (stripNumber -1)/8)
            // so limit is based on number of regulars for eighths_of_signals
            if (tileNumber < 0 || tileNumber >= AssignerRegularityHelper.NumRegulars(AssignerRegularity.Eighths_Of_Input_Signals))
            {
                s_trace.TraceEvent(TraceEventType.Error, "MapStripNumberOntoInstanceListIndex given invalid stripNumber {0}.", stripNumber);
            }
            else
            {
                lock (this.m_tilesExcludedLock)
                {
                    if (this.m_tilesExcluded[tileNumber])
                    {
                        // tile is excluded so index is invalid
                    }
                    else
                    {
                        var numExcludedTilesBelow = 0;

                        for (int i = 0; i < tileNumber; ++i)
                        {
                            if (this.m_tilesExcluded[i])
                            {
                                numExcludedTilesBelow++;
                            }
                        }

                        var indexOffset = numExcludedTilesBelow * NumStripsPerTile;

                        // Example: tile 1 excluded, offset 8, strip 17 (tile 2). One excluded tile
                        // lies below it, so the index is 16 + 8 - 8 = 16.
                        return stripNumber - 1 + this.m_scrollOffset - indexOffset;
                    }
                }
            }
            return invalidIndex;
        }

        /// <summary>
        /// Brings the selected list index into view by moving at most one page either way, or
        /// otherwise by jumping to the page that contains it. It does nothing when no tiles are in
        /// the layer.
        /// </summary>
        protected override void AttemptToDisplayListIndex(int indexToBeVisible)
        {
            // Try to bank if necessary so the selected instance is visible

            var layerWidth = this.m_numTilesForLayer * NumStripsPerTile;
            var currentOffset = this.m_scrollOffset;

            // Check if its already visible if we still have tiles present
            var firstVisibleIndex = currentOffset;
            var lastVisibleIndex = firstVisibleIndex + layerWidth - 1;

            if (layerWidth > 0)
            {
                int? offsetToScrollTo;
                if (indexToBeVisible >= firstVisibleIndex &&
                    indexToBeVisible <= lastVisibleIndex)
                {
                    // Desired index is already visible, no need to do anything
                    offsetToScrollTo = null;
                }
                else if (indexToBeVisible < firstVisibleIndex &&
                    indexToBeVisible >= firstVisibleIndex - layerWidth)
                {
                    offsetToScrollTo = currentOffset - layerWidth;
                }
                else if (indexToBeVisible > lastVisibleIndex &&
                    indexToBeVisible <= lastVisibleIndex + layerWidth)
                {
                    offsetToScrollTo = currentOffset + layerWidth;
                }
                else
                {
                    // Example: width 16, offset 16, so strips 16 to 31 are visible. Index 5 lies
                    // within one page to the left, so the offset becomes 0. Index 50 is past 47,
                    // so it jumps to page 3, offset 48, which SetScrollOffset then clamps.
                    var newPage = indexToBeVisible / layerWidth;
                    offsetToScrollTo = newPage * layerWidth;
                }

                if (offsetToScrollTo != null)
                {
                    // Goes through the clamped setter, so a requested page beyond the last full
                    // page is pulled back.
                    this.SetScrollOffset(offsetToScrollTo);

                    s_trace.TraceEvent(TraceEventType.Information, "AttemptToDisplayListIndex called with index {0}, requested SetScrollOffset {1}",
                        indexToBeVisible, offsetToScrollTo);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, "AttemptToDisplayListIndex called with index {0}, kept Scroll Offset at {1}",
                        indexToBeVisible, currentOffset);
                }
            }
        }

        public override string GetDiagStateForGroups()
        {
            // Adds the current scroll offset to the base diagnostic text.
            return base.GetDiagStateForGroups() + $"\n ScrollOffset {this.m_scrollOffset}";
        }

        /// <summary>
        /// Only the timer is released; the handlers attached to other objects stay attached.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                this.m_reapplyCurrentOffsetTimer?.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
