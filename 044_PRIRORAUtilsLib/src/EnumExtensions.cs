using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides an extension method to check if a value exists in a list of values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        ///     Determines if a value is in a list of values.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="valuesToCheck">The list of values to check against.</param>
        /// <returns>True if the value is in the list. Otherwise, False.</returns>
        public static bool IsIn( this Enum value, params Enum[] valuesToCheck )
        {
            // Enum.Equals matches only when both the enum type and the value agree. A member of
            // another enum type with the same number does not match. An empty list returns false.
            return valuesToCheck.Contains( value );
        }

        /// <summary>
        /// Gets all entries of an enumberation as enumerable.
        /// </summary>
        /// <typeparam name="TEnum">Type of the enum.</typeparam>
        /// <returns>Enumerable of all enum entries.</returns>
        public static IEnumerable< TEnum > GetEnumEntries< TEnum >() where TEnum : struct
        {
            Type type = typeof( TEnum );

            // The struct constraint also admits non-enum value types, so the enum requirement can
            // only be checked at run time.
            if ( false == type.IsEnum )
            {
                throw new ArgumentException( "Type " + type + " is not a valid enum." );
            }

            return Enum.GetValues( type ).Cast< TEnum >();
        }

        public static string ToShortDescription( this Enum value )
        {
            // The member's ShortDescriptionAttribute is read first. When it has none, the lookup
            // falls back to ToDescription.
            ShortDescriptionAttribute[] attributes = (ShortDescriptionAttribute[])value.GetType().GetField( value.ToString() ).GetCustomAttributes( typeof( ShortDescriptionAttribute ) , false );
            // The fallback chain is short description, then DescriptionAttribute text, then the
            // member name.
            return ( 0 == attributes.Length ) ? value.ToDescription() : attributes.First().ShortDescription;
        }

        public static string ToDescription( this Enum value )
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField( value.ToString() ).GetCustomAttributes( typeof( DescriptionAttribute ) , false );
            // A member without a DescriptionAttribute is shown by its name.
            return ( 0 == attributes.Length ) ? value.ToString() : attributes.First().Description;
        }

        public static bool TryGetEnumValue< TEnum >( this string description, out TEnum enumValue ) where TEnum : struct
        {
            // The match is ordinal and case-sensitive against the Description text, or the member
            // name when there is none. Exactly one member must match. If two members share a
            // description, the result is false with default(TEnum).
            TEnum[] matchingEnumVals = GetEnumEntries< TEnum >().Where( curEnum => string.Equals( description , EnumValueHelper< TEnum >.GetEnumValueDisplayName( curEnum ) , StringComparison.Ordinal ) ).ToArray();
            bool bFound = matchingEnumVals.Length == 1;
            enumValue = ( false == bFound ) ? default( TEnum ) : matchingEnumVals.First();
            return bFound;
        }
    }
}
