/*
 * Keeps a set of Gpi values in a list sorted by input number, serialisable through DataContract
 * and protobuf-net, and serves as input-action data, for example as the message of
 * GpioInputActionEventArgs. AddGpi replaces any entry with the same number and re-sorts, so a
 * collection built that way holds at most one entry per number. The list constructor instead
 * adopts the caller's list as it stands. Ordering and equality walk the sorted lists side by side,
 * which is why every mutation re-sorts. After deserialisation a missing list is replaced by an
 * empty one, so the other members can assume a list exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class GpiCollection : IInputActionData, IComparable
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private List<Gpi> m_gpiList;

        public GpiCollection()
        {
            m_gpiList = new List<Gpi>();
        }

        public GpiCollection(Gpi gpi) : this()
        {
            this.AddGpi(gpi);
        }

        /// <summary>
        /// Stores the caller's list itself and sorts it in place, so later changes through either
        /// reference affect both, and any duplicate numbers already in it are kept.
        /// </summary>
        public GpiCollection(List<Gpi> gpiList)
        {
            m_gpiList = gpiList;
            m_gpiList.Sort();
        }

        /// <summary>
        /// Removes every entry with the same number before adding, then sorts so that the
        /// index-by-index walk in CompareTo lines up.
        /// </summary>
        public void AddGpi(Gpi gpi)
        {
            m_gpiList.RemoveAll(p => p.Number == gpi.Number);
            m_gpiList.Add(gpi);
            m_gpiList.Sort();
        }

        /// <summary>
        /// Read-only wrapper over the live list: callers cannot modify it, but they do see later
        /// AddGpi changes.
        /// </summary>
        public ReadOnlyCollection<Gpi> GpiList
        {
            get { return m_gpiList.AsReadOnly(); }
        }

        /// <summary>
        /// Returns Unknown both when the number is absent and when it is stored with state Unknown.
        /// </summary>
        public Gpi.State GetGpiState(int gpiNum)
        {
            Gpi returnedItem = m_gpiList.Find(p => p.Number == gpiNum);
            return returnedItem == null ? Gpi.State.Unknown : returnedItem.Status;
        }

        /// <summary>
        /// Deferred query over the live list, re-evaluated on each enumeration and yielding numbers
        /// in ascending order.
        /// </summary>
        public IEnumerable<int> Numbers
        {
            get { return m_gpiList.Select(g => g.Number); }
        }

        /// <summary>
        /// Orders first by entry count, then by the first differing element through Gpi.CompareTo.
        /// Example: [1,3] against [1,4] has equal counts, 1 against 1 gives 0, and 3 against 4
        /// gives -1. Because Gpi.CompareTo yields 0 for equal numbers, collections holding the same
        /// numbers in different states compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            GpiCollection other = obj as GpiCollection;
            if (other == null)
                throw new ArgumentException("Argument not of type GpioCollection", "obj");

            if (ReferenceEquals(this, other))
                return 0;

            if (GpiList == null)
                return -1;

            int result = GpiList.Count - other.GpiList.Count;
            if (result == 0)
            {
                for (int i = 0; i < GpiList.Count; ++i)
                {
                    result = GpiList[i].CompareTo(other.GpiList[i]);
                    if (result != 0)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// XORs the count with each element's hash, which mixes in both number and state.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = GpiList.Count.GetHashCode();
            foreach (Gpi gpi in GpiList)
            {
                hash ^= gpi.GetHashCode();
            }
            return hash;
        }

        public static int Compare(GpiCollection left, GpiCollection right)
        {
            return ReferenceEquals(left, right) ?
                0 : ReferenceEquals(left, null) ?
                    -1 : left.CompareTo(right);
        }

        /// <summary>
        /// Equality is CompareTo returning 0, so it follows the same count-then-number rule.
        /// </summary>
        public override bool Equals(object obj)
        {
            GpiCollection other = obj as GpiCollection;
            return other == null ? false : CompareTo(other) == 0;
        }

        public bool Equals(GpiCollection other)
        {
            return (GpiCollection.Compare(this, other) == 0);
        }

        public static bool operator ==(GpiCollection left, GpiCollection right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GpiCollection left, GpiCollection right)
        {
            return !(left == right);
        }

        public static bool operator <(GpiCollection left, GpiCollection right)
        {
            return GpiCollection.Compare(left, right) < 0;
        }

        public static bool operator >(GpiCollection left, GpiCollection right)
        {
            return GpiCollection.Compare(left, right) > 0;
        }

        public static bool operator <=(GpiCollection left, GpiCollection right)
        {
            return GpiCollection.Compare(left, right) <= 0;
        }

        public static bool operator >=(GpiCollection left, GpiCollection right)
        {
            return GpiCollection.Compare(left, right) >= 0;
        }

        /// <summary>
        /// Returns true as soon as one entry here is found in the other collection. Contains uses
        /// Gpi.Equals, so number and state must both match, and an empty collection on either side
        /// gives false.
        /// </summary>
        public bool ContainsAnyOfThese(GpiCollection gpiCollection)
        {
            foreach (var gpi in m_gpiList)
            {
                if (gpiCollection.GpiList.Contains(gpi))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prefixes the object's default full type name, giving output such as the type name
        /// followed by [[1:RisingEdge][2:FallingEdge]].
        /// </summary>
        public override string ToString()
        {
            StringBuilder stateString = new StringBuilder("[");
            foreach (Gpi gpi in m_gpiList)
            {
                stateString.AppendFormat(CultureInfo.InvariantCulture, "{0}", gpi);
            }
            stateString.Append("]");
            return base.ToString() + stateString.ToString();
        }

        /// <summary>
        /// Runs after DataContract deserialisation, which does not run the constructor, so a
        /// payload without the list would otherwise leave the field null.
        /// </summary>
        [OnDeserialized]
        private void OnDeseriaised(StreamingContext context)
        {
            if (null == m_gpiList)
                m_gpiList = new List<Gpi>();
        }
    }
}
