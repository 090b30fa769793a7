/*
 * Maps the two known path numbering schemes to display labels, and every other value to "Unknown"
 * rather than to its enum name.
 */
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class PathNumberingSchemeNames
    {
        public static string FullDisplayName(this PathNumberingScheme scheme)
        {
            switch (scheme)
            {
                case PathNumberingScheme.Default:
                    return "Default";
                case PathNumberingScheme.AutoRenumber:
                    return "Auto-Renumber";
                default:
                    return "Unknown";
            }
        }
    }
}
