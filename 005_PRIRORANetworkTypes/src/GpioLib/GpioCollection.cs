/*
 * Holds a number-sorted list of Gpio values that can serve as both input-action and output-action
 * data and travels through DataContract and protobuf-net. AddGpio replaces entries by number and
 * re-sorts, so the list read through GpioList, Numbers and GetGpioState stays in ascending order.
 * Ordering, equality and hashing then walk that order. Since Gpio identity is the number alone,
 * two collections with the same numbers are equal and hash alike, regardless of states. Unlike
 * GpiCollection, there is no post-deserialisation hook, and ToString omits the type name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class GpioCollection : IInputActionData, IComparable, IOutputActionData
    {
        /// <summary>
        /// Readonly reference: the list object is fixed at construction, though its contents change
        /// through AddGpio.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly private List<Gpio> m_gpioList;

        public GpioCollection()
        {
            m_gpioList = new List<Gpio>();
        }

        public GpioCollection(Gpio gpio)
            : this()
        {
            this.AddGpio(gpio);
        }

        /// <summary>
        /// Adopts the caller's list without copying and sorts it in place; duplicate numbers
        /// already in it are not merged.
        /// </summary>
        public GpioCollection(List<Gpio> gpioList)
        {
            PriroraAssert.Assert(gpioList != null);
            m_gpioList = gpioList;
            m_gpioList.Sort();
        }

        public IEnumerable<int> Numbers
        {
            get { return m_gpioList.Select(g => g.Number); }
        }

        /// <summary>
        /// AddGpio
        /// </summary>
        /// <param name="gpio">GPIO to add to collection. If a GPIO exists it be updated. If not it is added</param>
        public void AddGpio(Gpio gpio)
        {
            PriroraAssert.Assert(gpio != null);

            m_gpioList.RemoveAll(p => p.Number == gpio.Number);
            m_gpioList.Add(gpio);
            // Re-sorting keeps the index-by-index walk in CompareTo meaningful.
            m_gpioList.Sort();
        }

        public ReadOnlyCollection<Gpio> GpioList
        {
            get { return m_gpioList.AsReadOnly(); }
        }

        /// <summary>
        /// Unknown is returned both for absent numbers and for entries stored as Unknown, so
        /// callers cannot tell the two apart.
        /// </summary>
        public Gpio.State GetGpioState(int gpioNum)
        {
            Gpio returnedItem = m_gpioList.Find(p => p.Number == gpioNum);
            return returnedItem == null ? Gpio.State.Unknown : returnedItem.Status;
        }

        /// <summary>
        /// Compares counts first, then elements pairwise by number. Example: [(1,Set),(5,NotSet)]
        /// against [(1,NotSet),(5,Set)] gives 0 for the counts, 0 for 1 against 1 and 0 for 5
        /// against 5. The result is 0, so the collections are equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            GpioCollection other = obj as GpioCollection;
            if (other == null)
                throw new ArgumentException("Argument not of type GpioCollection", "obj");

            if (ReferenceEquals(this, other))
                return 0;

            if (GpioList == null)
                return -1;

            int result = GpioList.Count - other.GpioList.Count;
            if (result == 0)
            {
                for (int i = 0; i < GpioList.Count; ++i)
                {
                    result = GpioList[i].CompareTo(other.GpioList[i]);
                    if (result != 0)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Count XORed with each number's hash; this is consistent with Equals because both ignore
        /// states.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = GpioList.Count.GetHashCode();
            foreach (Gpio gpio in GpioList)
            {
                hash ^= gpio.GetHashCode();
            }
            return hash;
        }

        public static int Compare(GpioCollection left, GpioCollection right)
        {
            return ReferenceEquals(left, right) ?
                0 : ReferenceEquals(left, null) ?
                    -1 : left.CompareTo(right);
        }

        public override bool Equals(object obj)
        {
            GpioCollection other = obj as GpioCollection;
            return other == null ? false : CompareTo(other) == 0;
        }

        public bool Equals(GpioCollection other)
        {
            return (GpioCollection.Compare(this, other) == 0);
        }

        public static bool operator ==(GpioCollection left, GpioCollection right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GpioCollection left, GpioCollection right)
        {
            return !(left == right);
        }

        public static bool operator <(GpioCollection left, GpioCollection right)
        {
            return GpioCollection.Compare(left, right) < 0;
        }

        public static bool operator >(GpioCollection left, GpioCollection right)
        {
            return GpioCollection.Compare(left, right) > 0;
        }

        public static bool operator <=(GpioCollection left, GpioCollection right)
        {
            return GpioCollection.Compare(left, right) <= 0;
        }

        public static bool operator >=(GpioCollection left, GpioCollection right)
        {
            return GpioCollection.Compare(left, right) >= 0;
        }

        /// <summary>
        /// Builds text such as [[1:Set][5:NotSet]]; an empty collection gives [].
        /// </summary>
        public override string ToString()
        {
            StringBuilder stateString = new StringBuilder("[");
            foreach (Gpio gpio in m_gpioList)
            {
                stateString.Append(gpio);
            }
            stateString.Append("]");
            return stateString.ToString();
        }
    }
}
