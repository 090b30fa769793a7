/*
 * Stores and recalls one generic function's value through snapshots, and feeds user changes to
 * dynamic automation. SetFilter fixes whether the function may be stored and recalled.
 * StoreInSnapshot then creates or updates mementos in an ISnapshot according to the StoreMode,
 * keeping the current and edit mementos in instance fields. A recall runs PrepareForFire, which
 * clears the current memento and arms firing. A memento's InjectIncoming or SetCurrentMemento then
 * chooses the value, and Fire or FireToCrossfade plays it out, falling back to the init value.
 * StoreEvent classifies incoming changes, raises UserInput and records them to an automated
 * entity, while suspension and blocking can hold back or drop playout.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// This class is a base class for the derived generic stponents with snapshot storage.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming", ApplyToMembers = false)]
    public class SnapshotStorageGenericStorage : StorageGenericStorage, ISnapshottable
    {
        #region Diagnositics
        // ReSharper disable once InconsistentNaming
        static SnapshotStorageGenericStorage()
        {
            // Builds the "Generic" diagnostics command level in the static constructor, so it
            // exists once before any instance is used. Each command writes one of the static
            // filter fields that DebugMe compares against, which limits verbose tracing to a
            // single function.
            var cmdLevel = new CmdLevel("Generic", "SnapshotStorageGenericStorage diagnostics");
            cmdLevel.AddCmd(new Cmd("Name", "<name> Set name of function to debug", NameCmd,
                new MandatoryArgument("name", "Name of function to debug")));
            cmdLevel.AddCmd(new Cmd("Regularity", "<regularity> Set regularity of function to debug", RegularityCmd,
                new MandatoryArgument("regularity", "Regularity of function to debug")));
            cmdLevel.AddCmd(new Cmd("Regular", "[regular] Set regular of function to debug (none for all regulars)",
                RegularCmd,
                new OptionalArgument("regular", "Regular of function to debug (none for all regulars)")));
            cmdLevel.AddCmd(new Cmd("Index", "[index] Set index of function to debug (none for all indexes)", IndexCmd,
                new OptionalArgument("index", "Index of assigner function to debug (none for all indexes)")));
            cmdLevel.AddCmd(new Cmd("Show",
                $"Show the function currently being debugged (if tracing is on for {nameof(SnapshotStorageGenericStorage)})",
                ShowDebugSettingsCmd));
            // Hangs the command level under the shared "AUTO" level, creating that level if no
            // other code has added it yet.
            Singleton<Interp>.Instance.FindOrAddLevel("AUTO", "Automation diagnostics").AddCmd(cmdLevel);
        }

        /// <summary>
        /// Prints the current debug filter. A regular or index of -1 is printed with "(ALL)"
        /// because DebugMe treats -1 as matching every value. Name and regularity have no wildcard
        /// and must always match exactly.
        /// </summary>
        private static void ShowDebugSettingsCmd()
        {
            Console.WriteLine(@"Debugging ""{0}"" {1} Regular:{2} Index:{3}", s_debugName,
                s_debugRegularity,
                s_debugRegular == -1
                    ? $"{s_debugRegular} (ALL)"
                    : $"{s_debugRegular.ToString(CultureInfo.InvariantCulture)}",
                s_debugIndex == -1
                    ? $"{s_debugIndex} (ALL)"
                    : $"{s_debugIndex.ToString(CultureInfo.InvariantCulture)}");
        }

        /// <summary>
        /// DebugMe compares the name ordinally, so the name typed here must match the function's
        /// name in case as well.
        /// </summary>
        private static void NameCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("name", out s_debugName);
            ShowDebugSettingsCmd();
        }

        /// <summary>
        /// The regularity argument is read as an AssignerRegularity value, and DebugMe compares it
        /// with plain equality.
        /// </summary>
        private static void RegularityCmd(UserArgumentValues args)
        {
            args.GetEnumValueForArgument("regularity", out s_debugRegularity);
            ShowDebugSettingsCmd();
        }

        /// <summary>
        /// When the argument is left out the regular goes back to -1, the wildcard that matches
        /// every regular.
        /// </summary>
        private static void RegularCmd(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("regular"))
            {
                args.GetInt32ValueForArgument("regular", out s_debugRegular);
            }
            else
            {
                s_debugRegular = -1;
            }

            ShowDebugSettingsCmd();
        }

        /// <summary>
        /// When the argument is left out the index goes back to -1, so DebugMe matches functions at
        /// any index.
        /// </summary>
        private static void IndexCmd(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("index"))
            {
                args.GetInt32ValueForArgument("index", out s_debugIndex);
            }
            else
            {
                s_debugIndex = -1;
            }

            ShowDebugSettingsCmd();
        }

        /// <summary>
        /// These filter fields are static and shared by every instance. By default DebugMe traces
        /// only functions named "FaderGain" with PerConsole regularity, at any regular and any
        /// index.
        /// </summary>
        private static string s_debugName = "FaderGain";
        static AssignerRegularity s_debugRegularity = AssignerRegularity.PerConsole;
        static int s_debugRegular = -1;
        static int s_debugIndex = -1;

        #endregion Diagnositics

        /// <summary>
        /// A single trace source shared by all instances. Every DebugMe call site first checks that
        /// its switch allows Verbose, so trace strings are built only when they will be written.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SnapshotStorageGenericStorage));

        /// <summary>
        /// Set by SetFilter. StoreInSnapshot and PendingChanges use m_storeAllowed only when they
        /// are given no filter of their own. PrepareForFire reads m_recallAllowed to decide whether
        /// to arm firing.
        /// </summary>
        protected bool m_storeAllowed = true;
        protected bool m_recallAllowed = true;

        /// <summary>
        /// The memento this function recalls from. It is set by StoreNewCurrent, StoreUpdateCurrent
        /// and StoreModifyCurAbs, and by a memento's InjectIncoming or SetCurrentMemento. It is
        /// cleared by PrepareForFire, ClearCurrentMemento and MementoGoing. When it is null, Fire
        /// plays the init value.
        /// </summary>
        protected SnapshotGenericStorageMemento m_currentMemento;
        /// <summary>
        /// The memento that StoreModifyAbs, StoreModifyRel and FireEditMemento work on. A memento
        /// sets it through InjectForEdit and clears it through ClearEditMemento.
        /// </summary>
        protected SnapshotGenericStorageMemento m_editMemento;

        /// <summary>
        /// Armed by PrepareForFire when recall is allowed, and read by Fire and FireToCrossfade. A
        /// user edit reaching StoreEvent clears it, so a change made after prepare cancels the
        /// pending recall for this function.
        /// </summary>
        protected bool m_somethingToFire = false;

        protected readonly AutoSection m_autoSection;

        /// <summary>
        /// When true, PlayoutValue throws incoming values away. Suspension differs: it keeps the
        /// latest value for later.
        /// </summary>
        bool m_blockPlayout;

        /// <summary>
        /// A non-null value means storage is suspended. It first holds the function's value at the
        /// moment of suspension and is then replaced by each value played out during suspension. On
        /// resume the value it holds is applied.
        /// </summary>
        ValueEventArgs m_suspendedUngroupedValue;
        /// <summary>
        /// The lock is static, so suspend-value access is serialised across every instance rather
        /// than per function.
        /// </summary>
        static readonly object s_suspendValueLock = new object();

        public AutoSection AutoSection { get { return m_autoSection; } }

        /// <summary>
        /// Suspension has no flag of its own; it is read from whether a held value exists.
        /// </summary>
        public bool SuspendStorage { get { return m_suspendedUngroupedValue != null; } }

        /// <summary>
        /// Built only by RegisterForDynamicAutomationIfRequired. While it is null, StoreEvent
        /// records nothing and recalls write nothing to automation.
        /// </summary>
        IAutomatedEntity m_automatedEntity;
        /// <summary>
        /// Holds each instance's dynamic-automation override from the constructor until
        /// RegisterForDynamicAutomationIfRequired reads the entry and removes it. Access to it is
        /// locked on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<SnapshotStorageGenericStorage, bool> s_shouldBeRegisteredWithDynamicAutomation = new Dictionary<SnapshotStorageGenericStorage, bool>();
        /// <summary>
        /// The single automator shared by all instances. While it is null, no entity is ever built
        /// and StoreEvent cannot recognise the playback thread.
        /// </summary>
        static IGenericStorageAutomator s_genericStorageAutomator;

        /// <summary>
        /// When true, a scene recall that finds the function already at the recalled value still
        /// writes that value into the automated entity.
        /// </summary>
        public static bool SceneRecallAlwaysAppliesDynamicAutomationWrite { get; set; }

        /// <summary>
        /// Registration is expected to happen once. The assertion checks that no automator is
        /// present, and the new one is then stored in the static field.
        /// </summary>
        public static void RegisterGenericStorageAutomator(IGenericStorageAutomator genericStorageAutomator)
        {
            PriroraAssert.Assert(s_genericStorageAutomator == null, "Multiple calls to SnapshotStorageGenericStorage.RegisterGenericStorageAutomator");
            s_genericStorageAutomator = genericStorageAutomator;
        }

        /// <summary>
        /// Records an override only when a value is supplied and the options report dynamic
        /// automation support. Otherwise registration later falls back to the automator's default
        /// for the auto section.
        /// </summary>
        public SnapshotStorageGenericStorage(GenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null) : base(genericFunction)
        {
            m_autoSection = autoSection;

            if (dynamicallyAutomateValue != null && Options.Options.SupportsDynamicAutomation)
            {
                lock (s_shouldBeRegisteredWithDynamicAutomation)
                {
                    s_shouldBeRegisteredWithDynamicAutomation.Add(this, dynamicallyAutomateValue.Value);
                }
            }
        }

        /// <summary>
        /// Must run after an automator has been registered, or it does nothing. Example: the
        /// regularity is automated by default and the constructor passed false. The entry is found,
        /// removed and used, so no entity is built even if the auto section default says true.
        /// Because the entry is removed, a second call would use the auto section default instead.
        /// </summary>
        public void RegisterForDynamicAutomationIfRequired()
        {
            if (s_genericStorageAutomator != null && s_genericStorageAutomator.RegularityShouldBeAutomatedByDefault(GenericFunction.GenericAssignerFunction.Regularity))
            {
                bool dynamicallyAutomateValue;

                bool appliedOverride = false;
                lock (s_shouldBeRegisteredWithDynamicAutomation)
                {
                    if (s_shouldBeRegisteredWithDynamicAutomation.TryGetValue(this, out dynamicallyAutomateValue))
                    {
                        s_shouldBeRegisteredWithDynamicAutomation.Remove(this);
                        appliedOverride = true;
                    }
                }

                if (!appliedOverride)
                {
                    dynamicallyAutomateValue = s_genericStorageAutomator.AutoSectionShouldBeAutomatedByDefault(m_autoSection);
                }

                if (dynamicallyAutomateValue)
                {
                    m_automatedEntity = s_genericStorageAutomator.BuildAutomatedEntity(this);
                }
            }
        }

        /// <summary>
        /// Builds the identity text, such as "FaderGain" PerConsole 3 (0), that ToString and
        /// DebugMe use.
        /// </summary>
        private string InfoString()
        {
            var sb = new StringBuilder();

            sb.Append($@"""{GenericFunction.GenericAssignerFunction.Name}"" ");
            sb.Append($"{GenericFunction.GenericAssignerFunction.Regularity} ");
            sb.Append($"{GenericFunction.GenericAssignerFunction.Regular} (");
            sb.Append($"{GenericFunction.GenericAssignerFunction.Index})");

            return sb.ToString();
        }

        public override string ToString()
        {
            // The doubled braces in the interpolated string produce literal braces around the
            // identity text.
            return $"{base.ToString()}{{{InfoString()}}}";
        }

        /// <summary>
        /// Writes a trace only when the regularity, regular, index and name all match the
        /// diagnostics filter. For example, with the default filter a PerConsole "FaderGain" at
        /// regular 3, index 2 traces, but a function named "faderGain" does not.
        /// </summary>
        protected void DebugMe(string mess)
        {
            if (GenericFunction.GenericAssignerFunction.Regularity == s_debugRegularity)
            {
                if (GenericFunction.GenericAssignerFunction.Regular == s_debugRegular || s_debugRegular == -1)
                {
                    if (GenericFunction.GenericAssignerFunction.Index == s_debugIndex || s_debugIndex == -1)
                    {
                        if (string.Equals(GenericFunction.GenericAssignerFunction.Name, s_debugName, StringComparison.Ordinal))
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{InfoString()} (suspend {SuspendStorage}): \"{mess}\"");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the function's value changes. An Unknown origin is narrowed first. A change
        /// on the thread that last ran PrepareForFire counts as SnapshotRecall, and a change on the
        /// automator's playback thread counts as DynamicAutomationPlayback.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // Playback we make more informative
            if (valueOrigin == FunctionNewValueOrigin.Unknown)
            {
                // PrepareForFireThreadId stays set after firing, so later Unknown-origin changes
                // on that same thread are also classed as recalls.
                if (IsPreparedForFireOnThisThread)
                {
                    valueOrigin = FunctionNewValueOrigin.SnapshotRecall;
                }
                else
                {
                    // With no automator registered this is null, so playback can never be
                    // detected.
                    int? playbackThreadId = s_genericStorageAutomator?.PlaybackThreadId;

                    if (playbackThreadId != null && playbackThreadId == Thread.CurrentThread.ManagedThreadId)
                    {
                        valueOrigin = FunctionNewValueOrigin.DynamicAutomationPlayback;
                    }
                }
            }

            // Snapshot recalls are not presented to things that monitor user changes...
            switch (valueOrigin)
            {
                // Recalls raise no UserInput and leave the pending fire state alone.
                case FunctionNewValueOrigin.SnapshotRecall:
                    break;
                // Playback is reported to UserInput listeners but does not cancel a pending
                // recall.
                case FunctionNewValueOrigin.DynamicAutomationPlayback:
                    OnUserInput(this, ungroupedVal);
                    break;
                // Every other origin is treated as a user edit. It disarms this function's pending
                // recall and notifies listeners.
                default:
                    m_somethingToFire = false;
                    OnUserInput(this, ungroupedVal);
                    break;
            }

            // Non-playback values are recorded whenever an entity exists. Playback values are
            // recorded only while Loading is false and the entity reports that it is writing.
            if (m_automatedEntity != null)
            {
                // If this is a dynamic automation playback value, we only accept it if we are in playback...
                if (valueOrigin != FunctionNewValueOrigin.DynamicAutomationPlayback || (!Loading && m_automatedEntity.InWrite()))
                {
                    // Nothing is recorded while storage is suspended.
                    if (m_suspendedUngroupedValue == null)
                    {
                        m_automatedEntity.AddEvent(ungroupedVal);
                    }
                }
            }
        }

        /// <summary>
        /// Plays a value into the function. A blocked storage drops it. A suspended storage only
        /// replaces the held value, so the last value received wins when suspension ends. Otherwise
        /// the value is applied only if it differs from the live one.
        /// </summary>
        protected void PlayoutValue(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            if (m_blockPlayout)
            {
                return;
            }

            bool okToPlay = false;
            // The check and the replacement happen under the same lock that SetSuspendStorage
            // uses. This stops a value from slipping in between suspension starting or ending and
            // the held value being set.
            lock (s_suspendValueLock)
            {
                if (m_suspendedUngroupedValue != null)
                {
                    m_suspendedUngroupedValue = ungroupedVal;
                }
                else
                {
                    okToPlay = true;
                }
            }

            if (okToPlay)
            {
                // Setting an equal value is skipped. For a scene recall the automation entity may
                // still receive the value through
                // ApplyUnchangedSceneRecallValueToDynamicAutomation.
                if (GenericFunction.CurrentUngroupedValue.Equals(ungroupedVal) == false)
                {
                    // Loading brackets the set so that code which checks Loading, such as
                    // StoreEvent's playback test, sees the change as a load.
                    Loading = true;
                    GenericFunction.SetUngroupedValue(ungroupedVal, true, valueOrigin);
                    Loading = false;
                }
                else
                {
                    if (valueOrigin == FunctionNewValueOrigin.SnapshotRecall)
                    {
                        ApplyUnchangedSceneRecallValueToDynamicAutomation(ungroupedVal);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when an automated entity exists and the static
        /// SceneRecallAlwaysAppliesDynamicAutomationWrite switch is on.
        /// </summary>
        private void ApplyUnchangedSceneRecallValueToDynamicAutomation(ValueEventArgs ungroupedVal)
        {
            if (m_automatedEntity != null && SceneRecallAlwaysAppliesDynamicAutomationWrite)
            {
                m_automatedEntity.AddEvent(ungroupedVal);
            }
        }

        /// <summary>
        /// Suspending captures the live value. Resuming applies the held value and only then clears
        /// it. While the set runs, SuspendStorage is still true, so StoreEvent records nothing and
        /// GetUngroupedValueToUse still returns the held value. Example: suspend at 0.5 and then
        /// recall 0.8. The function stays at 0.5, the held value becomes 0.8, and resuming sets
        /// 0.8.
        /// </summary>
        public void SetSuspendStorage(bool suspend)
        {
            if (suspend != SuspendStorage)
            {
                if (suspend)
                {
                    lock (s_suspendValueLock)
                    {
                        m_suspendedUngroupedValue = GenericFunction.CurrentUngroupedValue;
                    }
                }
                else
                {
                    Loading = true;
                    GenericFunction.SetUngroupedValue(m_suspendedUngroupedValue, false, FunctionNewValueOrigin.Unknown);
                    lock (s_suspendValueLock)
                    {
                        m_suspendedUngroupedValue = null;
                    }
                    Loading = false;
                }
            }
        }

        /// <summary>
        /// Blocking takes effect on the next PlayoutValue call. No value is held for later.
        /// </summary>
        public void SetBlockPlayout(bool blockPlayout)
        {
            m_blockPlayout = blockPlayout;
        }

        /// <summary>
        /// Wraps the value to use, which is the held value while suspended. The memento is not
        /// added to any snapshot and does not become the current or edit memento.
        /// </summary>
        public ISnapshotMemento GetMemento()
        {
            return new SnapshotGenericStorageMemento(this, GetUngroupedValueToUse());
        }

        /// <summary>
        /// Raised by StoreEvent for every origin except SnapshotRecall, with the changed
        /// ValueEventArgs as the event arguments.
        /// </summary>
        public event EventHandler UserInput;

        private void OnUserInput(object sender, EventArgs e)
        {
            UserInput?.Invoke(sender, e);
        }

        /// <summary>
        /// Disarms firing as well as dropping the current memento, so a Fire that follows does
        /// nothing until PrepareForFire runs again.
        /// </summary>
        void ISnapshottable.ClearCurrentMemento()
        {
            m_currentMemento = null;
            m_somethingToFire = false;

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe("ClearCurrentMemento.");
            }
        }

        void ISnapshottable.ClearEditMemento()
        {
            m_editMemento = null;

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe("ClearEditMemento.");
            }
        }

        /// <summary>
        /// While suspended, the held value stands in for the live one. Stores and change checks
        /// therefore use the value that will apply when suspension ends.
        /// </summary>
        protected ValueEventArgs GetUngroupedValueToUse()
        {
            return m_suspendedUngroupedValue ?? GenericFunction.CurrentUngroupedValue;
        }

        /// <summary>
        /// The default StoreModifyRel behaves like an absolute modify. It overwrites the edit
        /// memento with a clone of the value to use, or creates and adds one. Derived classes can
        /// override it to apply a true relative change.
        /// </summary>
        protected virtual void RelativeUpdate(ISnapshot snapShot)
        {
            ValueEventArgs val = GetUngroupedValueToUse();

            if (m_editMemento != null)
            {
                m_editMemento.Value = (ValueEventArgs)val.Clone();

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe($"Default StoreModifyRel: Modify: Current is [{val}] Snap is [{m_editMemento.Value}]");
                }
            }
            else
            {
                // The assignment inside Add remembers the new memento, so later modify calls
                // update it instead of adding another.
                snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, val));

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe($"Default StoreModifyRel: Adding: Current is [{val}] Init is [{GenericFunction.InitValue}] modifyMemento[{m_editMemento.Value}]");
                }
            }
        }

        public ValueEventArgs GetFunctionInitValue()
        {
            return GenericFunction.InitValue;
        }

        public ValueEventArgs GetFunctionCurrentUngroupedValue()
        {
            return GenericFunction.CurrentUngroupedValue;
        }

        public IAutomatedEntity GetAutomatedEntity()
        {
            return m_automatedEntity;
        }

        /// <summary>
        /// Playback values go through PlayoutValue, so blocking and suspension apply to them as
        /// they do to recalls.
        /// </summary>
        public void ApplyAutomationPlayoutValue(ValueEventArgs recalledValue)
        {
            PlayoutValue(recalledValue, FunctionNewValueOrigin.DynamicAutomationPlayback);
        }

        /// <summary>
        /// The filter, when given, replaces m_storeAllowed for this call only. Its auto section is
        /// read through the function's storage cast to this type.
        /// </summary>
        void ISnapshottable.StoreInSnapshot(ISnapshot snapShot, StoreMode storeMode, ISnapshotFilter filter)
        {
            // First point to the function value...
            ValueEventArgs val = GetUngroupedValueToUse();

            // Figure out whether we want to store this...
            bool storeAllowed = m_storeAllowed;
            if (filter != null)
            {
                storeAllowed = filter.Store(GenericFunction.GenericAssignerFunction.Regular,
                    GenericFunction.GenericAssignerFunction.Regularity, ((SnapshotStorageGenericStorage)GenericFunction.GenericStorage).m_autoSection);
            }

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe($"{storeMode}: storeAllowed [{storeAllowed}] ({(filter == null ? "No filter supplied" : "Using supplied filter")})");
            }

            // Only store if allowed...
            if (storeAllowed)
            {
                // A value equal to init adds nothing and leaves the current memento null. Example:
                // init 0 and value 0 store nothing, so a later Fire plays init, which is 0.
                if (storeMode == StoreMode.StoreNewCurrent)
                {
                    SnapshotGenericStorageMemento memento = null;
                    if (val.Equals(GenericFunction.InitValue) == false)
                    {
                        snapShot.Add(memento = new SnapshotGenericStorageMemento(this, val));

                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe($"{storeMode}: Adding: Current to store is [{val}] Init is [{GenericFunction.InitValue}] Memento [{memento.Value}]");
                        }
                    }

                    m_currentMemento = memento;
                }
                else if (storeMode == StoreMode.StoreNew || storeMode == StoreMode.StoreNewAll)
                {
                    // StoreNewAll stores every allowed value, including init values;
                    // StoreNew skips init values.
                    if (val.Equals(GenericFunction.InitValue) == false || storeMode == StoreMode.StoreNewAll)
                    {
                        // These mementos are added to the snapshot but not tracked as current or
                        // edit, so later update modes do not touch them.
                        SnapshotGenericStorageMemento memento;
                        snapShot.Add(memento = new SnapshotGenericStorageMemento(this, val));

                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe($"{storeMode}: Adding: Current to store is [{val}] Init is [{GenericFunction.InitValue}] Memento [{memento.Value}]");
                        }
                    }
                }
                else if (storeMode == StoreMode.StoreUpdateCurrent)
                {
                    // The current memento is updated in place only when its value differs.
                    // Example: the memento holds 0.3 and the live value is 0.7, so the memento
                    // becomes a clone of 0.7 and nothing is added. Without a current memento a new
                    // one is added, unless the value equals init.
                    if (m_currentMemento != null)
                    {
                        if (m_currentMemento.Value.Equals(val) == false)
                        {
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                DebugMe($"StoreUpdate: Modify: Current to store is [{val}] Snap is [{m_currentMemento.Value}]");
                            }

                            m_currentMemento.Value = (ValueEventArgs)val.Clone();

                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                DebugMe($"StoredUpate: Modify: m_memento now [{m_currentMemento.Value}]");
                            }
                        }
                    }
                    else
                    {
                        if (val.Equals(GenericFunction.InitValue) == false)
                        {
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                DebugMe($"StoreUpdate: Adding: Current to store is [{val}] Init is [{GenericFunction.InitValue}]");
                            }

                            snapShot.Add(m_currentMemento = new SnapshotGenericStorageMemento(this, val));
                        }
                    }
                }
                else if (storeMode == StoreMode.StoreChangesFromCurrent)
                {
                    // Adds an untracked memento only for a difference, measured from the current
                    // memento or from init when there is none. The current memento itself is left
                    // unchanged.
                    SnapshotGenericStorageMemento memento = m_currentMemento;
                    if (memento != null)
                    {
                        if (memento.Value.Equals(val) == false)
                        {
                            snapShot.Add(new SnapshotGenericStorageMemento(this, val));
                        }
                    }
                    else
                    {
                        if (val.Equals(GenericFunction.InitValue) == false)
                        {
                            snapShot.Add(new SnapshotGenericStorageMemento(this, val));
                        }
                    }
                }
                else if (storeMode == StoreMode.StoreModifyAbs)
                {
                    // Absolute modify always writes the value, even one equal to init, into the
                    // edit memento or a new one.
                    if (m_editMemento != null)
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe($"StoreModifyAbs: Modify: Current to store is [{val}] Snap is [{m_editMemento.Value}]");
                        }

                        m_editMemento.Value = (ValueEventArgs)val.Clone();
                    }
                    else
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe($"StoreModifyAbs: Adding: Current to store is [{val}] Init is [{GenericFunction.InitValue}]");
                        }

                        snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, val));
                    }
                }
                else if (storeMode == StoreMode.StoreModifyRel)
                {
                    // The behaviour depends on the RelativeUpdate override of the concrete type.
                    RelativeUpdate(snapShot);
                }
                else if (storeMode == StoreMode.StoreModifyCurAbs)
                {
                    // Stm abs is directed only at m_currentMemento ...
                    if (m_currentMemento != null)
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe($"StoreModifyCurAbs: Modify: Current to store is [{val}] Snap is [{m_currentMemento.Value}]");
                        }

                        m_currentMemento.Value = (ValueEventArgs)val.Clone();
                    }
                    else
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe($"StoreModifyCurAbs: Adding: Current to store is [{val}] Init is [{GenericFunction.InitValue}]");
                        }

                        snapShot.Add(m_currentMemento = new SnapshotGenericStorageMemento(this, val));
                    }
                }
                else
                {
                    // An unrecognised mode stores nothing and is reported at Error level.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Unknown store mode {0}", storeMode);
                }
            }
        }

        /// <summary>
        /// Only ever sets changes to true, never back to false, so one ref flag can gather results
        /// over many snapshottables. The comparison is against the current memento in
        /// FromCurrentSnapshot mode when one exists, and against init otherwise.
        /// </summary>
        void ISnapshottable.PendingChanges(ref bool changes, ISnapshotFilter filter, PendingChangesMode changesMode)
        {
            // First point to the function value...
            ValueEventArgs val = GetUngroupedValueToUse();

            // Determine whether we should check...
            bool storeAllowed = m_storeAllowed;
            if (filter != null)
            {
                storeAllowed = filter.Store(GenericFunction.GenericAssignerFunction.Regular,
                    GenericFunction.GenericAssignerFunction.Regularity, m_autoSection);
            }

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe($"PendingChanges changes: storeAllowed [{storeAllowed}] ({(filter == null ? "No filter supplied" : "Using supplied filter")})");
            }

            // Test storeAllowed...
            if (storeAllowed)
            {
                SnapshotGenericStorageMemento memento = m_currentMemento;
                if (changesMode == PendingChangesMode.FromCurrentSnapshot && memento != null)
                {
                    if (memento.Value.Equals(val) == false)
                    {
                        changes = true;
                    }
                }
                else
                {
                    if (val.Equals(GenericFunction.InitValue) == false)
                    {
                        changes = true;
                    }
                }

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe($"PendingChanges changes:[{changes}] Cur val:[{val}] Memento:[{m_currentMemento}]");
                }
            }
        }

        /// <summary>
        /// The managed thread id last passed to PrepareForFire. IsPreparedForFireOnThisThread
        /// compares the calling thread against it.
        /// </summary>
        int PrepareForFireThreadId { get; set; }

        /// <summary>
        /// Clearing the current memento first means only mementos injected after this call decide
        /// what Fire plays. Firing is armed only when recall is allowed.
        /// </summary>
        void ISnapshottable.PrepareForFire(int threadId)
        {
            m_currentMemento = null; // kill any memento so we are now controlled direct by m_recallAllowed and m_storeAllowed
            m_somethingToFire = false; // go off and decide stuff..

            // Now, just prepare for fire by deducing whether we want this thing to be able to fire at all...
            PrepareForFireThreadId = threadId;
            if (m_recallAllowed)
            {
                m_somethingToFire = true;
            }

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe($"PrepareForFire: Something to fire set to {m_somethingToFire}");
            }
        }

        public bool IsPreparedForFireOnThisThread { get { return Thread.CurrentThread.ManagedThreadId == PrepareForFireThreadId; } }

        /// <summary>
        /// Plays the current memento, or the init value when none was injected, as a
        /// SnapshotRecall. A snapshot holding nothing for this function therefore returns it to
        /// init.
        /// </summary>
        void ISnapshottable.Fire()
        {
            if (m_somethingToFire)
            {
                if (m_currentMemento != null)
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe($"Fire: Playout current memento value {m_currentMemento.Value}");
                    }

                    PlayoutValue(m_currentMemento.Value, FunctionNewValueOrigin.SnapshotRecall);
                }
                else
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe($"Fire: Playout init value {GenericFunction.InitValue}");
                    }

                    PlayoutValue(GenericFunction.InitValue, FunctionNewValueOrigin.SnapshotRecall);
                }
            }
        }

        /// <summary>
        /// Added to the crossfade as SwitchAt: the recalled value is played once the fade reaches
        /// its end (1); real values that can be scaled glide instead.
        /// </summary>
        public virtual void FirePercentage(double percentage)
        {
            // Below 1 nothing happens. At 1 or above Fire runs, and Fire still checks
            // m_somethingToFire. For example, 0.99 does nothing and 1.0 plays the value.
            if (percentage >= 1)
            {
                ((ISnapshottable)this).Fire();
            }
        }

        /// <summary>
        /// Filter arguments, when present, replace the function's own regularity and regular as the
        /// crossfade key. The auto section always comes from this storage.
        /// </summary>
        protected virtual void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            if (filterArgs == null)
            {
                crossfadeCollection.Add(GenericFunction.GenericAssignerFunction.Regularity, GenericFunction.GenericAssignerFunction.Regular,
                    m_autoSection, this, TransitionStyle.SwitchAt);
                return;
            }

            crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, m_autoSection, this, TransitionStyle.SwitchAt);
        }

        /// <summary>
        /// Chooses the same target as Fire but compares it with the live value, not the held one.
        /// The function joins the crossfade only if that value would change.
        /// </summary>
        void ISnapshottable.FireToCrossfade(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            if (m_somethingToFire)
            {
                ValueEventArgs val = m_currentMemento != null ? m_currentMemento.Value : GenericFunction.InitValue;

                if (GenericFunction.CurrentUngroupedValue.Equals(val) == false)
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe($"FireToCrossfade: Add to the crossfade collection...");
                    }

                    AddToCrossfadeCollection(crossfadeCollection, filterArgs);
                }
                else
                {
                    // NB don't actually playout the value - but we certainly want to
                    ApplyUnchangedSceneRecallValueToDynamicAutomation(val);

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe($"FireToCrossfade: Not adding to the crossfade collection as already at value... {val}");
                    }
                }
            }
        }

        /// <summary>
        /// Plays the edit memento as a recall, whether or not firing is armed. Without an edit
        /// memento it does nothing.
        /// </summary>
        void ISnapshottable.FireEditMemento()
        {
            if (m_editMemento != null)
            {
                PlayoutValue(m_editMemento.Value, FunctionNewValueOrigin.SnapshotRecall);
            }
        }

        /// <summary>
        /// The filter results persist in the instance fields and govern later store and fire calls
        /// made without a filter. Filter arguments replace the function's own regular and
        /// regularity in the filter query.
        /// </summary>
        void ISnapshottable.SetFilter(ISnapshotFilter snapFilt, FilterSetMode setMode, SnapshotFilterArgs args)
        {
            if (setMode == FilterSetMode.Store || setMode == FilterSetMode.Both)
            {
                m_storeAllowed = snapFilt.Store(args == null ? GenericFunction.GenericAssignerFunction.Regular : args.Regular,
                    args == null ? GenericFunction.GenericAssignerFunction.Regularity : args.Regularity, m_autoSection);

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe($"SetFilter: m_storeAllowed set to {m_storeAllowed}");
                }
            }

            if (setMode == FilterSetMode.Recall || setMode == FilterSetMode.Both)
            {
                m_recallAllowed = snapFilt.Recall(args == null ? GenericFunction.GenericAssignerFunction.Regular : args.Regular,
                    args == null ? GenericFunction.GenericAssignerFunction.Regularity : args.Regularity, m_autoSection);

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe($"SetFilter: m_recallAllowed set to {m_recallAllowed}");
                }
            }
        }

        /// <summary>
        /// The notification lists, kept apart from the name lookup tables. Each upgrader or
        /// downgrader appears at most once, however many names it registered.
        /// </summary>
        private static readonly List<ISnapshotStorageGenericStorageUpgrader> s_upgraders = new List<ISnapshotStorageGenericStorageUpgrader>();
        private static readonly List<ISnapshotStorageGenericStorageDowngrader> s_downgraders = new List<ISnapshotStorageGenericStorageDowngrader>();

        /// <summary>
        /// Notify every registered ISnapshotStorageGenericStorageUpgrader that an upgrade is starting.
        /// </summary>
        /// <param name="snapshot">The snapshot being upgraded or downgraded - use this to feed the UpgradeMemento method</param>
        /// <param name="automationVersion">The AutomationVersion of the snapshot before the upgrade started</param>
        /// <param name="upgradeDowngradeMetadata">List of upgrade downgrade metadata - input/output parameter - add new entries at end</param>
        public static void UpgradeStarts(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // Notifies upgraders in registration order, passing them only the snapshot.
            foreach (var upgrader in s_upgraders)
            {
                upgrader.UpgradeStarts(snapshot);
            }
        }

        /// <summary>
        /// Notify every registered ISnapshotStorageGenericStorageUpgrader that an upgrade has ended.
        /// </summary>
        /// <param name="snapshot">The snapshot being upgraded or downgraded - use this to feed the UpgradeMemento method</param>
        /// <param name="automationVersion">The AutomationVersion of the snapshot before the upgrade started</param>
        /// <param name="upgradeDowngradeMetadata">List of upgrade downgrade metadata - input/output parameter - add new entries at end</param>
        public static void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // Notifies upgraders in registration order, passing the version and the metadata list
            // that they may add entries to.
            foreach (var upgrader in s_upgraders)
            {
                upgrader.UpgradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
            }
        }

        /// <summary>
        /// Notify every registered ISnapshotStorageGenericStorageDowngrader that a downgrade is starting.
        /// </summary>
        /// <param name="snapshot">The snapshot being upgraded or downgraded - use this to feed the UpgradeMemento method</param>
        /// <param name="automationVersion">The AutomationVersion of the snapshot before the upgrade started</param>
        /// <param name="upgradeDowngradeMetadata">List of upgrade downgrade metadata - input/output parameter - add new entries at end</param>
        public static void DowngradeStarts(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // Notifies downgraders in registration order, passing them only the snapshot.
            foreach (var downgrader in s_downgraders)
            {
                downgrader.DowngradeStarts(snapshot);
            }
        }

        /// <summary>
        /// Notify every registered ISnapshotStorageGenericStorageDowngrader that a downgrade has ended.
        /// </summary>
        /// <param name="snapshot">The snapshot being upgraded or downgraded - use this to feed the UpgradeMemento method</param>
        /// <param name="automationVersion">The AutomationVersion of the snapshot before the upgrade started</param>
        /// <param name="upgradeDowngradeMetadata">List of upgrade downgrade metadata - input/output parameter - add new entries at end</param>
        public static void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // Notifies downgraders in registration order, passing the version and the metadata
            // list that they may add entries to.
            foreach (var downgrader in s_downgraders)
            {
                downgrader.DowngradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
            }
        }

        /// <summary>
        /// Lookup tables indexed by (int)regularity, each mapping a function name to its handler.
        /// The arrays are sized by the number of enum names, so the indexing relies on
        /// AssignerRegularity values running from 0 without gaps. Entries start null and are
        /// created on first registration.
        /// </summary>
        static readonly Dictionary<string, ISnapshotStorageGenericStorageUpgrader>[] s_mementosToUpgrade =
            new Dictionary<string, ISnapshotStorageGenericStorageUpgrader>[Enum.GetNames(typeof(AssignerRegularity)).Length];
        static readonly Dictionary<string, ISnapshotStorageGenericStorageDowngrader>[] s_mementosToDowngrade =
            new Dictionary<string, ISnapshotStorageGenericStorageDowngrader>[Enum.GetNames(typeof(AssignerRegularity)).Length];

        /// <summary>
        /// Finds a handler by the memento's regularity and then its name, and leaves the memento
        /// untouched if there is none. The handler runs while the table lock is held.
        /// </summary>
        static void UpgradeDowngradeMemento(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, SnapshotGenericStorageMemento memento)
        {
            if (upgradeDowngrade == UpgradeDowngrade.Upgrade)
            {
                lock (s_mementosToUpgrade)
                {
                    if (s_mementosToUpgrade[(int)memento.Regularity] != null)
                    {
                        if (s_mementosToUpgrade[(int)memento.Regularity].TryGetValue(memento.Name,
                            out ISnapshotStorageGenericStorageUpgrader upgrader))
                        {
                            upgrader.UpgradeMemento(snapshot, automationVersion, memento);
                        }
                    }
                }
            }
            else if (upgradeDowngrade == UpgradeDowngrade.Downgrade)
            {
                lock (s_mementosToDowngrade)
                {
                    if (s_mementosToDowngrade[(int)memento.Regularity] != null)
                    {
                        if (s_mementosToDowngrade[(int)memento.Regularity].TryGetValue(memento.Name,
                            out ISnapshotStorageGenericStorageDowngrader downgrader))
                        {
                            downgrader.DowngradeMemento(snapshot, automationVersion, memento);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the table for a regularity on first use. Dictionary.Add throws if that name
        /// already has an upgrader for that regularity.
        /// </summary>
        static void AddUpgraderByRegularity(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity regularity)
        {
            lock (s_mementosToUpgrade)
            {
                if (s_mementosToUpgrade[(int)regularity] == null)
                {
                    s_mementosToUpgrade[(int)regularity] = new Dictionary<string, ISnapshotStorageGenericStorageUpgrader>();
                }

                s_mementosToUpgrade[(int)regularity].Add(name, upgrader);
            }
        }

        /// <summary>
        /// A null regularity registers the name under every regularity. Example: registering
        /// "FaderGain" with null and then again with PerConsole throws on the second call, because
        /// the PerConsole entry already exists.
        /// </summary>
        public static void RegisterUpgrader(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity? regularity = null)
        {
            lock (s_upgraders)
            {
                if (!s_upgraders.Contains(upgrader))
                {
                    s_upgraders.Add(upgrader);
                }
            }

            if (regularity != null)
            {
                AddUpgraderByRegularity(upgrader, name, regularity.Value);
            }
            else
            {
                foreach (AssignerRegularity reg in Enum.GetValues(typeof(AssignerRegularity)))
                {
                    AddUpgraderByRegularity(upgrader, name, reg);
                }
            }
        }

        /// <summary>
        /// Creates the table for a regularity on first use. Dictionary.Add throws if that name
        /// already has a downgrader for that regularity.
        /// </summary>
        static void AddDowngraderByRegularity(ISnapshotStorageGenericStorageDowngrader downgrader, string name, AssignerRegularity regularity)
        {
            lock (s_mementosToDowngrade)
            {
                if (s_mementosToDowngrade[(int)regularity] == null)
                {
                    s_mementosToDowngrade[(int)regularity] = new Dictionary<string, ISnapshotStorageGenericStorageDowngrader>();
                }

                s_mementosToDowngrade[(int)regularity].Add(name, downgrader);
            }
        }

        /// <summary>
        /// Works like RegisterUpgrader. The downgrader is listed once for notifications, and a null
        /// regularity registers the name under every regularity.
        /// </summary>
        public static void RegisterDowngrader(ISnapshotStorageGenericStorageDowngrader downgrader, string name, AssignerRegularity? regularity = null)
        {
            lock (s_downgraders)
            {
                if (!s_downgraders.Contains(downgrader))
                {
                    s_downgraders.Add(downgrader);
                }
            }

            if (regularity != null)
            {
                AddDowngraderByRegularity(downgrader, name, regularity.Value);
            }
            else
            {
                foreach (AssignerRegularity reg in Enum.GetValues(typeof(AssignerRegularity)))
                {
                    AddDowngraderByRegularity(downgrader, name, reg);
                }
            }
        }

        /// <summary>
        /// The memento keeps the value and the function identity, serialised through DataContract
        /// and protobuf tags 1 to 6. The storage link is not serialised, so after loading it is
        /// null until Reconnect or ReconnectToThis finds the function.
        /// </summary>
        [DataContract]
        [ProtoBuf.ProtoContract]
        public class SnapshotGenericStorageMemento : ISnapshotMemento, ICloneable
        {
            /// <summary>
            /// The link to the owning storage. While it is null, most methods below do nothing or
            /// only trace a warning.
            /// </summary>
            SnapshotStorageGenericStorage m_snapshotGenericStorage;

            [DataMember]
            [ProtoBuf.ProtoMember(1)]
            ValueEventArgs m_value;

            [DataMember]
            [ProtoBuf.ProtoMember(2)]
            string m_name;

            [DataMember]
            [ProtoBuf.ProtoMember(3)]
            int m_regular;

            [DataMember]
            [ProtoBuf.ProtoMember(4)]
            AssignerRegularity m_regularity;

            [DataMember]
            [ProtoBuf.ProtoMember(5)]
            int m_index;

            [DataMember]
            [ProtoBuf.ProtoMember(6)]
            AutoSection m_autoSection;

            /// <summary>
            /// Wildcards that SameIdentity honours only on the memento passed to it. The regularity
            /// wildcard is the enum's default value.
            /// </summary>
            public const int WildcardRegular = -1;
            public const AssignerRegularity WildcardRegularity = default(AssignerRegularity);
            public const int WildCardIndex = -1;

            /// <summary>
            /// Used by serializers and by Clone; it leaves every field at its default.
            /// </summary>
            public SnapshotGenericStorageMemento()
            {
            }

            /// <summary>
            /// Rejects a null value and stores a clone. It copies the function's name, regular,
            /// regularity, index and auto section as they stand at construction.
            /// </summary>
            public SnapshotGenericStorageMemento(SnapshotStorageGenericStorage snapshotGenericStorage, ValueEventArgs mementoValue)
            {
                if (mementoValue == null) throw new ArgumentException("Memento value must be a ValueEventArgs - it can't be null.");

                m_snapshotGenericStorage = snapshotGenericStorage;
                m_value = (ValueEventArgs)mementoValue.Clone();

                m_name = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Name;
                m_regular = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular;
                m_regularity = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regularity;
                m_index = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Index;
                m_autoSection = m_snapshotGenericStorage.m_autoSection;
            }

            public int VisitorId { get; set; }

            public string Name
            {
                get
                {
                    return m_name;
                }
                set
                {
                    m_name = value;
                }
            }

            public int Regular
            {
                get
                {
                    return m_regular;
                }
                set
                {
                    m_regular = value;
                }
            }

            public AssignerRegularity Regularity
            {
                get
                {
                    return m_regularity;
                }
                set
                {
                    m_regularity = value;
                }
            }

            public int Index
            {
                get
                {
                    return m_index;
                }
                set
                {
                    m_index = value;
                }
            }

            public AutoSection AutoSection
            {
                get { return m_autoSection; }
                set { m_autoSection = value; }
            }

            /// <summary>
            /// The setter rejects null but does not clone, so callers in this class clone before
            /// assigning.
            /// </summary>
            public ValueEventArgs Value
            {
                get { return m_value; }
                set
                {
                    if (value == null) throw new ArgumentException("Value must be a ValueEventArgs - it can't be null.");
                    m_value = value;
                }
            }

            /// <summary>
            /// Runs before the fields are filled, so data that carries no auto section leaves it as
            /// None. The Roll methods use None to decide whether a filter is consulted.
            /// </summary>
            [OnDeserializing]
            void OnDeserializing(StreamingContext context)
            {
                m_autoSection = AutoSection.None;
            }

            /// <summary>
            /// Copies the identity, clones the value and shares the same storage link.
            /// </summary>
            public object Clone()
            {
                return new SnapshotGenericStorageMemento()
                {
                    m_snapshotGenericStorage = m_snapshotGenericStorage,
                    m_value = (ValueEventArgs)m_value.Clone(),
                    m_name = m_name,
                    m_regular = m_regular,
                    m_regularity = m_regularity,
                    m_index = m_index,
                    m_autoSection = m_autoSection,
                };
            }

            /// <summary>
            /// The regular, index and regularity may each be wildcarded on the other memento. The
            /// name must always match ordinally. Example: this memento has regular 3 and index 0,
            /// and x has regular -1 and index 0 with the same regularity and name, so the result is
            /// true.
            /// </summary>
            public bool SameIdentity(ISnapshotMemento memento, bool excludeRegular)
            {
                SnapshotGenericStorageMemento x = memento as SnapshotGenericStorageMemento;
                if (x != null)
                {
                    if ((m_regular == x.m_regular || excludeRegular) || x.m_regular == WildcardRegular)
                    {
                        if (m_index == x.m_index || x.m_index == WildCardIndex)
                        {
                            if ((m_regularity == x.m_regularity) || x.m_regularity == WildcardRegularity)
                            {
                                return string.Equals(m_name, x.m_name, StringComparison.Ordinal);
                            }
                        }
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// A non-null preamble makes each step print its result to the console. Identity is
            /// checked with the regular included, and then the values are compared.
            /// </summary>
            public bool SameIdentityAndValue(ISnapshotMemento memento, string diagPreamble = null)
            {
                if (diagPreamble != null)
                {
                    Console.WriteLine($"{diagPreamble}SnapshotStorage SameIdentityAndValue checking {this} against {memento}");
                }

                SnapshotGenericStorageMemento memento1 = memento as SnapshotGenericStorageMemento;
                if (memento1 == null)
                {
                    if (diagPreamble != null)
                    {
                        Console.WriteLine($"{diagPreamble}SnapshotStorage - Types differ.");
                    }

                    return false;
                }

                if (!SameIdentity(memento, false))
                {
                    if (diagPreamble != null)
                    {
                        Console.WriteLine($"{diagPreamble}SnapshotStorage - Identities differ.");
                    }

                    return false;
                }

                if (m_value.Equals(memento1.Value) == false)
                {
                    if (diagPreamble != null)
                    {
                        Console.WriteLine($"{diagPreamble}SnapshotStorage - Values differ.");
                    }

                    return false;
                }

                if (diagPreamble != null)
                {
                    Console.WriteLine($"{diagPreamble}SnapshotStorage - same so returning true.");
                }
                return true;
            }

            private string InfoString()
            {
                StringBuilder sb = new StringBuilder();

                string markers = m_snapshotGenericStorage == null
                    ? "!"
                    : m_snapshotGenericStorage.m_currentMemento == this
                        ? "*"
                        : m_snapshotGenericStorage.m_editMemento == this ? "&" : "+";

                if (m_snapshotGenericStorage != null &&
                    m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular != Regular)
                {
                    markers += "{@" + m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular + "}";
                }

                sb.Append($"[\"{m_name}\" ").Append($"{m_regularity} ").Append($"{m_regular} ").Append($"({m_index}) ");
                sb.Append($"{m_autoSection} ").Append($"{markers}] ");

                if (m_value == null)
                {
                    sb.Append("NO VALUE!! VALUE IS NULL! (This is bad).");
                }
                else
                {
                    sb.Append($"{m_value.ToString().Replace("\n", string.Empty).Replace("\r", string.Empty)}");
                }

                return sb.ToString();
            }

            public void Show(string preamble)
            {
                Console.WriteLine($"{preamble}{InfoString()}");
            }

            public override string ToString()
            {
                return $"{base.ToString()}{InfoString()}";
            }

            /// <summary>
            /// Makes this the storage's current memento, which is what Fire plays after
            /// PrepareForFire.
            /// </summary>
            public void InjectIncoming()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_currentMemento = this;

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe($"InjectIncoming {this}");
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "InjectIncoming: NULL generic storage!");
                }
            }

            /// <summary>
            /// Has the same effect as InjectIncoming and differs only in its trace text.
            /// </summary>
            public void SetCurrentMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_currentMemento = this;

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe($"SetCurrentMemento {this}");
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "SetCurrentMemento: NULL generic storage!");
                }
            }

            /// <summary>
            /// Goes through the interface method, so the storage is also disarmed and will not
            /// fire.
            /// </summary>
            public void ClearSnapshottablesCurrentMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    ((ISnapshottable)m_snapshotGenericStorage).ClearCurrentMemento();

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe("ClearSnapshottablesCurrentMemento calls ClearCurrentMemento");
                    }
                }
            }

            /// <summary>
            /// Reconnects using the memento's own regular and regularity.
            /// </summary>
            public void Reconnect(bool tryReconnectSlaves)
            {
                ReconnectToThis(m_regular, m_regularity);
            }

            /// <summary>
            /// Returns at once if already linked to a function with this regular and regularity;
            /// name and index are not compared there. Otherwise it unlinks, looks the function up
            /// locally, and on success takes that storage's auto section. The memento's own regular
            /// and regularity fields are left unchanged.
            /// </summary>
            public void ReconnectToThis(int regular, AssignerRegularity regularity, bool warningNotExpected = true)
            {
                if (m_snapshotGenericStorage != null
                    && m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular == regular
                    && m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regularity == regularity)
                {
                    // We already are reconnected...
                    return;
                }

                m_snapshotGenericStorage = null;

                // With a null value the memento stays unlinked.
                if (m_value == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ReconnectToThis failed for memento {0} (reg:{1} regularity:{2}) as Value is NULL!", this, regular, regularity);
                    return;
                }

                if (((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(m_name, regularity, regular, m_index) is
                    GenericAssignerFunction genericFunction)
                {
                    m_snapshotGenericStorage = genericFunction.GenericFunction.GenericStorage as SnapshotStorageGenericStorage;
                }

                // An unlinked result is reported only when warningNotExpected is true.
                if (m_snapshotGenericStorage == null)
                {
                    if (warningNotExpected)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "ReconnectToThis failed for memento {0} (reg:{1} regularity:{2})", this, regular, regularity);
                    }
                    return;
                }

                // Sanity check...
                m_autoSection = m_snapshotGenericStorage.m_autoSection;
            }

            /// <summary>
            /// Delegates to the static lookup by regularity and name, so only registered handlers
            /// change the memento.
            /// </summary>
            public void UpgradeDowngrade(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
            {
                UpgradeDowngradeMemento(snapshot, automationVersion, upgradeDowngrade, this);
            }

            /// <summary>
            /// Makes this the storage's edit memento, the one StoreModifyAbs, StoreModifyRel and
            /// FireEditMemento work on.
            /// </summary>
            public void InjectForEdit()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_editMemento = this;
                }
            }

            public void FireEditMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    ((ISnapshottable)m_snapshotGenericStorage).FireEditMemento();
                }
            }

            /// <summary>
            /// A memento holds one value with nothing nested, so there is nothing to remove.
            /// </summary>
            public void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch)
            {
                // No sub-mementos so nothing to do...
            }

            /// <summary>
            /// Clears the storage's current memento only if it is this one. The edit memento is
            /// left as it is.
            /// </summary>
            public void MementoGoing()
            {
                if (m_snapshotGenericStorage != null)
                {
                    if (m_snapshotGenericStorage.m_currentMemento == this)
                    {
                        m_snapshotGenericStorage.m_currentMemento = null;

                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            m_snapshotGenericStorage.DebugMe("Memento Going...");
                        }
                    }
                }
            }

            public int PurgeDuplicates()
            {
                // No sub-mementos so nothing to do...
                return 0;
            }

            public int PurgeDefaultValues()
            {
                // No sub-mementos so nothing to do...
                return 0;
            }

            public int PurgeInvalidMementos()
            {
                // No sub-mementos so nothing to do...
                return 0;
            }

            /// <summary>
            /// A null value is the only state counted as invalid.
            /// </summary>
            public bool IsInvalid()
            {
                return m_value == null;
            }

            /// <summary>
            /// An unlinked memento is never the default, because the init value to compare with is
            /// unknown.
            /// </summary>
            public bool IsDefaultValue()
            {
                if (m_snapshotGenericStorage == null)
                    return false;

                return m_snapshotGenericStorage.GenericFunction.InitValue.Equals(m_value);
            }

            public void Subtract(ISnapshotMemento subtractMemento, string diagPremable = null)
            {
                // No sub-mementos so nothing to do...
            }

            public void ForEveryMemento(Action<ISnapshotMemento> callback)
            {
                // No sub-mementos so nothing to do...
            }

            /// <summary>
            /// Clears the storage's edit memento even if it is another memento.
            /// </summary>
            public void ClearEditMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_editMemento = null;
                }
            }

            /// <summary>
            /// Method to implement changes to a snapshot because of a merge... Intended to be implemented on the most
            /// dependent memento (to normal Snaps - Attribs and Global functions). This will give it the opportunity
            /// to rewrite itself into another snap (which is to be merged with behaviour set by the filter). So basically
            /// you implement this so that it can successfully rewrite itself into another snap which is to be merged (read
            /// this Memento::MergeIn).
            /// </summary>
            /// <param name="mergeSnapshot">A snap to place the memento into.</param>
            /// <param name="filter">The filter governin how things are merged.</param>
            /// <param name="storeMode">How to place things in the snap.</param>
            public void MergeChanges(ISnapshot mergeSnapshot, ISnapshotFilter filter, StoreMode storeMode)
            {
                // Stores the linked function's value to use, not this memento's value, into the
                // merge snapshot under the given mode and filter.
                if (m_snapshotGenericStorage != null)
                {
                    ((ISnapshottable)m_snapshotGenericStorage).StoreInSnapshot(mergeSnapshot, storeMode, filter);
                }
            }

            public void RollModify(ISnapshotMemento rollMem, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode)
            {
                // The filter is consulted only when the memento has an auto section other than
                // None. With no filter the roll always applies, and filter arguments replace the
                // memento's own identity in the query.
                if (m_autoSection != AutoSection.None || snapFilt == null)
                {
                    bool recAllowed = snapFilt == null || (filterArgs != null
                        ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, m_autoSection)
                        : snapFilt.Recall(m_regular, m_regularity, m_autoSection));

                    if (recAllowed)
                    {
                        // Takes a clone of the other memento's value. The cast throws if that
                        // memento is of another type.
                        m_value = (ValueEventArgs)((SnapshotGenericStorageMemento)rollMem).m_value.Clone();
                    }
                }
            }

            /// <summary>
            /// The same gate as RollModify. When allowed, a clone is added to the snapshot and
            /// returned; otherwise the result is null.
            /// </summary>
            public ISnapshotMemento RollAdd(ISnapshot snapshot, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode)
            {
                if (m_autoSection != AutoSection.None || snapFilt == null)
                {
                    bool recAllowed = snapFilt == null || (filterArgs != null
                        ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, m_autoSection)
                        : snapFilt.Recall(m_regular, m_regularity, m_autoSection));

                    if (recAllowed)
                    {
                        ISnapshotMemento newMementoForSnapshot = (ISnapshotMemento)Clone();
                        snapshot.Add(newMementoForSnapshot);
                        return newMementoForSnapshot;
                    }
                }
                return null;
            }

            /// <summary>
            /// Reports whether removal is allowed. With a filter and auto section None it is always
            /// false.
            /// </summary>
            public bool RollRemove(ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs)
            {
                if (m_autoSection != AutoSection.None || snapFilt == null)
                {
                    return snapFilt == null || (filterArgs == null ? snapFilt.Recall(m_regular, m_regularity, m_autoSection)
                        : snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, m_autoSection));
                }
                return false;
            }
        }
    }
}
