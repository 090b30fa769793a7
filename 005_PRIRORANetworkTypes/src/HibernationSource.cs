using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public enum HibernationSource
    {
        /// <summary>
        /// Tile is 0, the default source.
        /// </summary>
        Tile = 0,
        Touch = 1,

        // Names the later parts (040) use.

        Local = Tile,
    }
}
