/*
 * Identifies an event by one integer id and gives it value semantics: equality, hashing and
 * ordering all reduce to comparing EventUniqueId through CompareTo. The static Compare helper
 * handles identical references and a null left side before it calls CompareTo, and the equality
 * and relational operators build on these. The type is serialisable by both DataContract and
 * protobuf, with EventModuleInfo registered as its only subtype, and it acts as one atomic item of
 * input and output action data.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.EventLib
{
    [DataContract, KnownType(typeof(EventModuleInfo)), ProtoContract, ProtoInclude(100, typeof(EventModuleInfo))]
    public class EventInfo :
        IInputActionData,
        IComparable,
        IOutputActionData
    {
        #region Variables

        [DataMember, ProtoMember(1)] private int m_eventUniqueId;

        #endregion

        #region Properties
        /// <summary>
        /// Unique Id used to get the event from the Billo
        /// </summary>
        public int EventUniqueId
        {
            get { return m_eventUniqueId; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        protected EventInfo()
        {
        }

        public EventInfo(int eventUniqueId)
        {
            m_eventUniqueId = eventUniqueId;
        }
        #endregion

        #region Methods

        public int CompareTo(object obj)
        {
            if (null == obj)
            {
                /// Sorts first
                return 1;
            }

            EventInfo eventInfo = obj as EventInfo;
            if (ReferenceEquals(null, eventInfo))
            {
                /// Sorts first
                return 1;
            }

            // Orders by the difference of the ids: for ids 5 and 9 this returns -4, so the
            // receiver sorts first. Equal ids give 0, which Equals relies on.
            return EventUniqueId - eventInfo.EventUniqueId;
        }

        /// <summary>
        /// Hashes only the id, matching Equals, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return EventUniqueId.GetHashCode();
        }

        /// <summary>
        /// The same reference or two nulls give 0, and a null left side sorts below anything. A
        /// null right side reaches CompareTo, which returns 1.
        /// </summary>
        static int Compare(EventInfo left, EventInfo right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }
            if (ReferenceEquals(null, left))
            {
                return -1;
            }
            return left.CompareTo(right);
        }

        /// <summary>
        /// A null argument or one of another type is unequal. Otherwise only the ids decide, so a
        /// subclass instance with the same id is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            EventInfo eventInfo = obj as EventInfo;
            if (ReferenceEquals(null, eventInfo))
            {
                return false;
            }
            return CompareTo(eventInfo) == 0;
        }

        public bool Equals(EventInfo other)
        {
            return Compare(this, other) == 0;
        }

        /// <summary>
        /// Null is checked here because calling left.Equals on null would throw: two nulls are
        /// equal, and one null is not.
        /// </summary>
        public static bool operator ==(EventInfo left, EventInfo right)
        {
            return ReferenceEquals(null, left) ? ReferenceEquals(null, right) : left.Equals(right);
        }

        public static bool operator !=(EventInfo left, EventInfo right)
        {
            return !(left == right);
        }

        public static bool operator <(EventInfo left, EventInfo right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(EventInfo left, EventInfo right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(EventInfo left, EventInfo right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(EventInfo left, EventInfo right)
        {
            return Compare(left, right) >= 0;
        }

        /// <summary>
        /// IInputActionData / IOutputActionData implementation
        /// </summary>
        public IEnumerable<int> Numbers
        {
            // Each enumeration yields exactly one element, 1.
            get
            {
                /// EventInfo is atomic
                yield return 1;
            }
        }

        #endregion
    }
}
