/*
 * Defines three architecture values, Any, X32 and X64; Any is the enum's default value, zero.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [SuppressMessage("Microsoft.Naming", "CA1700:DoNotNameEnumValuesReserved", MessageId = "Any")]
    public enum Architecture
    {
        Any,
        X32,
        X64
    }
}
