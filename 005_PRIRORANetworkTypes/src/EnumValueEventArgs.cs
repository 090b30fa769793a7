using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Non-generic base for enum choices, usable when only a runtime Type is known.
    /// </summary>
    [DataContract]
    public abstract class EnumValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Enum entry name display string.
        /// </summary>
        public abstract string EnumValueName { get; }


        /// <summary>
        /// Enum entry integer value.
        /// </summary>
        public abstract int EnumValueAsInt { get; }


        // Helper function for constructing event args from type and entry value.
        public static ValueEventArgs BuildEnumValueEventArgs(Type enumValueEventArgsType, int enumEntryValue)
        {
            // The type must have a public constructor taking an int; otherwise Activator throws. A
            // type that is not a ValueEventArgs gives null.
            return Activator.CreateInstance(enumValueEventArgsType, enumEntryValue) as ValueEventArgs;
        }


        // Helper function for constructing event args from type and entry name.
        public static ValueEventArgs BuildEnumValueEventArgs(Type enumValueEventArgsType, string enumEntryName)
        {
            // The type needs a public constructor taking a string name, such as
            // EnumValueEventArgs<TEnum>(string).
            return Activator.CreateInstance(enumValueEventArgsType, enumEntryName) as ValueEventArgs;
        }


        // Parameterless constructor for serialization.
        protected EnumValueEventArgs()
        {
        }
    }
}
