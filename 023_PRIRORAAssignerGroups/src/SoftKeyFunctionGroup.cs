/*
 * A function group whose slots can hold placeholders that are mapped at run time to any function
 * id by index. It can also hold per-index label functions. AddPlaceholderFunction adds a slot,
 * ReplaceFunction maps its index to a real function, and the base class consults MapFunctionId
 * when it applies contained functions. For example, after AddPlaceholderFunction(3) and
 * ReplaceFunction(3, X), that slot resolves to X; without a mapping, it resolves to NoFunctionId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class SoftKeyFunctionGroup : FunctionGroup, IReplaceFunction
    {
        public SoftKeyFunctionGroup(FunctionGroupId groupId) : base(groupId)
        {
        }

        public SoftKeyFunctionGroup(string name, AssignerRegularity regularity, int regular, int index = 0) : this(new FunctionGroupId(name, regularity, regular, index))
        {
        }

        /// <summary>
        /// Only entries named with the placeholder tag are remapped; all other function ids pass
        /// through unchanged.
        /// </summary>
        protected override FunctionId MapFunctionId(FunctionId functionIdFromGroup)
        {
            lock (m_dataLock)
            {
                if (functionIdFromGroup.Name.Equals(PlaceHolderFunctionTag, StringComparison.Ordinal))
                {
                    if (m_functionIdDictionary.ContainsKey(functionIdFromGroup.Index))
                        return m_functionIdDictionary[functionIdFromGroup.Index];
                    return s_emptyFunctionId;
                }
            }
            return functionIdFromGroup;
        }

        public void AddPlaceholderFunction(int index)
        {
            AddFunction(PlaceHolderFunctionTag, AssignerRegularity.NotSet, 0, index);
        }

        private const String PlaceHolderFunctionTag = "SoftKey()";
        private static readonly FunctionId s_emptyFunctionId = CommonFunctionIds.NoFunctionId;

        public void AddSoftKeyLabelFunction(int index)
        {
            ReadonlyStringAssignerFunction curLabelFunction;

            lock (m_dataLock)
            {
                // Try to find an existing function or make a new one:
                if (!m_labelFunctionDictionary.TryGetValue(index, out curLabelFunction))
                {
                    // Named from this group's id name plus the index and starting with an empty
                    // string; calling again with the same index reuses the existing label
                    // function.
                    curLabelFunction = new ReadonlyStringAssignerFunction(Id.Name + "SoftKeyLabel" + index, Id.Regularity,
                       Id.Regular, Id.Index, String.Empty, s_labelLegends);
                    m_labelFunctionDictionary.Add(index, curLabelFunction);
                }
            }
            AddFunction(curLabelFunction.Id);
        }

        /// <summary>
        /// GroupManager.GroupContentLock is taken before m_dataLock, the same order Clear uses. A
        /// null newId removes the mapping, so the slot falls back to NoFunctionId.
        /// </summary>
        public void ReplaceFunction(int index, FunctionId newId, bool reapplyFunctions = true)
        {
            lock (GroupManager.GroupContentLock)
            {
                lock (m_dataLock)
                {
                    if (newId == null)
                        m_functionIdDictionary.Remove(index);
                    else
                        m_functionIdDictionary[index] = newId;
                }
                // Passing false lets callers batch several replacements and reapply once.
                if (reapplyFunctions)
                    ApplyContainedFunctionsToAllControlGroups();
            }
        }

        /// <summary>
        /// Does nothing if AddSoftKeyLabelFunction was never called for this index; the label value
        /// is sent outside the lock.
        /// </summary>
        public void RenameFunction(int index, string functionLabel)
        {
            ReadonlyStringAssignerFunction curLabelFunction;

            lock (m_dataLock)
            {
                m_labelFunctionDictionary.TryGetValue(index, out curLabelFunction);
            }
            if (curLabelFunction != null)
                curLabelFunction.SendValue(functionLabel);
        }

        private readonly Dictionary<int, FunctionId> m_functionIdDictionary = new Dictionary<int, FunctionId>();
        private readonly Dictionary<int, ReadonlyStringAssignerFunction> m_labelFunctionDictionary = new Dictionary<int, ReadonlyStringAssignerFunction>();
        private readonly object m_dataLock = new object();

        /// <summary>
        /// Removes every placeholder mapping and blanks every label, but keeps the label functions
        /// themselves for reuse.
        /// </summary>
        public void Clear()
        {
            ReadonlyStringAssignerFunction[] sofKeyLabelFunctions;

            lock (GroupManager.GroupContentLock)
            {
                lock (m_dataLock)
                {
                    m_functionIdDictionary.Clear();
                    // Snapshot of the label functions so their values can be sent after both locks
                    // are released.
                    sofKeyLabelFunctions = m_labelFunctionDictionary.Values.ToArray();
                }
                ApplyContainedFunctionsToAllControlGroups();
            }
            foreach (var curFunction in sofKeyLabelFunctions)
            {
                curFunction.SendValue(String.Empty);
            }
        }
        private static readonly String[] s_labelLegends = { "SoftKeyLabelLegend" };
    }
}
