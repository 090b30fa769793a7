/*
 * Abstract base for the boards that make up an Evratix tile. Each instance stores the tile and
 * four offsets that say where its switches, LEDs, encoders and faders start in the tile's shared
 * chains. Derived boards work out local indices, and the Get*Chain helpers add the matching offset
 * before asking the tile for the input, LED or fader controller. Derived constructors declare
 * their counts and build controls and test functions, and they may override Resend,
 * PeformSubTileSpecificInit and RequiresSwitchStatesSentOnInit.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using SCReg = PRIRORA.NetworkTypes.AssignerRegularity;

namespace PRIRORA.DravaTra
{
    public abstract class EvratixSubTile
    {
        /// <summary>
        /// Start of this board's block in each tile-wide chain, fixed at construction. Encoder
        /// touch and delta share m_encoderOffset; fader touch, controller and backstop share
        /// m_faderOffset.
        /// </summary>
        readonly int m_switchOffset;
        readonly int m_ledOffset;
        readonly int m_encoderOffset;
        readonly int m_faderOffset;

        protected EvratixSubTile(EvratixTile device, int switchOffset, int ledOffset, int encoderOffset, int faderOffset)
        {
            PriroraAssert.Assert(device != null, "Received null for EvratixTile when constructing Encoder subtile.");
            m_evratixTile = device;
            m_switchOffset = switchOffset;
            m_ledOffset = ledOffset;
            m_encoderOffset = encoderOffset;
            m_faderOffset = faderOffset;
        }

        /// <summary>
        /// The number of strips on a tile.
        /// </summary>
        public const int NumDigits = 8;

        public abstract int NumSwitches { get; }
        public abstract int NumRgbLeds { get; }
        public abstract int NumEncoders { get; }
        public abstract int NumFaders { get; }

        protected abstract void MakeControls(EvratixTile device, int nucleusXRegular);
        protected abstract void MakeTestFunctions(EvratixTile device, int nucleusXRegular);

        protected EvratixTile m_evratixTile { get; }

        protected void StoreForTileFineAdjust(ISupportsFineAdjust fineAdjustable)
        {
            m_evratixTile.StoreForTileFineAdjust(fineAdjustable);
        }

        /// <summary>
        /// Eight strips per tile: the tile's distance from the lowest NucleusXTile value times 8,
        /// plus the strip index, shifted by the lowest per-tile strip regular. A tile distance of 2
        /// and strip 5 give 21 plus that minimum.
        /// </summary>
        protected int GetStripRegular(int stripIndex, int nucleusXRegular)
        {
            PriroraAssert.Assert(stripIndex >= 0);
            PriroraAssert.Assert(stripIndex < 8);
            return (nucleusXRegular - AssignerRegularityHelper.Min(SCReg.NucleusXTile)) * 8 + stripIndex + AssignerRegularityHelper.Min(SCReg.PerTileStripRegularity);
        }

        protected TileInput GetSwitchChain(int switchindex)
        {
            // Example: a switchOffset of 16 and local index 3 read chain entry 19.
            int switchChainIndex = m_switchOffset + switchindex;
            return m_evratixTile.SwitchAtIndex(switchChainIndex);
        }

        protected RgbLed GetLedChain(int ledIndex)
        {
            int ledChainIndex = m_ledOffset + ledIndex;
            return m_evratixTile.LedAtIndex(ledChainIndex);
        }

        protected TileInput GetEncoderTouchChain(int encoderIndex)
        {
            int encoderTouchChainIndex = m_encoderOffset + encoderIndex;
            return m_evratixTile.EncoderTouchAtIndex(encoderTouchChainIndex);
        }

        protected TileInput GetEncoderDeltaChain(int encoderIndex)
        {
            int encoderChainIndex = m_encoderOffset + encoderIndex;
            return m_evratixTile.EncoderDeltaAtIndex(encoderChainIndex);
        }

        protected TileInput GetFaderTouchChain(int faderIndex)
        {
            int faderTouchChainIndex = m_faderOffset + faderIndex;
            return m_evratixTile.GetFaderTouchAtIndex(faderTouchChainIndex);
        }

        protected FaderController GetFaderControllerChain(int faderIndex)
        {
            int faderControllerChainIndex = m_faderOffset + faderIndex;
            return m_evratixTile.FaderControllerAtIndex(faderControllerChainIndex);
        }

        protected TileInput GetFaderBackstopChain(int faderIndex)
        {
            int faderBackstopChainIndex = m_faderOffset + faderIndex;
            return m_evratixTile.FaderBackstopAtIndex(faderBackstopChainIndex);
        }

        public virtual void Resend()
        {
            // Do nothing by default. Required for subtile implementations requiring a per-subtile resend function.
        }

        public virtual void PeformSubTileSpecificInit()
        {
            // No-op by default; can be overridden by derived classes that need initialisation on tile connection
        }

        public virtual bool RequiresSwitchStatesSentOnInit => false;
		
        /// <summary>
        /// Supplied by the board's creator so each board reserves its own switch and encoder counts
        /// from its constructor.
        /// </summary>
        public delegate void AddEncodersFunc(int numEncoders); 
		public delegate void AddSwitchesFunc(int numSwitches); 
    }
}
