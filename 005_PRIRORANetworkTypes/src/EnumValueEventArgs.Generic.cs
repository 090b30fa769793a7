/*
 * Value message holding one entry of enum TEnum. It can be built from the value, from its integer,
 * or from its name; the name and integer constructors throw ArgumentException when conversion
 * fails. Equality requires the same runtime type and value, and the hash is the entry's integer
 * value.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(BusFeedValueEventArgs))]
    public class EnumValueEventArgs<TEnum> : EnumValueEventArgs where TEnum : struct
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly TEnum m_enumValue;


        public TEnum EnumValue => m_enumValue;

        public override string EnumValueName => EnumValueHelper<TEnum>.GetEnumValueDisplayName(EnumValue);

        /// <summary>
        /// Converts through the enum's underlying value using invariant culture.
        /// </summary>
        public override int EnumValueAsInt => Convert.ToInt32(EnumValue, CultureInfo.InvariantCulture);


        // Parameterless constructor for serialization
        protected EnumValueEventArgs()
        {
        }

        public EnumValueEventArgs(TEnum enumValue)
        {
            m_enumValue = enumValue;
        }


        public EnumValueEventArgs(TEnum enumValue, short surfaceId) : this(enumValue)
        {
            SurfaceId = surfaceId;
        }


        public EnumValueEventArgs(string enumValueName)
        {
            // When the name lookup fails, an assert is raised and then an ArgumentException is
            // thrown, so this constructor never completes with a default value.
            if (!EnumExtensions.TryGetEnumValue(enumValueName, out m_enumValue))
            {
                PriroraAssert.Assert(false, "EnumValueEventArgs(string) passed name which doesn't have exactly one match in the enum type.");
                throw new ArgumentException(string.Format("EnumValueEventArgs(string) passed name {0} which doesn't give exactly 1 match for enum type {1}.", enumValueName, typeof(TEnum)));
            }
        }


        /// <summary>
        /// A new value message for the entry.
        /// </summary>
        public static EnumValueEventArgs<TEnum> GetEnumValueEventArgs(TEnum enumValue)
        {
            return new EnumValueEventArgs<TEnum>(enumValue);
        }


        /// <summary>
        /// A new value message for the entry with this number, as the int constructor builds it.
        /// </summary>
        public static EnumValueEventArgs<TEnum> GetEnumValueEventArgs(int enumIntValue)
        {
            // Goes through the int constructor, so the same conversion and exception rules apply.
            return new EnumValueEventArgs<TEnum>(enumIntValue);
        }


        public EnumValueEventArgs(int enumIntValue)
        {
            try
            {
                // Any exception from the conversion is replaced by an ArgumentException, after the
                // original stack trace is written to the console.
                m_enumValue = (TEnum)Enum.ToObject(typeof(TEnum), enumIntValue);
            }
            catch (Exception ex)
            {
                Console.WriteLine("EnumAssignerArgs | EnumValueEventArgs Error: " + ex.StackTrace);
                throw new ArgumentException(string.Format("EnumValueEventArgs(int) passed int value {0} which isn't a member of enum type {1}.", enumIntValue, typeof(TEnum)));
            }
        }


        public override string ToString()
        {
            return base.ToString() + " " + m_enumValue;
        }


        public override string ToDisplayString()
        {
            // Uses the enum's own ToString rather than the helper display name that EnumValueName
            // returns.
            return m_enumValue.ToString();
        }


        public bool Equals(EnumValueEventArgs<TEnum> other)
        {
            if (other == null) return false;
            // Requires the same runtime type, so a BusFeedValueEventArgs never equals a plain
            // instance with the same entry.
            return other.GetType() == GetType() && m_enumValue.Equals(other.m_enumValue);
        }


        public override bool Equals(object obj)
        {
            if (obj == this) return true;
            return Equals(obj as EnumValueEventArgs<TEnum>);
        }


        public override int GetHashCode()
        {
            // The hash is the entry's integer value.
            return Convert.ToInt32(m_enumValue, CultureInfo.InvariantCulture);
        }
    }
}
