/*
 * Creates one GenericStorageProjectItem per item type on demand and registers each with the
 * project client for XML and data contract LZ4 serialisation. The most recently constructed
 * dictionary is exposed statically through TheItemDictionary. LegacyBeforeLoad items are
 * registered with the client but not kept in the lookup.
 */
namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Dictionary per site of the generic storage project items and the memento.
    /// </summary>
    public class GenericStorageProjectItemDictionary
    {
        #region TheItemDictionary

        /// <summary>
        /// Replaced by each constructor call, so TheItemDictionary returns the last instance built,
        /// or null before any.
        /// </summary>
        private static GenericStorageProjectItemDictionary s_itemDictionary;

        public static GenericStorageProjectItemDictionary TheItemDictionary => s_itemDictionary;

        #endregion TheItemDictionary
        private readonly Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem> m_projectItems = new Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem>();
        private readonly IProjectClient m_projectClient;

        #region Construction
        public GenericStorageProjectItemDictionary(IProjectClient projectClient, IEnumerable<GenericStorageProjectItemType> initialItemTypes = null)
        {
            m_projectClient = projectClient;
            s_itemDictionary = this;

            if (initialItemTypes != null)
            {
                foreach (GenericStorageProjectItemType itemType in initialItemTypes)
                {
                    RegisterNewItemTypeWithClient(itemType);
                }
            }
        }
        #endregion Construction

        internal GenericStorageProjectItem GetProjectItemType(GenericStorageProjectItemType itemType)
        {
            // Types are created on first request, so callers need not list them up front.
            if (!m_projectItems.TryGetValue(itemType, out GenericStorageProjectItem foundItem))
            {
                foundItem = RegisterNewItemTypeWithClient(itemType);
            }

            return foundItem;
        }

        private static SeverityTraceSource s_trace = new SeverityTraceSource("GenericStorageProjectItemDictionary", SourceLevels.Error);
        private GenericStorageProjectItem RegisterNewItemTypeWithClient(GenericStorageProjectItemType itemType)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "RegisterNewItemTypeWithClient called with type {0}", itemType);
            GenericStorageProjectItem item = new GenericStorageProjectItem(itemType);

            // The check runs after the item is built; a duplicate throws before the client sees
            // the new item.
            if (m_projectItems.ContainsKey(itemType))
            {
                throw new InvalidOperationException("Cannot register this item twice:-- " + itemType.ToString());
            }

            // Don't add the type to the dictionary - nothing to serialize for legacy items.
            if (itemType != GenericStorageProjectItemType.LegacyBeforeLoad)
            {
                // Because LegacyBeforeLoad is left out, each GetProjectItemType call for it builds
                // and registers another item with the client.
                m_projectItems.Add(itemType, item);
            }

            // Both legacy types are flagged as legacy when added to the client.
            bool isLegacy = itemType == GenericStorageProjectItemType.LegacyBeforeLoad || itemType == GenericStorageProjectItemType.LegacyLoadOnly;

            m_projectClient.AddProjectItem(item, MementoSerializationScheme.XML, isLegacy); // XML serialization has its issues due to class type of loaded items being generic. Must use data contract lz4.
            // Names GenericStorageMemento as the known type for this item's LZ4 data contract
            // serialisation.
            m_projectClient.AddDataContractLz4Serialization(item, new List<Type> { typeof(GenericStorageMemento) });

            return item;
        }
    }
}
