using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public enum HibernationState
    {
        /// <summary>
        /// None is 0, so an unset state means not hibernating.
        /// </summary>
        None = 0,
        Partial = 1,
        Full = 2,
        // Used by 031
        Off = None,
    }
}
