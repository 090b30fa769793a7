using System.Diagnostics;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.UtilsLib;
using SeverityTraceSource = PRIRORA.Severity.SeverityTraceSource;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Base for a console function: holds ungrouped, display and post-VCA values and routes changes
    /// through grouping, storage and the assigner.
    /// </summary>
    public abstract class GenericFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GenericFunction");

        public enum LinkingInhibits : byte
        {
            NoInhibits,
            InhibitTrigger,
            InhibitRespond,
            InhibitAll
        }

        private ValueEventArgs m_initValue;
        private readonly bool m_excludeFromLinking;
        public GenericAssignerFunction GenericAssignerFunction { get; private set; }
        public GenericStorage GenericStorage { get; private set; }
        public GenericGrouping GenericGrouping { get; private set; }
        internal ValueEventArgs CurrentUngroupedValue { get; private set; }

        internal ValueEventArgs CurrentDisplayValue { get; private set; }

        /// <summary>
        /// Current value after VCA grouping (but before restrictions) applied.
        /// </summary>
        protected internal ValueEventArgs CurrentValue { get; private set; }

        /// <summary>
        /// SetValue takes a display value, so reapplying the current state must pass the display
        /// value rather than the ungrouped one.
        /// </summary>
        protected ValueEventArgs CurrentValueForSetValue { get { return CurrentDisplayValue;  } }

        public bool AssignedControlTouched { get { return GenericAssignerFunction.Touched; } }

        public ValueEventArgs InitValue { get { return m_initValue; } }

        public bool ExcludeFromLinking
        {
            get { return m_excludeFromLinking; }
        }

        public LinkingInhibits LinkingBehaviour { get; set; }

        /// <summary>
        /// All three values start equal to the init value until grouping or a set changes them.
        /// </summary>
        protected GenericFunction(ValueEventArgs initValue, bool excludeFromLinking = false)
        {
            m_excludeFromLinking = excludeFromLinking;
            LinkingBehaviour = LinkingInhibits.NoInhibits;
            m_initValue = initValue;
            CurrentDisplayValue = initValue;
            CurrentValue = CurrentDisplayValue;
            CurrentUngroupedValue = CurrentDisplayValue;
        }

        /// <summary>
        /// Sets the functions to do the job after the constructor has been called
        /// </summary>
        /// <param name="genericAssignerFunction"></param>
        /// <param name="genericStorage"></param>
        /// <param name="genericGrouping"></param>
        protected void SetFunctions
        (
            GenericAssignerFunction genericAssignerFunction,
            GenericStorage genericStorage,
            GenericGrouping genericGrouping
        )
        {
            GenericAssignerFunction = genericAssignerFunction;
            GenericStorage = genericStorage;
            GenericGrouping = genericGrouping;

            // CollateStats must run before Update so the stats see the function even if Update
            // throws.
            GenericStats.CollateStats(this);

            // Push the initial values to the assigner so the controls show the start state before
            // any input.
            GenericAssignerFunction.Update(CurrentDisplayValue, CurrentUngroupedValue, CurrentValue);
        }

        /// <summary>
        /// Can be called if for some reason constructor can't set the init value - e.g. LinkedTrim needs to be calculated and set after a grouping is set
        /// </summary>
        /// <param name="newInitValue"></param>
        protected void SetInitialValue(ValueEventArgs newInitValue)
        {
            // Changes only what Reset and UngroupedValueEqualsInitValue compare against; the
            // current values are left as they are.
            m_initValue = newInitValue;
        }

        /// <summary>
        /// Assigner to function input.
        /// </summary>
        /// <param name="linkedRawInputVal">Pass across new value for this function</param>
        /// <returns>Input was passed across</returns>
        public bool AssignerInput(ValueEventArgs linkedRawInputVal)
        {
            var newValueApplied = false;
            // Automation replay and write requests switch mode and are reported as applied, but
            // return false when there is no automated entity.
            if (linkedRawInputVal is AutomationReplayValueEventArgs)
            {
                var automatedEntity = GetAutomatedEntity();
                if (automatedEntity == null) return false;

                automatedEntity.EnterReplay();
                newValueApplied = true;
            }
            else if (linkedRawInputVal is AutomationWriteValueEventArgs)
            {
                var automatedEntity = GetAutomatedEntity();
                if (automatedEntity == null)
                    return false;

                automatedEntity.EnterWrite();
                newValueApplied = true;
            }
            else if (linkedRawInputVal is ResetValueEventArgs)
            {
                ApplyUserReset();
                newValueApplied = true;
            }
            else
            {
                if (DoUserAction(linkedRawInputVal, out var newVal))
                {
                    // The desired value is treated as a display value, so grouping can turn it
                    // into a different ungrouped value.
                    SetValue(newVal);
                    newValueApplied = true;
                }
            }

            return newValueApplied;
        }

        /// <summary>
        /// Assigner to function input needs to set value.
        /// If its a grouped value that will be called recursively from all grouped controls.
        /// </summary>
        /// <param name="desiredDisplayVal"></param>
        /// <param name="dontIgnoreOnRecallThread">Defaults to ignoring value on recall thread</param>
        /// <param name="valueOrigin"></param>
        public virtual void SetValue(ValueEventArgs desiredDisplayVal, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            // During snapshot recall on this thread, outside sets are dropped so they cannot
            // overwrite recalled values, unless the caller overrides this.
            if (!dontIgnoreOnRecallThread)
            {
                // Ignore value if are on the consistent session thread and currently firing for recall
                if (GenericStorage is SnapshotStorageGenericStorage snapshotStorageGenericStorage && snapshotStorageGenericStorage.IsPreparedForFireOnThisThread)
                    return;
            }

            var additionalFunctionsForSetValue = GenericGrouping.AdditionalFunctionsForSetValue(out var setSelf);
            if (additionalFunctionsForSetValue != null && additionalFunctionsForSetValue.Length > 0)
            {
                foreach (var genericFunction in additionalFunctionsForSetValue)
                    genericFunction.SetValue(desiredDisplayVal, dontIgnoreOnRecallThread, valueOrigin);
            }

            if (setSelf)
            {
                var ungroupedVal = GenericGrouping.FindUngroupedVal(desiredDisplayVal);
                // A null ungrouped value means grouping refused the move, for example because a
                // lockout is active.
                if (ungroupedVal != null)
                {
                    SetUngroupedValue(ungroupedVal, true, valueOrigin);
                    return;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "{0}: Ignoring move due to lockout", this);
            }
        }

        /// <summary>
        /// Update the functions ungrouped value - will cause subsequent updates
        /// </summary>
        /// <param name="newUngroupedValue"></param>
        /// <param name="storeValue">Determines whether to store the new value or use the original storeValue.</param>
        /// <param name="valueOrigin"></param>
        internal void SetUngroupedValue
        (
            ValueEventArgs newUngroupedValue,
            bool storeValue = false,
            FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown
        )
        {
            // Restrict before grouping and storage so that neither sees an out-of-range value.
            CurrentUngroupedValue = RestrictValue(newUngroupedValue);
            GenericGrouping.ProcessGrouping(CurrentUngroupedValue);

            // The stored value is the restricted ungrouped value, never the display value, so a
            // recall comes back free of any grouping.
            if (storeValue)
                GenericStorage.StoreEvent(CurrentUngroupedValue, valueOrigin);

            NewValueApplied();
        }

        /// <summary>
        /// Stores the given ungrouped value for this function when we are disconnected from the Remote Console.
        /// NOTE: This won't perform any checks - so think carefully before calling it rather than just passing through to SetUngroupedValue
        /// </summary>
        /// <param name="newUngroupedValue">The ungrouped value to be stored against this function.</param>
        internal void ForceStoreUngroupedValue(ValueEventArgs newUngroupedValue)
        {
            // Ignore value if are on the consistent session thread and currently firing for recall
            if (GenericStorage is SnapshotStorageGenericStorage snapshotStorageGenericStorage
                && snapshotStorageGenericStorage.IsPreparedForFireOnThisThread)
            {
                return;
            }

            // Stores without grouping, hardware update or NewValueApplied, so the display can lag
            // until the next refresh.
            CurrentUngroupedValue = RestrictValue(newUngroupedValue);
            GenericStorage.StoreEvent(CurrentUngroupedValue, FunctionNewValueOrigin.Unknown);
        }

        /// <summary>
        /// Performs user hardware action using linkedRawInputVal.
        /// User hardware moves get handled by the AssignerAction() and the linkedRawInputVal gets generated
        /// </summary>
        /// <param name="linkedRawInputVal">Effectively processed hardware input from input validator</param>
        /// <param name="desiredVal">Desired function value for function to change to</param>
        /// <returns>True if new value must be applied</returns>
        public bool DoUserAction(ValueEventArgs linkedRawInputVal, out ValueEventArgs desiredVal)
        {
            desiredVal = GenericAssignerFunction.AssignerAction(CurrentDisplayValue, CurrentUngroupedValue, linkedRawInputVal, out var ignoreAction);
            return !ignoreAction;
        }

        /// <summary>
        /// This function is called from inside SetValue() when the new value has passed all the checks.
        /// For a grouped slave this function will not be executed for some calls
        /// </summary>
        /// <param name="newDisplayValue">New display value to modify to</param>
        internal virtual void Modify(ValueEventArgs newDisplayValue)
        {
            // The value is restricted first and then limited, so limiting only ever works on an
            // in-range value.
            CurrentDisplayValue = LimitOutputValue(RestrictValue(newDisplayValue));
            // Undisplayed VCA grouping goes into CurrentValue only and is applied after the
            // display value is fixed.
            CurrentValue = GenericGrouping.ApplyUndisplayedVcaGrouping(CurrentDisplayValue);

            RefreshHardware();
            GenericAssignerFunction.Update(CurrentDisplayValue, CurrentUngroupedValue, CurrentValue);
        }

        /// <summary>
        /// If we can safely do so, swaps out the GenericGrouping for a new one.
        /// The current GenericGrouping must be safe for destruction.
        /// </summary>
        /// <param name="newGenericGrouping">The GenericGrouping to move towards.</param>
        public void SwapGenericGrouping(GenericGrouping newGenericGrouping)
        {
            // Swapping is refused while the old grouping still holds data that the swap would
            // lose; the call only traces an error.
            if (!GenericGrouping.CheckSafeToDestroy())
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{GenericAssignerFunction.Id} SwapGenericGrouping can't replace previous GenericGrouping.");
                return;
            }

            // The new grouping copies the old settings before it replaces the old one.
            newGenericGrouping.ConfigureSettingsToMatch(GenericGrouping);
            GenericGrouping = newGenericGrouping;
        }

        /// <summary>
        /// Equals compares values, whereas Reset below compares references.
        /// </summary>
        public bool UngroupedValueEqualsInitValue() { return CurrentUngroupedValue.Equals(m_initValue); }

        /// <summary>
        /// Use when the value specifics (not the formatting) of the value or VCA grouping changes and the actuator needs to be updated to match
        /// the current value.
        /// </summary>
        protected void ReapplyCurrentValue(FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            SetValue(CurrentValueForSetValue, false, valueOrigin);
        }

        /// <summary>
        /// Reset function to init value possibly causing lockout functionality to work and load VCA from function.
        /// </summary>
        public void Reset()
        {
            // Reference comparison: an equal but distinct value still causes a reset and a store.
            if (CurrentUngroupedValue != m_initValue)
            {
                SetUngroupedValue(m_initValue, true);
            }
        }

        /// <summary>
        /// Called from UI reset event when user resets function - clears lockouts if no signal.
        /// Resets slave functions too if we're a master.
        /// </summary>
        public void ApplyUserReset()
        {
            if (GenericGrouping is MasterSlaveGenericGrouping masterSlaveGenericGrouping)
            {
                // Reset all user slaves
                foreach (var genericFunction in masterSlaveGenericGrouping.GetSlaveFunctions())
                {
                    // Only slaves with a slave regularity are reset; other slaves keep their
                    // values.
                    if (genericFunction.GenericAssignerFunction.Regularity.IsSlaveRegularity())
                        genericFunction.Reset();
                }
            }

            // Reset only when we're not slaved to prevent a slave forcing its master to everything.
            if (!(GenericGrouping is LinkToMasterSlaveGenericGrouping linkToMasterSlaveGenericGrouping) || linkToMasterSlaveGenericGrouping.GetMasterFunctions().Count <= 0)
                Reset();
        }

        public void RefreshHardware() { UpdateHardware(); }

        /// <summary>
        /// Forces all outputs to update to the hardware (but only updates changed hardware being LCD displays and LEDs.
        /// </summary>
        public void RefreshOutputs() { SetUngroupedValue(CurrentUngroupedValue); }

        /// <summary>
        /// Forces the current AssignerFunction to fire and display its latest values
        /// </summary>
        public void RefreshAssignerFunction() { GenericAssignerFunction.Update(CurrentDisplayValue, CurrentUngroupedValue, CurrentValue); }

        protected abstract void UpdateHardware();

        public void CopyUngroupedValueFromFunction(GenericFunction sourceGenericFunction)
        {
            SetUngroupedValue(sourceGenericFunction.CurrentUngroupedValue, true);
        }

        /// <summary>
        /// Restrict value given to range.
        /// </summary>
        /// <param name="requestedVal">Input value.</param>
        /// <returns>Value moved to be within range.</returns>
        protected virtual ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            return requestedVal;
        }

        /// <summary>
        /// Override to limit output values (e.g. overall fader limiting)
        /// </summary>
        /// <param name="requestedVal"></param>
        /// <returns>Current value unless limited</returns>
        public virtual ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal)
        {
            return requestedVal;
        }

        protected virtual void NewValueApplied() { }

        /// <summary>
        /// Gets the IAutomatedEntity from the the GenericStorage (if it exists).
        /// </summary>
        /// <returns></returns>
        internal IAutomatedEntity GetAutomatedEntity()
        {
            IAutomatedEntity automatedEntity = null;
            // No automated entity unless dynamic automation is supported and storage is snapshot
            // storage; callers treat null as unsupported.
            if (Options.Options.SupportsDynamicAutomation)
            {
                if (GenericStorage is SnapshotStorageGenericStorage snapshotStorageGenericStorage)
                {
                    automatedEntity = snapshotStorageGenericStorage.GetAutomatedEntity();
                }
            }
            return automatedEntity;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder(base.ToString(), 128);
            if (GenericAssignerFunction != null)
                stringBuilder.Append(" ID: ").Append(GenericAssignerFunction.Id);
            else
                stringBuilder.Append(" GenericAssignerFunction not yet set");
            return stringBuilder.ToString();
        }

        public static class GenericStats
        {
            static GenericStats()
            {
                // The static constructor registers the console command once, on first use of
                // GenericStats.
                Singleton<Interp>.Instance.AddCmd(new Cmd("GSstats", "Generic storage stats [show just knobs t/f]", ShowStats));
            }

            /// <summary>
            /// Left empty in this build; the stats command only prints a notice.
            /// </summary>
            public static void CollateStats(GenericFunction genericFunction) { }

            public static void ShowStats() { System.Console.WriteLine("Generic function stats are only available in debug builds."); }
        }
    }
}
