/*
 * Builds, once, a read-only list of every DbSoundscapeMappingArea value except Invalid, for code
 * that needs to offer or iterate only usable areas.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace PRIRORA.NetworkTypes.OSC
{
    #region Public Types

    public static class AllValidDbSoundscapeMappingArea
    {
        public static IReadOnlyList<DbSoundscapeMappingArea> MappingAreas { get; }

        /// <summary>
        /// The static constructor runs once, before first use. Values keep the order Enum.GetValues
        /// returns, with Invalid skipped.
        /// </summary>
        static AllValidDbSoundscapeMappingArea()
        {
            var vals = new List<DbSoundscapeMappingArea>();
            foreach (DbSoundscapeMappingArea val in DbSoundscapeMappingArea.GetValues(typeof(DbSoundscapeMappingArea)))
            {
                if (val == DbSoundscapeMappingArea.Invalid)
                    continue;
                vals.Add(val);
            }

            MappingAreas = vals;
        }
    }

    #endregion
}
