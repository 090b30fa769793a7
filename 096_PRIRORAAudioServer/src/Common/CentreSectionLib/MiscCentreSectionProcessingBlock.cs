using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.CentreSectionLib
{
    /// <summary>
    /// Holds centre-section functions that belong to no other block.
    /// </summary>
    public class MiscCentreSectionProcessingBlock : ProcessingBlock
    {
        public MiscCentreSectionProcessingBlock(AssignerRegularity regularity, int regular)
            : base(regularity, regular, AutoSection.None)
        {
        }
    }
}
