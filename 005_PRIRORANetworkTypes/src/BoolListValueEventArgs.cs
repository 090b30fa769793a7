/*
 * Carries a list of booleans as a value message that both DataContract and protobuf can serialize.
 * The list is exposed read-only, compared element by element for equality, and copied into a fresh
 * list when cloned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class BoolListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly List<bool> m_boolListValue;


        /// <summary>
        /// AsReadOnly wraps the stored list without copying it. Later changes to a list that was
        /// passed to the constructor therefore show through this view.
        /// </summary>
        public ReadOnlyCollection<bool> BoolListValue => m_boolListValue.AsReadOnly();


        public BoolListValueEventArgs(List<bool> boolListValue)
        {
            // The list is kept by reference, not copied.
            m_boolListValue = boolListValue;
        }

        public BoolListValueEventArgs()
        {
            m_boolListValue = new List<bool>();
        }


        public override string ToString()
        {
            return base.ToString() + " " + string.Join(",", m_boolListValue);
        }


        public override object Clone()
        {
            // The clone gets its own copy of the list, so changing one instance's list does not
            // affect the other.
            return new BoolListValueEventArgs(new List<bool>(m_boolListValue));
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as BoolListValueEventArgs);
        }


        protected bool Equals(BoolListValueEventArgs other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            // Because runtime types must match exactly, a subclass instance never equals a base
            // instance holding the same list.
            if (other.GetType() != GetType()) return false;

            if (other.BoolListValue.Count != BoolListValue.Count) return false;

            // The count check above guarantees that index i exists in other.BoolListValue.
            return !BoolListValue.Where((t, i) => other.BoolListValue[i] != t).Any();
        }


        public override int GetHashCode()
        {
            return m_boolListValue.GetHashCodeOfEnumerable();
        }
    }
}
