/*
 * Serializable description of a soft-key function offered in a menu. It is identified by function
 * name, regularity, regular number, index and location. Those same five values drive Equals,
 * GetHashCode and GetFunctionId, so items that differ only in their labels, context text or
 * IsDisplayNumber flag count as the same function. Both DataContract and protobuf-net can
 * serialize it, which is why it has a public parameterless constructor and private backing fields
 * marked for each.
 */
#region Using Directives

using System;
using System.Text;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class SoftKeyFunctionMenuItem : IEquatable<SoftKeyFunctionMenuItem>
    {
        /// <summary>
        /// The ProtoMember numbers are the protobuf field tags. Data already written depends on
        /// them, so an existing number must not be changed or reused.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(1)] private string m_displayName = string.Empty;
        [DataMember, ProtoBuf.ProtoMember(2)] private readonly string m_functionName = string.Empty;
        [DataMember, ProtoBuf.ProtoMember(3)] private readonly AssignerRegularity m_regularity;
        [DataMember, ProtoBuf.ProtoMember(4)] private readonly int m_regular;
        [DataMember, ProtoBuf.ProtoMember(5)] private readonly int m_index;
        [DataMember, ProtoBuf.ProtoMember(6)] private readonly AssignerFunctionLocation m_location;
        [DataMember, ProtoBuf.ProtoMember(7)] private readonly bool m_isDisplayNumber;
        [DataMember, ProtoBuf.ProtoMember(8)] private string m_contextDisplay = string.Empty;
        [DataMember, ProtoBuf.ProtoMember(9)] private string m_buttonDisplayName = string.Empty;
        [DataMember, ProtoBuf.ProtoMember(10)] private string m_displayNameWithContext = string.Empty;

        #region Constructors

        /// <summary>
        /// The optional text arguments turn null into string.Empty. displayName and functionName
        /// are stored exactly as passed and may be null.
        /// </summary>
        public SoftKeyFunctionMenuItem(string displayName, string functionName, AssignerRegularity regularity, 
            int regular, int index, AssignerFunctionLocation location, bool isDisplayNumber, string contextDisplay = null, 
            string buttonDisplayName = null, string displayNameWithContext = null)
        {
            m_displayName = displayName;
            m_functionName = functionName;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_location = location;
            m_isDisplayNumber = isDisplayNumber;
            m_contextDisplay = contextDisplay ?? string.Empty;
            m_buttonDisplayName = buttonDisplayName ?? string.Empty;
            m_displayNameWithContext = displayNameWithContext ?? string.Empty;
        }

        /// <summary>
        /// Left empty for serializers. The field initializers still run here, so the strings start
        /// as string.Empty and the numeric and enum fields start at their defaults.
        /// </summary>
        public SoftKeyFunctionMenuItem()
        {
        }

        #endregion

        #region Properties
        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public string Name
        {
            get { return m_functionName; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Index
        {
            get { return m_index; }
        }

        public AssignerFunctionLocation Location
        {
            get { return m_location; }
        }        

        public bool IsDisplayNumber
        {
            get { return m_isDisplayNumber; }
        }

        public string ContextDisplay
        {
            get => m_contextDisplay;
            set => m_contextDisplay = value;
        }

        public string ButtonDisplayName
        {
            get => m_buttonDisplayName;
            set => m_buttonDisplayName = value;
        }

        public string DisplayNameWithContext
        {
            get => m_displayNameWithContext;
            set => m_displayNameWithContext = value;
        }

        #endregion
        
        /// <summary>
        /// Builds the network identifier from exactly the values Equals compares, so equal menu
        /// items yield matching identifiers.
        /// </summary>
        public NetworkFunctionId GetFunctionId()
        {
            return new NetworkFunctionId(Name, Regularity, Regular, Index, Location);
        }

        public override bool Equals (object obj)
        {
            return Equals(obj as SoftKeyFunctionMenuItem);
        }

        public bool Equals (SoftKeyFunctionMenuItem other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            // Name uses string ==, an ordinal, case-sensitive comparison. A null Name on both
            // sides counts as equal.
            return other.Name == Name && other.Regularity == Regularity && other.Regular == Regular && other.Index == Index && other.Location == Location;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null function name contributes 0, consistent with Equals treating two null
                // names as equal.
                int hashCode = (m_functionName != null ? m_functionName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int) m_regularity;
                hashCode = (hashCode * 397) ^ m_regular;
                hashCode = (hashCode * 397) ^ m_index;
                hashCode = (hashCode * 397) ^ (int) m_location;
                return hashCode;
            }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // For Name "Gain", Regular 2 and Index 5, this produces Gain" followed by the
            // regularity name, 2 and 5, separated by spaces.
            builder.Append(Name).Append("\" ").Append(Regularity).Append(" ").Append(Regular).Append(" ").Append(Index);
            return builder.ToString();
        }
    }
}
