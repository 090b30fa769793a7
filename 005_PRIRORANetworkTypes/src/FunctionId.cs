/*
 * Immutable function identifier with the same four parts and 64-bit key as the other id types,
 * supporting copies that replace chosen parts, and interning. Equality checks for the exact type
 * and then compares the key, while DetailsAreEqual compares the parts directly. Intern keeps one
 * canonical instance per key in a static store shared by all threads, so a repeated id can be
 * swapped for the stored one. The subclass registered under protobuf include tag 100 overrides
 * Intern with its own store.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [KnownType(typeof(NetworkFunctionId))]
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(NetworkFunctionId))]
    public partial class FunctionId
    {
    #region Private fields

        [DataMember]
        [ProtoMember(1)]
        private readonly string m_name;

        [DataMember]
        [ProtoMember(2)]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        [ProtoMember(3)]
        private readonly int m_regular;

        [DataMember]
        [ProtoMember(4)]
        private readonly int m_index;

        [DataMember]
        [ProtoMember(5)]
        private readonly ulong m_hashU64;

    #endregion Private fields

        /// <summary>
        /// Interns the name and fixes the 64-bit key once; all fields are readonly. A name alone
        /// names the console-wide (global) function.
        /// </summary>
        public FunctionId(string name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0)
        {
            m_name = string.Intern(name);
            m_regular = regular;
            m_regularity = regularity;
            m_index = index;
            m_hashU64 = GetHashCodeU64(name, regularity, regular, index);
        }

        public FunctionId(FunctionId functionId)
        {
            m_name = functionId.m_name;
            m_regular = functionId.m_regular;
            m_regularity = functionId.m_regularity;
            m_index = functionId.m_index;
            m_hashU64 = functionId.m_hashU64;
        }

        /// <summary>
        /// Copy of functionId with the parts given replaced; a null part keeps functionId's.
        /// </summary>
        public FunctionId(FunctionId functionId, string name, AssignerRegularity? regularity, int? regular, int? index)
            : this(name ?? functionId.m_name, regularity ?? functionId.m_regularity, regular ?? functionId.m_regular, index ?? functionId.m_index)
        {
        }

        /// <summary> Clone and selectively modify the properties. </summary>
        public virtual FunctionId CloneAndModify(string name = null, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
        {
            // Goes through the replacing constructor, which recomputes the key from the merged
            // parts. For example, CloneAndModify(index: 2) keeps the name, regularity and regular,
            // and gets a new key.
            return new FunctionId(this, name, regularity, regular, index);
        }

        /// <summary> NOTE: this constructor is only present for DCS&ACS serialisation requirements </summary>
        public FunctionId()
        {
            
        }

    #region Public properties

        public string Name => m_name;

        public int Regular => m_regular;

        public AssignerRegularity Regularity => m_regularity;

        public int Index => m_index;

        public ulong HashU64 => m_hashU64;

    #endregion Public properties

        public override string ToString()
        {
            StringBuilder sbuf = new StringBuilder("\"", 128);
            sbuf.Append(Name).Append("\" ").Append(Regularity).Append(" ").Append(Regular).Append(" ").Append(Index);
            return sbuf.ToString();
        }

        public string SignatureString()
        {
            // The parts are concatenated without separators in the order name, regular,
            // regularity, index. For example, "Gain", regular 3, PerConsole, index 0 gives
            // "Gain3PerConsole0".
            StringBuilder sbuf = new StringBuilder(Name, 64);
            sbuf.Append(Regular).Append(Regularity).Append(Index);
            return sbuf.ToString();
        }

        public static ulong GetHashCodeU64(string name, AssignerRegularity regularity, int regular, int index)
        {
            return UtilsLib.Hashing.JenkinsHash64.Calculate(name, AssignerRegularityHelper.HashName(regularity), regular, index);
        }

        public bool DetailsAreEqual(FunctionId other)
        {
            return m_name.Equals(other.m_name)
                && m_regular == other.m_regular
                && m_regularity == other.m_regularity
                && m_index == other.m_index;
        }

        /// <summary>
        /// Lets a caller test a candidate set of parts without first building a FunctionId.
        /// </summary>
        public bool DetailsAreEqual(string name, AssignerRegularity regularity, int regular, int index)
        {
            return m_name.Equals(name)
                   && m_regular == regular
                   && m_regularity == regularity
                   && m_index == index;
        }

        public bool Equals(FunctionId other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            return m_hashU64 == other.m_hashU64;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionId);
        }

        public override int GetHashCode()
        {
            return (int)((m_hashU64 >> 32) ^ m_hashU64);
        }

        /// <summary>
        /// Shared across all threads under a lock on itself; holds one canonical instance per key.
        /// </summary>
        private static readonly Dictionary<ulong, FunctionId> s_internStore = new Dictionary<ulong, FunctionId>();

        public virtual FunctionId Intern()
        {
            // The type test is exact, so a derived instance that does not override Intern is
            // returned unchanged and never enters this store.
            if (GetType() != typeof(FunctionId))
            {
                // derived class should override and return its own store
                return this;
            }

            // The dictionary itself is the lock object, so the lookup and the insert happen as one
            // step across threads.
            lock (s_internStore)
            {
                if (s_internStore.TryGetValue(HashU64, out FunctionId existingInstance))
                {
                    // Counted only when an earlier stored instance is returned; ShowCacheStats
                    // reports it.
                    ++s_cacheHits;
                    return existingInstance;
                }
                else
                {
                    // The first instance interned for a key becomes the canonical one, returned to
                    // every later caller with that key.
                    s_internStore.Add(HashU64, this);
                }
            }

            return this;
        }

        private static int s_cacheHits = 0; 
        public static void ShowCacheStats()
        {
            // Writes both figures to standard output.
            Console.WriteLine("Cache Hits: {0}", s_cacheHits);
            Console.WriteLine("Dictionary count {0}", s_internStore.Count);
        }

    }
}
