using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>
    /// Holds various outputs with known states. For example, this is a list of outputs to pulse.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GpoCollection : IOutputActionData, IComparable
    {
        [DataMember]
        [ProtoMember(1)]
        private List<Gpo> m_gpoList;

        /// <summary>
        /// Default constructor. Needed for ProtoBuf serialization.
        /// </summary>
        // ReSharper disable once NotNullMemberIsNotInitialized
        public GpoCollection()
        {
            // The list is never null after construction. OnDeseriaised covers the case where a
            // deserializer skips this constructor.
            m_gpoList = new List<Gpo>();
        }

        /// <summary>
        /// (Constructor) Constructs a GpoCollection with 1 GPO.
        /// </summary>
        /// <param name="gpo"></param>
        public GpoCollection(Gpo gpo) : this()
        {
            AddGpo(gpo);
        }

        /// <summary>
        /// (Constructor) Constructs a GpoCollection from a list of GPOs.
        /// </summary>
        /// <param name="gpoList"></param>
        public GpoCollection(List<Gpo> gpoList)
        {
            // The caller's list is kept, not copied, and is sorted in place. Later changes through
            // either reference affect both. Duplicate numbers passed in here are not removed.
            m_gpoList = gpoList;
            m_gpoList.Sort();
        }

        public void AddGpo(Gpo gpo)
        {
            // Replaces any existing entry for this number, so the last state added for an output
            // wins.
            m_gpoList.RemoveAll(p => p.Number == gpo.Number);
            m_gpoList.Add(gpo);

            // Sorting after every add keeps the order that CompareTo relies on when it compares
            // entries by index.
            m_gpoList.Sort();
        }

        /// <summary>
        /// Gets the list of GPOs.
        /// This is a read only collection.
        /// </summary>
        public ReadOnlyCollection<Gpo> GpoList => m_gpoList.AsReadOnly();

        /// <summary>
        /// Gets the state for a GPO by its number. If the GPO is
        /// not present in the collection, this will return Unknown.
        /// </summary>
        /// <param name="gpoNum">The number of the GPO to check the state of.</param>
        /// <returns>Gpo.State enum value.</returns>
        public Gpo.State GetGpoState(int gpoNum)
        {
            // A number that is absent from the collection yields Unknown, not an error.
            Gpo retVal = m_gpoList.Find(p => p.Number == gpoNum);
            if (retVal == null)
            {
                return Gpo.State.Unknown;
            }

            return retVal.Status;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var otherCollection = obj as GpoCollection;
            if (otherCollection == null)
            {
                throw new ArgumentException("Argument not of type GpoCollection", nameof(obj));
            }

            if (ReferenceEquals(this, otherCollection))
            {
                return 0;
            }

            if (GpoList == null)
            {
                return -1;
            }

            // A shorter collection sorts first. Collections of equal length are compared entry by
            // entry in number order, and the first difference decides. Since Gpo compares numbers
            // only, states are not part of this comparison.
            int retVal = GpoList.Count - otherCollection.GpoList.Count;
            if (retVal == 0)
            {
                for (var i = 0; i < GpoList.Count; i++)
                {
                    retVal = GpoList[i].CompareTo(otherCollection.GpoList[i]);
                    if (retVal != 0)
                    {
                        break;
                    } // end if comparison is false
                } // end for each Gpo in list
            } // end if GpoList is the same size

            return retVal;
        }

        public override int GetHashCode()
        {
            // The hash combines the count with the XOR of the per-number hashes, so it matches
            // CompareTo, which also ignores states.
            int retVal = GpoList.Count.GetHashCode();
            foreach (Gpo gpo in GpoList)
            {
                retVal ^= gpo.GetHashCode();
            }

            return retVal;
        }

        public static int Compare(GpoCollection left, GpoCollection right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            if (ReferenceEquals(left, null))
            {
                return -1;
            }

            return left.CompareTo(right);
        }

        public override bool Equals(object obj)
        {
            var otherCollection = obj as GpoCollection;
            if (otherCollection == null)
            {
                return false;
            }

            return CompareTo(otherCollection) == 0;
        }

        public bool Equals(GpoCollection other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(GpoCollection left, GpoCollection right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GpoCollection left, GpoCollection right)
        {
            return !(left == right);
        }

        public static bool operator <(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            var strBuilder = new StringBuilder("[");
            foreach (Gpo gpo in m_gpoList)
            {
                strBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", gpo);
            }

            strBuilder.Append("]");
            // The result is the type name followed by each entry, for example "[1:On][2:Off]".
            return base.ToString() + strBuilder;
        }

        /// <summary>
        /// Deserializers may leave the list null when it is absent from the data, so an empty list
        /// is restored here.
        /// </summary>
        [OnDeserialized]
        private void OnDeseriaised(StreamingContext context)
        {
            if (m_gpoList == null)
            {
                m_gpoList = new List<Gpo>();
            }
        }
    }
}
