using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// Stores a function's value in the show file; the constructor registers it with the project
    /// item as clear only, legacy load only or normal.
    /// </summary>
    public class ShowfileStorageGenericStorage : StorageGenericStorage {
        private readonly GenericStorageProjectItem m_storage;
        private readonly bool m_legacyLoadOnly;


        public bool ClearOnly { get; }


        public bool ShowfileClearing { get; private set; }


        public ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType = GenericStorageProjectItemType.Misc) : this(genericFunction, storageType, false, false) {
        }


        protected ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType, bool clearOnly, bool legacyLoadOnly) : base(genericFunction) {
            ClearOnly = clearOnly;
            m_legacyLoadOnly = legacyLoadOnly;
            m_storage = GenericStorageProjectItemDictionary.TheItemDictionary.GetProjectItemType(storageType);
            // The storage type must be registered before any function using it is built, or
            // construction fails here.
            if (m_storage == null) {
                throw new InvalidOperationException($"NULL GenericStorageProjectItem for type \"{storageType}\"! This type needs to be registered during init.");
            }
            if (ClearOnly) {
                m_storage.RegisterClearOnlyShowfileStorageGenericStorage(this);
            } else if (legacyLoadOnly) {
                m_storage.RegisterLegacyLoadOnlyShowfileStorageGenericStorage(this);
            } else {
                m_storage.RegisterShowfileStorageGenericStorage(this);
            }
        }


        /// <summary>
        /// Event notification of an ungrouped, non relative modification having occured to the function we are storing.
        /// Event has come from Setting the property on the GenericFunction we are storing data for.
        /// You should store the value relative to "currentVal" as an offset
        /// when it arrives in the storage in order to effectively smooth the hand off.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin) {
            // Legacy load only instances exist just to read old show data, so any store attempt
            // throws.
            if (m_legacyLoadOnly) {
                throw new InvalidOperationException("Calling StoreEvent on a legacy load only item is not allowed.");
            }
            if (!ClearOnly) {
                m_storage.SetUnsavedData(this.GenericFunction, ungroupedVal);
            }
        }


        /// <summary>
        /// Applies the loaded value from the show file, but doesn't kick off the saving again.
        /// </summary>
        /// <param name="loadedValue">The loaded value.</param>
        /// <param name="clearing">Whether this load is part of a showfile clear.</param>
        public void ApplyLoadedShowfileValue(ValueEventArgs loadedValue, bool clearing = false) {
            // Equal values are skipped, so ShowfileClearing is only ever true while a value is
            // actually being set.
            if (!GenericFunction.CurrentUngroupedValue.Equals(loadedValue)) {
                Loading = true;
                ShowfileClearing = clearing;
                // If this throws, Loading and ShowfileClearing stay set, because they are not
                // reset in a finally block.
                GenericFunction.SetUngroupedValue(loadedValue, false, FunctionNewValueOrigin.Unknown);
                ShowfileClearing = false;
                Loading = false;
            }
        }
    }
}
