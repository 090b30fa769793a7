/*
 * Saves and restores generic function values through showfile mementos keyed by signature string,
 * one instance per item type. Registered storages go into per-item save, clear and load lists and
 * into a static pool shared by every item; the pool becomes a lookup dictionary on the first Load.
 * During Load, values for functions registered as legacy are diverted into a static list. A
 * LegacyBeforeLoad item empties that list and a LegacyLoadOnly item applies it, so those two must
 * load before and after the others. Unsaved state comes from SetUnsavedData, Clear, Load and Save.
 */
namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>
    /// Per Project Item to send to the project client.
    /// </summary>
    public class GenericStorageProjectItem : IProjectItem
    {
        // Module specific version numbers.

        public const int CurrentIProjectItemMajorVersion = 3;
        public const int CurrentIProjectItemMinorVersion = 1;

        /// <summary>
        /// Set by Load when any record belongs to a legacy-registered function. Together with
        /// m_neverBeenSaved it keeps the item reporting unsaved data until its first Save.
        /// </summary>
        private bool m_containsLegacyItems;
        private readonly GenericStorageProjectItemType m_type;
        /// <summary>
        /// Starts true, so a new item reports unsaved data before any load. Load and
        /// ClearUnsavedDataFlag reset it; Clear and SetUnsavedData set it.
        /// </summary>
        private bool m_unsavedData = true;
        private bool m_neverBeenSaved = true;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GenericStorageProjectItem", SourceLevels.Warning);
        private readonly List<ShowfileStorageGenericStorage> m_clearGenericStorageList = new List<ShowfileStorageGenericStorage>();
        private readonly List<ShowfileStorageGenericStorage> m_saveGenericStorageList = new List<ShowfileStorageGenericStorage>();
        private readonly List<ShowfileStorageGenericStorage> m_loadGenericStorageList = new List<ShowfileStorageGenericStorage>();
        /// <summary>
        /// Static, so a storage registered with any item is found when any item loads, even if its
        /// value was saved under a different item type.
        /// </summary>
        private static readonly List<ShowfileStorageGenericStorage> s_allLoadFunctions = new List<ShowfileStorageGenericStorage>();
        /// <summary>
        /// Built from s_allLoadFunctions on the first Load and never rebuilt, so only storages
        /// registered before then can be matched. A duplicate signature makes the build throw.
        /// </summary>
        private static Dictionary<string, ShowfileStorageGenericStorage> s_allLoadFuncDictionary;

        /// <summary>
        /// Static and shared between items; registering the same signature twice throws.
        /// </summary>
        private static readonly Dictionary<string, ShowfileStorageGenericStorage> s_legacyLoadFuncDictonary = new Dictionary<string, ShowfileStorageGenericStorage>();
        /// <summary>
        /// Carries deferred legacy values from the items that read them to the LegacyLoadOnly item
        /// that applies them.
        /// </summary>
        private static readonly List<FuncStore> s_legacyValuesList = new List<FuncStore>();

        public GenericStorageProjectItem(GenericStorageProjectItemType type)
        {
            m_type = type;
        }

        #region IProjectItem Methods

        string IProjectItem.Name()
        {
            return m_type.ToString();
        }

        string IProjectItem.FileName()
        {
            return m_type.ToString();
        }

        int IProjectItem.DataMajorVersion()
        {
            return CurrentIProjectItemMajorVersion;
        }

        int IProjectItem.DataMinorVersion()
        {
            return CurrentIProjectItemMinorVersion;
        }

        void IProjectItem.Load(ProjectItemMemento itemMemento)
        {
            // Empties values left by an earlier load; without this step stale entries would be
            // applied again.
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad)
            {
                s_legacyValuesList.Clear();
                return;
            }

            if (m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                // Applies the values gathered by the other items' loads; a key with no legacy
                // function is only logged.
                foreach (var f in s_legacyValuesList)
                {
                    if (s_legacyLoadFuncDictonary.TryGetValue(f.NameKey, out var foundFunc))
                    {
                        foundFunc.ApplyLoadedShowfileValue(f.FuncVal, false);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Data found in legacy values list has no function {0}", f.NameKey);
                    }
                }

                return;
            }

            // A null memento is only logged, and m_unsavedData keeps its previous value because
            // this return comes before the try.
            if (itemMemento == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "No project data for project item \"{0}\".", ((IProjectItem)this).Name());
                return;
            }

            try
            {
                m_containsLegacyItems = false;
                m_neverBeenSaved = true;

                if (itemMemento.Memento == null)
                {
                    // Thrown after the finally clears the unsaved flag; the exception still
                    // reaches the caller.
                    throw new ArgumentNullException(nameof(itemMemento), "Memento is null.");
                }

                if (s_allLoadFuncDictionary == null)
                {
                    MakeFuncDictionary();
                }

                if (!(itemMemento.Memento is GenericStorageMemento typedMemento))
                {
                    throw new InvalidCastException($"Memento is of type {itemMemento.Memento.GetType()}, but expected {typeof(GenericStorageMemento)}.");
                }

                bool functionNotFound = false;

                foreach (var item in typedMemento.FuncList)
                {
                    if (LoadFromMementoData(item) == false)
                    {
                        functionNotFound = true;
                    }
                }

                // One warning per load however many keys were missing; each missing key is also
                // logged at Information level.
                if (functionNotFound)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Some functions for project item \"{0}\" were not found.", ((IProjectItem)this).Name());
                }
            }
            finally
            {
                // Runs even when the memento is rejected, so a failed load leaves the item
                // reporting no unsaved data.
                m_unsavedData = false;
            }
        }

        void IProjectItem.WaitForLoadCompletion()
        {
            // don't need to do anything for this version interface.
        }

        private void MakeFuncDictionary()
        {
            s_allLoadFuncDictionary = new Dictionary<string, ShowfileStorageGenericStorage>();
            s_allLoadFunctions.ForEach(f => s_allLoadFuncDictionary.Add(f.GenericFunction.GenericAssignerFunction.Id.SignatureString(), f));
        }

        private bool LoadFromMementoData(FuncStore obj)
        {
            // Looked up in the shared dictionary, so the function does not have to be registered
            // with this item.
            if (s_allLoadFuncDictionary.TryGetValue(obj.NameKey, out var storageFunc))
            {
                // A function found here but absent from this item's load list had its value saved
                // under a different item type than it is now registered with.
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose) && !m_loadGenericStorageList.Exists(s => s == storageFunc))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "LoadFromMementoData: {0} has moved to new item from {1}",
                        obj.NameKey, m_type);
                }

                // Legacy functions are deferred rather than applied, whichever item type stored
                // them.
                if (s_legacyLoadFuncDictonary.ContainsKey(obj.NameKey))
                {
                    s_legacyValuesList.Add(obj);
                    m_containsLegacyItems = true;
                    return true; // in this list for a different project item type to be loaded later.
                }

                storageFunc.ApplyLoadedShowfileValue(obj.FuncVal, false);
                return true;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "LoadFromMementoData: ({0}) : function {1} does not exist in dictionary.", m_type, obj.NameKey);
            // A false result only raises the single warning in Load; the remaining records still
            // load.
            return false;
        }

        void IProjectItem.Save(out ProjectItemMemento itemMemento)
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                itemMemento = null;
                return;
            }

            // Snapshots each function's current value now; Clear-only and legacy registrations are
            // not saved.
            GenericStorageMemento memento = new GenericStorageMemento(m_saveGenericStorageList);
            IProjectItem item = this;
            itemMemento = new ProjectItemMemento(memento, item.Name(), item.FileName(), item.DataMajorVersion(), item.DataMinorVersion(), item.UnsavedData());
            // Clears the condition that forces a legacy-holding item to report unsaved data.
            m_neverBeenSaved = false;
        }

        void IProjectItem.ClearUnsavedDataFlag()
        {
            m_unsavedData = false;
        }

        bool IProjectItem.UnsavedData()
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                return false;
            }

            // Example: a load that diverted a legacy value leaves m_containsLegacyItems and
            // m_neverBeenSaved both true, so true is returned until Save runs, even though Load
            // cleared m_unsavedData.
            if (m_containsLegacyItems && m_neverBeenSaved)
            {
                return true;
            }

            return m_unsavedData;
        }

        void IProjectItem.Clear()
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                return;
            }

            // Covers full and Clear-only registrations; legacy-only storages are not in this list.
            foreach (var f in m_clearGenericStorageList)
            {
                f.ApplyLoadedShowfileValue(f.GenericFunction.InitValue, true); // Clear the After Update parameters as its before you load
            }
            // The reset values differ from what was loaded, so the item reports unsaved data.
            m_unsavedData = true;
        }

        void IProjectItem.SafeShutdown()
        {
            // don't need to do anything for this version interface.
        }

        void IProjectItem.WaitForSafeShutdownCompletion()
        {
            // don't need to do anything for this version interface.
        }

        bool IProjectItem.CheckValidDataVersion(int majorVersion)
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                return true;
            }

            // Accepts stored major versions up to the current 3: versions 1, 2 and 3 load, 4 is
            // rejected. The minor version is not checked.
            return majorVersion <= ((IProjectItem)this).DataMajorVersion();
        }
        #endregion

        #region external methods

        public void RegisterShowfileStorageGenericStorage(ShowfileStorageGenericStorage showfileStorage)
        {
            // A full registration makes this item save, clear and load the function.
            m_saveGenericStorageList.Add(showfileStorage);
            m_clearGenericStorageList.Add(showfileStorage);
            m_loadGenericStorageList.Add(showfileStorage);
            s_allLoadFunctions.Add(showfileStorage);
        }

        public void RegisterClearOnlyShowfileStorageGenericStorage(ShowfileStorageGenericStorage clearOnlyShowfileStorage)
        {
            // Only reset by Clear; it is never saved through this item.
            m_clearGenericStorageList.Add(clearOnlyShowfileStorage);
        }

        public void RegisterLegacyLoadOnlyShowfileStorageGenericStorage(ShowfileStorageGenericStorage loadOnlyShowfileStorage)
        {
            // Not added to any per-item list, so its value is only applied through the deferred
            // legacy path and is never saved.
            s_legacyLoadFuncDictonary.Add(loadOnlyShowfileStorage.GenericFunction.GenericAssignerFunction.Id.SignatureString(), loadOnlyShowfileStorage);
            s_allLoadFunctions.Add(loadOnlyShowfileStorage);
        }

        public void SetUnsavedData(GenericFunction func, ValueEventArgs ungroupedVal)
        {
            // The arguments only appear in the verbose trace; any call marks the whole item as
            // unsaved.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetUnsavedData called : func={0} val={1}", func, ungroupedVal);
            }

            m_unsavedData = true;
        }
        #endregion
    }
}
