using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// A path's main panner, used by the path's feeds that do not have a panner of their own.
    /// </summary>
    public class PanProcessingBlock : ProcessingBlock
    {
        public PanSection PanSection { get; }

        public PanProcessingBlock(AssignerRegularity regularity, int regular, AutoSection autoSection, bool usesXyPanner, bool pannerUsesAutoWidthDepthHeight,
                                  bool usesBalancePanner, bool usesIndividualLegPanner)
            : base(regularity, regular, autoSection)
        {
            PanSection = new PanSection(regularity, regular, this, string.Empty, 0, autoSection, null, usesXyPanner,
                                        createIndividualLeg: usesIndividualLegPanner, createBalance: usesBalancePanner,
                                        pannerUsesAutoWidthDepthHeight: pannerUsesAutoWidthDepthHeight);
        }
    }
}
