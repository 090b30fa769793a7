namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.NetworkTypes;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Class to save the showfile memento data for the generic assigner functions
    /// </summary>
    [DataContract]
    public class GenericStorageMemento : ProjectMemento
    {
        [DataMember]
        private List<FuncStore> m_funcList;

        public ValueEventArgs GetVal(string key)
        {
            // Matches with ==, which is an ordinal string comparison, and returns only the first
            // entry with that key. It returns null for a missing key.
            FuncStore func = m_funcList.Find(f => f.NameKey == key);
            if (func == null)
            {
                return null;
            }
            return func.FuncVal;
        }

        /// <summary>
        /// Set the value of the stored item with this key
        /// If value exists already, replace it, if not, return false.
        /// </summary>
        public bool SetVal(string key, ValueEventArgs val)
        {
            FuncStore func = m_funcList.Find(f => f.NameKey == key);
            if (func != null)
            {
                func.FuncVal = val;
            }
            return func != null;
        }

        internal List<FuncStore> FuncList
        {
            get
            {
                // Returns a copy of the list, so callers cannot add or remove entries. The
                // FuncStore objects themselves are shared.
                return new List<FuncStore>(m_funcList);
            }
        }

        public GenericStorageMemento(IEnumerable<ShowfileStorageGenericStorage> storageList)
        {
            m_funcList = new List<FuncStore>();

            foreach (var storageElement in storageList)
            {
                GenericFunction gf = storageElement.GenericFunction;
                m_funcList.Add(new FuncStore()
                {
                    NameKey = gf.GenericAssignerFunction.Id.SignatureString(),
                    FuncVal = gf.CurrentUngroupedValue
                }
                );
            }
        }
    }
}
