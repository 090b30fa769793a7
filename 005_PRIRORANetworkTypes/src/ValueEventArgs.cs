/*
 * Serializable payloads for read-only property values: regularity and regular pairs, named
 * regulars with an index, scroll amounts, selectable item lists and string lists. There are also
 * prepare payloads that describe what may be requested. Most value types compare by exact runtime
 * type and their fields, with hashes built from the same fields so that equal objects hash alike.
 * Display strings pad regulars to three digits after the label AssignerRegularityHelper gives for
 * the regularity.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Regularity, Regular - Parameter value for the read only properties. This value is ignored, you call the very same ReadOnlyProperty with the Prepare State and a PrepareEventArgs
    /// </summary>
    [DataContract, ProtoContract]
    public class RegularityRegularPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// The set of regularities we can request the value for.
        /// </summary>
        [DataMember, ProtoMember(1)] private AssignerRegularity[] m_validRegularities;

        /// <summary>
        /// The getter hands back the stored array, while the setter copies any sequence into a new
        /// array, so later changes to the source sequence are not seen. Setting null clears the
        /// set.
        /// </summary>
        public IEnumerable<AssignerRegularity> ValidRegularities
        {
            get => m_validRegularities;
            set
            {
                if (value == null)
                {
                    m_validRegularities = null;
                    return;
                }

                m_validRegularities = value.ToArray();
            }
        }

        /// <summary>
        /// Only used for protobuf deserialization
        /// </summary>
        public RegularityRegularPrepareEventArgs()
        {
            // Null here means no set of valid regularities has been given.
            m_validRegularities = null;
        }
    }


    /// <summary>
    /// Regularity, Regular - Parameter value for the read only properties.
    /// </summary>
    [DataContract, ProtoContract]
    public class RegularityRegularValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public AssignerRegularity Regularity { get; private set; }

        [DataMember, ProtoMember(2)] public int Regular { get; private set; }

        /// <summary>
        /// Shared instance with NotSet regularity and regular 0, the same values the parameterless
        /// constructor gives.
        /// </summary>
        static public readonly RegularityRegularValueEventArgs NotSet = new RegularityRegularValueEventArgs();

        public override string ToString() { return base.ToString() + " " + Regularity.ToString() + " " + Regular.ToString(); }

        public override string ToDisplayString()
        {
            // Pads the regular to at least three digits after the helper's label, so regular 7
            // prints as 007 and 1234 stays 1234.
            return string.Format("{0} {1:000}", AssignerRegularityHelper.Label(Regularity), Regular);
        }

        public RegularityRegularValueEventArgs()
        {
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
        }

        public RegularityRegularValueEventArgs(AssignerRegularity regularity, int regular)
        {
            Regularity = regularity;
            Regular = regular;
        }

        /// <summary>
        /// Builds a new pair on each access, so compare results with Equals, not by reference.
        /// </summary>
        public RegularAndRegularity RegularAndRegularity => new RegularAndRegularity(Regularity, Regular);

        public bool Equals(RegularityRegularValueEventArgs other)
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

            return Regularity == other.Regularity && Regular == other.Regular;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RegularityRegularValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so the numeric regularity moves into the upper 16 bits
            // and is XORed with the regular. For example, regularity value 2 and regular 5 give
            // 131072 ^ 5 = 131077.
            return Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) << 16 ^ Regular;
        }
    }


    [DataContract, ProtoContract]
    public class RegularValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public string Name { get; set; }

        [DataMember, ProtoMember(2)] public int Regular { get; set; }

        [DataMember, ProtoMember(3)] public AssignerRegularity Regularity { get; set; }

        [DataMember, ProtoMember(4)] public int Index { get; set; }

        public override string ToString() { return base.ToString() + " " + Name + " " + Regularity.ToString() + " " + Regular.ToString() + " " + Index.ToString(); }

        public override string ToDisplayString()
        {
            // Prints the label, the index, then the regular padded to three digits, so index 1 and
            // regular 12 end in "1 012".
            return string.Format("{0} {1} {2:000}", AssignerRegularityHelper.Label(Regularity), Index, Regular);
        }

        public RegularValueEventArgs()
        {
            Name = null;
        }

        public RegularValueEventArgs(string name, int regular, AssignerRegularity regularity, int index)
        {
            Name = name;
            Regular = regular;
            Regularity = regularity;
            Index = index;
        }

        public bool Equals(RegularValueEventArgs other)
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

            // All four fields must match, with the name compared ordinally and two null names
            // counting as equal.
            return string.Equals(Name, other.Name, StringComparison.Ordinal) && Regular == other.Regular &&
                   Regularity == other.Regularity && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RegularValueEventArgs);
        }

        public override int GetHashCode()
        {
            // XORs the name hash with the three numbers. A null name contributes 0, which keeps
            // the hash consistent with Equals.
            return (Name == null ? 0 : Name.GetHashCode()) ^ Regular ^ Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Index;
        }
    }

    /// <summary>
    /// Adds no members and only implements IRequiresScrollInput.
    /// </summary>
    [DataContract, ProtoContract]
    public class ScrollPrepareEventArgs : PrepareEventArgs, IRequiresScrollInput
    {
    }

    [DataContract, ProtoContract]
    public class ScrollValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public int ScrollValue { get; private set; }

        public ScrollValueEventArgs()
        {
        }

        public ScrollValueEventArgs(int scrollValue)
        {
            ScrollValue = scrollValue;
        }

        public ScrollValueEventArgs(int scrollValue, short surfaceId)
            : this(scrollValue)
        {
            SurfaceId = surfaceId;
        }

        public override string ToString() { return base.ToString() + $"{ScrollValue}"; }

        public bool Equals(ScrollValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            return ScrollValue.Equals(other.ScrollValue);
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            return Equals(obj as ScrollValueEventArgs);
        }

        public override int GetHashCode()
        {
            // The scroll amount itself serves as the hash.
            return ScrollValue;
        }
    }

    [DataContract, ProtoContract]
    public class SelectableItemListPrepareArgs : PrepareEventArgs
    {
        /// <summary>
        /// The default constructor starts with an empty list, but the other constructor stores
        /// whatever list it gets. A null list makes ToString throw, since string.Join rejects a
        /// null sequence.
        /// </summary>
        [DataMember, ProtoMember(1)] public IReadOnlyList<string> StringList { get; set; }
        [DataMember, ProtoMember(2)] public int SelectedStringIndex { get; set; }

        public SelectableItemListPrepareArgs() { StringList = new List<string>();}

        public SelectableItemListPrepareArgs(List<string> stringList, int selectedIndex)
        {
            // Stored by reference, so later changes to the caller's list show through.
            StringList = stringList;
            SelectedStringIndex = selectedIndex;
        }

        public override string ToString() { return base.ToString() + " StringList entries : " + string.Join(", ", StringList) + ". Selected index : " + SelectedStringIndex; }
    }

    [DataContract, ProtoContract]
    public class SelectableItemListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public int SelectedStringIndex { get; private set; }

        public SelectableItemListValueEventArgs()
        {
        }

        public SelectableItemListValueEventArgs(int selectedIndex)
        {
            SelectedStringIndex = selectedIndex;
        }

        public override string ToString() { return base.ToString() + " " + SelectedStringIndex.ToString(); }

        /// <summary>
        /// Invariant culture keeps the index free of locale formatting.
        /// </summary>
        public override string ToDisplayString() { return SelectedStringIndex.ToString(CultureInfo.InvariantCulture); }

        public bool Equals(SelectableItemListValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            return SelectedStringIndex.Equals(other.SelectedStringIndex);
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            return Equals(obj as SelectableItemListValueEventArgs);
        }

        public override int GetHashCode()
        {
            return SelectedStringIndex.GetHashCode();
        }
    }

    /// <summary>
    /// Registers FunctionLabelStringListValueEventArgs as a subtype under protobuf field 100 and as
    /// a known data contract type, so instances keep their subtype across both serializers.
    /// </summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(FunctionLabelStringListValueEventArgs))]
    [ProtoInclude(100, typeof(FunctionLabelStringListValueEventArgs))]
    public class StringListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public List<string> StringListValue { get; set; }

        public StringListValueEventArgs(List<string> stringListValue)
        {
            StringListValue = stringListValue;
        }

        /// <summary>
        /// Only here for protoubuf deserialization.
        /// </summary>
        public StringListValueEventArgs()
        {
            StringListValue = null;
        }

        /// <summary>
        /// Of the names on <see cref="StringListValue"/>, finds the longest.
        /// </summary>
        /// <remarks>
        /// This method works fine when StringListValue has fewer than 2 elements, although in those cases may not return much of interest.
        /// </remarks>
        /// <returns>The longest name amongst the names on <see cref="StringListValue"/>.</returns>
        public string LongestString()
        {
            // int.MaxValue lifts the length cap, so the plain longest entry wins. Among entries of
            // equal length the first is kept, because only a strictly longer one replaces it.
            return StringNotLongerThan(int.MaxValue);
        }

        /// <summary>
        /// With entries "ab", "abcd", "abc" and maxChars 3: "ab" replaces the empty seed, "abcd" is
        /// too long, and "abc" is longer than "ab" and fits, so "abc" is returned.
        /// </summary>
        public string StringNotLongerThan(int maxChars)
        {
            if (StringListValue == null)
            {
                return string.Empty;
            }

            // Aggregate seeds with an empty string, so no entry longer than maxChars is returned;
            // an empty list or one with no fitting entry gives an empty string, and a null entry throws on Length.
            return StringListValue.Aggregate(string.Empty, (longestSoFar, curLegend) =>
            {
                if (curLegend.Length > longestSoFar.Length &&
                    curLegend.Length <= maxChars)
                {
                    return curLegend;
                }

                return longestSoFar;
            });
        }

        public override object Clone()
        {
            // Starts from the base clone, then, when the list is not null, gives the copy its own
            // new list of the same strings. Adding to or removing from one object's list then
            // leaves the other alone.
            object newObject = base.Clone();
            StringListValueEventArgs slResult = newObject as StringListValueEventArgs;
            if (StringListValue != null)
            {
                slResult.StringListValue = new List<string>(StringListValue.Count);
                StringListValue.ForEach(item =>
                {
                    slResult.StringListValue.Add(item);
                });
            }
            return slResult;
        }

        public override string ToString()
        {
            // A null list prints as a marker instead of throwing.
            if (StringListValue == null)
            {
                return base.ToString() + " (null list)";
            }
            return base.ToString() + " " + StringListValue.AsString();
        }
    }
}
