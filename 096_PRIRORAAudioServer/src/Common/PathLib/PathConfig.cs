using System.Collections.Generic;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// A product's table of which processing blocks each path regularity is made of.
    /// </summary>
    public abstract class PathConfig
    {
        /// <summary>
        /// The block types of the regularity's paths, in build order; null for a regularity the
        /// product does not build.
        /// </summary>
        public abstract IReadOnlyList<Path.ProcessingBlockType> GetProcessingBlockTypesIncluded(AssignerRegularity regularity);

        /// <summary>
        /// Per block type, the regularities whose sibling pairs share one block: the second path of a
        /// pair takes the first path's block. Null or absent means none.
        /// </summary>
        protected virtual Dictionary<Path.ProcessingBlockType, HashSet<AssignerRegularity>> BlocksWhereEvenPathIsCloneOfOdd => null;

        public bool IsEvenPathCloneOfOdd(Path.ProcessingBlockType blockType, AssignerRegularity regularity)
        {
            return BlocksWhereEvenPathIsCloneOfOdd != null
                   && BlocksWhereEvenPathIsCloneOfOdd.TryGetValue(blockType, out HashSet<AssignerRegularity> regularities)
                   && regularities.Contains(regularity);
        }
    }
}
