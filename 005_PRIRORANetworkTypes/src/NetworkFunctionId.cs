using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public partial class NetworkFunctionId : FunctionId
    {
    #region Private fields

        /// <summary>
        /// Member 1 here sits inside the subtype message selected by include tag 100 on the base,
        /// so it does not clash with base member 1.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly AssignerFunctionLocation m_location;

    #endregion Private fields

        /// <summary>
        /// Location defaults to Here and is not part of the 64-bit key.
        /// </summary>
        public NetworkFunctionId(string name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0, AssignerFunctionLocation location = AssignerFunctionLocation.Here)
            : base(name, regularity, regular, index)
        {
            m_location = location;
        }

        /// <summary>
        /// Copy of functionId with the parts given replaced; a null part keeps functionId's, and a
        /// null location keeps its location when it is a NetworkFunctionId, else Here.
        /// </summary>
        public NetworkFunctionId(FunctionId functionId, string name = null, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerFunctionLocation? location = null)
            : base(functionId, name, regularity, regular, index)
        {
            m_location = location ?? (functionId as NetworkFunctionId)?.Location ?? AssignerFunctionLocation.Here;
        }

        /// <summary> Clone and selectively modify the properties. </summary>
        public override FunctionId CloneAndModify(string name = null, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
        {
            // The base-typed overload keeps the current location.
            return new NetworkFunctionId(this, name, regularity, regular, index, Location);
        }

        /// <summary> Clone and selectively modify the properties. </summary>
        public virtual NetworkFunctionId CloneAndModify(string name = null, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerFunctionLocation? location = null)
        {
            // A null location is handed on as null.
            return new NetworkFunctionId(this, name, regularity, regular, index, location);
        }

        /// <summary> NOTE: this constructor is only present for DCS&ACS serialisation requirements </summary>
        public NetworkFunctionId()
        {

        }

    #region Public properties

        public AssignerFunctionLocation Location => m_location;

    #endregion Public properties

        public override string ToString()
        {
            StringBuilder sbuf = new StringBuilder(base.ToString());
            sbuf.Append(" ").Append(Location);
            return sbuf.ToString();
        }

        public bool DetailsAreEqual(NetworkFunctionId other)
        {
            if (!base.DetailsAreEqual(other))
            {
                return false;
            }

            return m_location == other.m_location;
        }

        /// <summary>
        /// Falls through to the base Equals, which compares only the key, so location does not
        /// affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkFunctionId);
        }

        /// <summary>
        /// Uses only the key, matching equality, which ignores location.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Keeps one store per location, so identical keys at different locations stay distinct.
        /// </summary>
        private static readonly Dictionary<AssignerFunctionLocation, Dictionary<ulong, NetworkFunctionId>> s_internStore =
            new Dictionary<AssignerFunctionLocation, Dictionary<ulong, NetworkFunctionId>>();

        static NetworkFunctionId()
        {
            // Pre-fills a store for every enum value so the lookup in Intern never misses. A value
            // with several names is listed once per name, hence Distinct.
            foreach (AssignerFunctionLocation locationValue in Enum.GetValues(typeof(AssignerFunctionLocation)).Cast<AssignerFunctionLocation>().Distinct())
            {
                s_internStore[locationValue] = new Dictionary<ulong, NetworkFunctionId>();
            }
        }

        /// <summary>
        /// Exact NetworkFunctionId instances only; the first instance per location and key becomes
        /// canonical.
        /// </summary>
        public override FunctionId Intern()
        {
            if (GetType() != typeof(NetworkFunctionId))
            {
                // derived class should override and return its own store
                return this;
            }

            lock (s_internStore)
            {
                Dictionary<ulong, NetworkFunctionId> locationStore = s_internStore[Location];
                if (locationStore.TryGetValue(HashU64, out NetworkFunctionId existingInstance))
                {
                    ++s_cacheHits;
                    return existingInstance;
                }
                else
                {
                    locationStore.Add(HashU64, this);
                }
            }

            return this;
        }

        private static int s_cacheHits = 0;

        /// <summary>
        /// Hides the base method; reports hits and per-location entry counts.
        /// </summary>
        public new static void ShowCacheStats()
        {
            Console.WriteLine("Cache Hits: {0}", s_cacheHits);
            foreach (var entry in s_internStore)
            {
                Console.WriteLine("Dictionary {0}: count {1}", entry.Key, entry.Value.Count);
            }
        }
    }
}
