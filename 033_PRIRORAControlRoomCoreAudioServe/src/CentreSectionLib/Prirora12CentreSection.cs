/*
 * A Prirora12 centre section with its own early-access wrapper and a misc processing block. During
 * early init that block receives the loopback source and I/O mode functions. After path init it
 * calls BuildUserKeyProcessingBlock.
 */
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AudioServer.Common.CentreSectionLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;

internal partial class Prirora12CentreSection : CentreSection
{
    private readonly MiscCentreSectionProcessingBlock m_miscCentreSectionProcessingBlock;

    public Prirora12CentreSection(AssignerRegularity regularity, int regular) : base(regularity, regular)
    {
        m_miscCentreSectionProcessingBlock = new MiscCentreSectionProcessingBlock(regularity, regular);
    }

    protected override CentreSection.EarlyAccessWrapper CreateEarlyAccessWrapper()
    {
        return new Prirora12EarlyAccessWrapper(this);
    }

    protected override void EarlyInit()
    {
        // Base early init runs first; both functions are then stored in the misc block, each at
        // index 0.
        base.EarlyInit();
        m_miscCentreSectionProcessingBlock.StoreFunction(new LoopbackSourceFunction("LoopbackSource", Regularity, Regular, 0));
        m_miscCentreSectionProcessingBlock.StoreFunction(new IOModeFunction("IOMode", Regularity, Regular, 0));
        DigitalAudioParamProcessingBlock digitalAudioParamProcessingBlock = new DigitalAudioParamProcessingBlock(Regularity, Regular);
    }

    protected override void PostPathInit()
    {
        // BuildUserKeyProcessingBlock runs only after the base path init has completed.
        base.PostPathInit();
        BuildUserKeyProcessingBlock();
    }

    /// <summary>
    /// The wrapper returned by CreateEarlyAccessWrapper; it adds only a typed view of the wrapped
    /// section, which is null if the section is not a Prirora12CentreSection.
    /// </summary>
    public class Prirora12EarlyAccessWrapper : CentreSection.EarlyAccessWrapper
    {
        private Prirora12CentreSection WrappedPrirora12CentreSection => WrappedCentreSection as Prirora12CentreSection;

        public Prirora12EarlyAccessWrapper(Prirora12CentreSection centreSection)
            : base(centreSection)
        {
        }
    }
}
