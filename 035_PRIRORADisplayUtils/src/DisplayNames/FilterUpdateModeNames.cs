/*
 * Gives user-facing names for the three filter edit scopes, and falls back to the enum's own text
 * for any other mode.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class FilterUpdateModeNames
    {
        public static string FullDisplayName(this FilterUpdateMode mode)
        {
            switch (mode)
            {
                case FilterUpdateMode.EditSingle:
                    return "Single Scene";
                case FilterUpdateMode.EditGroup:
                    return "Group Scenes";
                case FilterUpdateMode.EditAll:
                    return "All Scenes";
                // Unlisted values, including numbers with no member, print as ToString gives them.
                default:
                    return mode.ToString();
            }
        }
    }
}
