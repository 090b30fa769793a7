/*
 * Lists the SNMP authentication and privacy protocol choices with display text, the flag set of
 * KVM display connections and the musical note values.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    public enum SnmpAuthenticationProtocol
    {
        [Description("MD5")]
        Md5,
        [Description("SHA")]
        Sha,
    }

    public enum SnmpPrivacyProtocol
    {
        [Description("DES")]
        Des,
        [Description("Triple DES")]
        TripleDes,
        [Description("AES-128")]
        Aes128,
        [Description("AES-192")]
        Aes192,
        [Description("AES-256")]
        Aes256,
    }
}

namespace PRIRORA.NetworkTypes.Enums
{
    [Flags]
    [Obfuscation( Exclude = true )]
    public enum KvmDisplayConnections : byte
    {
        /// <summary>
        /// Obsolete with error set to true, so any code that names Internal3 fails to compile. Bit
        /// 0x1 can still be present in a byte value. Flags combine by OR, e.g. UserPc1 | Aux =
        /// 0x0A.
        /// </summary>
        [Obsolete("KVM hardware does not report the connection status of the secondary screen correctly.", true)] Internal3 = 0x1,
        UserPc1 = 0x2,
        UserPc2 = 0x4,
        Aux = 0x8
    }

    /// <summary>
    /// Members are grouped by division, each as dotted, plain and then triplet (Whole has only the
    /// plain form), numbered 0 to 12 in that order. The description marks dotted with "." and
    /// triplet with "t".
    /// </summary>
    public enum NoteValue
    {
        [Description("1/1")]
        Whole,
        [Description("1/2.")]
        HalfDotted,
        [Description("1/2")]
        Half,
        [Description("1/2t")]
        HalfTriplet,
        [Description("1/4.")]
        QuarterDotted,
        [Description("1/4")]
        Quarter,
        [Description("1/4t")]
        QuarterTriplet,
        [Description("1/8.")]
        EighthDotted,
        [Description("1/8")]
        Eighth,
        [Description("1/8t")]
        EighthTriplet,
        [Description("1/16.")]
        SixteenthDotted,
        [Description("1/16")]
        Sixteenth,
        [Description("1/16t")]
        SixteenthTriplet,
    }
}
