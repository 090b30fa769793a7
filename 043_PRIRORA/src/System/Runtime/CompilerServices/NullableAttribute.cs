/*
 * Declares an internal NullableAttribute that holds nullable flags as a byte array. The flags are
 * either wrapped from a single byte or taken from a given array.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Property |
    AttributeTargets.Field |
    AttributeTargets.Event |
    AttributeTargets.Parameter |
    AttributeTargets.ReturnValue |
    AttributeTargets.GenericParameter,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b) => NullableFlags = new[] { b };

        /// <summary>
        /// The array reference is stored as passed, so later changes to the caller's array show
        /// through NullableFlags.
        /// </summary>
        public NullableAttribute(byte[] b) => NullableFlags = b;
    }
}
