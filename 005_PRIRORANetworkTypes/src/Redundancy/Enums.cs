/*
 * Redundancy enums give a device's rank, its status, and which network is used. The first member
 * of each is 0 and is therefore the default.
 */
using System.Reflection;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Redundancy
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public enum RedundancyRank
    {
        Main,
        Backup
    }

    [Obfuscation(Exclude = true)]
    public enum RedundancyStatus
    {
        Active,
        Dormant
    }

    [Obfuscation(Exclude = true)]
    public enum NetworkRank
    {
        Primary,
        Secondary
    }
}
