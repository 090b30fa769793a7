using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// Provides the functionality to store and retrieve data to a file, external to the showfile.
    /// </summary>
    /// <remarks>
    /// You can also create a clear only version of this type, which will clear the file data when the showfile is cleared, but
    /// will not save any data to file, and will ignore any loaded data.
    /// </remarks>
    public class MementoFileStorageGenericStorage : StorageGenericStorage {
        /// <summary>
        /// Binds one function to a memento file slot, and tracks the last value loaded or saved for
        /// it so unsaved changes can be detected.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MementoFileStorageGenericStorage", SourceLevels.Warning);

        private readonly MementoFileStorage m_storage;

        /// <summary>
        /// Shared by every instance and must be set with SetMementoFileStorageProvider before the
        /// first instance is constructed, because the constructor dereferences it.
        /// </summary>
        private static IMementoFileStorageProvider s_storageProvider;

        private ValueEventArgs m_lastStorageAppliedValue;

        public MementoFileStorageGenericStorage(GenericFunction genericFunction,
                                                AssignerRegularity regularity,
                                                FileStorageCategory category,
                                                bool clearOnly = false)
            : this(genericFunction,
                   GenericStorageLib.MementoFileStorageFileIdMap.GetDefaultFileIdForRegularity(regularity),
                   category,
                   clearOnly) {
        }

        public MementoFileStorageGenericStorage(GenericFunction genericFunction,
                                                FileStorageFileId fileId,
                                                FileStorageCategory category = FileStorageCategory.RegularityFolder,
                                                bool clearOnly = false)
            : base(genericFunction) {
            m_storage = s_storageProvider.GetMementoFileStorage(fileId, category);
            m_storage.RegisterMementoFileStorageGenericStorage(this);
            IsClearOnly = clearOnly;
            // Starting from the init value means a function still at its default does not count as
            // changed.
            m_lastStorageAppliedValue = genericFunction.InitValue;
        }


        public bool IsClearOnly { get; }


        // We compare what has been saved to what is currently available, and if they don't match, we know our values have changed.
        // If the CurrentUngroupedValue and the m_lastStorageAppliedValue don't match, we've got "new" (changed) storage data.
        // This is a public member so the MementoFileStorage class can iterate through all the storage instances and see if there's any new data.
        public bool FunctionValueChanged { get { return !GenericFunction.CurrentUngroupedValue.Equals(m_lastStorageAppliedValue); } }


        public string FunctionSignature => GenericFunction.GenericAssignerFunction.Id.SignatureString();


        /// <summary>
        /// Event notification of an ungrouped, non relative modification having occured to the function we are storing.
        /// Event has come from Setting the property on the GenericFunction we are storing data for.
        /// You should store the value relative to "currentVal" as an offset
        /// when it arrives in the storage in order to effectively smooth the hand off.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin) {
            // A clear only instance never marks the file dirty, since it has nothing to save.
            if (!IsClearOnly) {
                m_storage.StorageInstanceValueChanged(this);
            }
        }

        
        /// <summary>
        /// Applies the data read from the file to the function that this storage applies to.
        /// </summary>
        /// <param name="loadedValue">The loaded value.</param>
        public void ApplyLoadedMementoValue(ValueEventArgs loadedValue) {
            if (IsClearOnly) {
                // These items ignore loaded data.
                return;
            }
            try {
                // If the loaded value is different to the current value, we need to tell the function there's been a change and
                // that we are doing a load, so it doesn't bounce us into a "dirty" state when we need to remain in an unoff state.
                // The load could be happening to set up the defaults at an unoff, or to do a legit "continuation" - the unoff change
                // thing is a fallback mechanism purpose built to catch devices that don't reset their values to option when they
                // restart.
                if (!GenericFunction.CurrentUngroupedValue.Equals(loadedValue)) {
                    // Loading tells the function this set comes from a load, so it must not cause
                    // a new save.
                    Loading = true;
                    GenericFunction.SetUngroupedValue(loadedValue, false, FunctionNewValueOrigin.Unknown);
                }

                // Recording the loaded value as saved means a freshly loaded function does not
                // report itself as changed.
                SetLastStorageAppliedValue(loadedValue);
            }
            catch (Exception e) {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ApplyLoadedMementoValue threw on {GenericFunction.GenericAssignerFunction.Id}: {e}");
            }
            finally {
                // Always reset, even after an exception, so a failed load cannot leave later user
                // edits treated as loads.
                if (Loading) {
                    Loading = false;
                }
            }
        }

        public void SetLastStorageAppliedValue(ValueEventArgs valueEventArgs) {
            m_lastStorageAppliedValue = valueEventArgs;
        }

        /// <summary>
        /// Gets the value to save to disk for this function to be used later to restore data in ApplyLoadedMementoValue.
        /// </summary>
        public ValueEventArgs GetValueForMemento() {
            // Clear only instances are filtered out by the owner before this is called, so
            // reaching here is logged as an error and returns null.
            if (IsClearOnly) {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetCurrentSavedValue invalid for this ClearOnly instance " + FunctionSignature);
                return null;
            }

            return GenericFunction.CurrentUngroupedValue;
        }


        // Called by our owner mementoStorage when a showfileClear happens, so it can reset its realtime cache of the saved value.
        // Some functions have buggy code that doesn't do this.
        public void ClearFunctionValue() {
            ValueEventArgs cleared = GenericFunction.InitValue;
            GenericFunction.SetUngroupedValue(cleared, false, FunctionNewValueOrigin.Unknown);
            SetLastStorageAppliedValue(cleared);
        }

        public static void SetMementoFileStorageProvider(IMementoFileStorageProvider storageProvider) {
            // Only checked by assertion; the provider is meant to be set a single time at startup.
            PriroraAssert.Assert(s_storageProvider == null, "IMementoFileStorageProvider can only be set once.");
            s_storageProvider = storageProvider;
        }

        public override string ToString() {
            return $"[{GenericFunction.GenericAssignerFunction.Id}] (CUR={GenericFunction.CurrentUngroupedValue}) (DATA={m_lastStorageAppliedValue})";
        }
    }
}
