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

        // Names the later parts (001, 031) use for the written states.

        Off = None,
        FullyAwake = None,
        PartialHibernate = Partial,
        FullHibernate = Full,
    }
}
