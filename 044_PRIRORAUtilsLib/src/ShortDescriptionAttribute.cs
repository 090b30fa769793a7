using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A short label for an enum member where space is tight; EnumExtensions.ToShortDescription
    /// reads it and falls back to the Description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ShortDescriptionAttribute : Attribute
    {
        public ShortDescriptionAttribute(string shortDescription)
        {
            ShortDescription = shortDescription;
        }

        public string ShortDescription { get; }
    }
}
