/*
 * Builds one eight-strip board of an Evratix tile. The constructor reserves 16 switches, 8
 * encoders, no RGB LEDs and 8 faders on the tile, then registers controls. These are two
 * footswitch controls and, for each strip, an encoder switch, position and touch, a fader touch
 * and position, and a backstop when that option is set. Each control gets its input through lookup
 * helpers that turn an element and strip index into a board-local index, which the base class
 * shifts by this board's offset into the tile-wide chain. The footswitch wrappers built in the
 * constructor are initialised again on tile connection.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using SCReg = PRIRORA.NetworkTypes.AssignerRegularity;

namespace PRIRORA.DravaTra
{
    public sealed class EncoderBoard : EvratixSubTile
    {
        /// <summary>
        /// Fixed identifier for this board type; LeftBoard uses 0x04.
        /// </summary>
        public const int SubTileId = 0x01;

        /// <summary>
        /// The base constructor runs first, so the tile reference and the offsets are already set
        /// before any Get*Chain lookup made below.
        /// </summary>
        public EncoderBoard(EvratixTile device,
                            int nucleusXRegular,
                            int switchOffset,
                            int ledOffset,
                            int encoderOffset,
                            int faderOffset,
							AddSwitchesFunc addSwitches,
							AddEncodersFunc addEncoders)
            : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
			// The counts come from the overrides below: switches and encoders are reserved through
			// callbacks from the caller, while LEDs and faders are added directly on the tile.
			addSwitches(NumSwitches);
			addEncoders(NumEncoders);
			device.AddRgbLeds(NumRgbLeds);
	        device.AddFaders(NumFaders);
			// Must run before MakeControls, which hands m_footswitchAInput and m_footswitchBInput
			// to the footswitch controls; if built later, those fields would still be null there.
			MakeFootswitchWrappers();
            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }
		/// <summary>
		/// One encoder and one fader per strip. The sixteen switch slots hold the two footswitches
		/// at local indices 0 and 1 and the eight encoder push switches at 8 to 15.
		/// </summary>
		public override int NumEncoders => 8;
		public override int NumSwitches => 16;
	    public override int NumRgbLeds => 0;
        public override int NumFaders => 8;
        /// <summary>
        /// Asks for switch states to be sent when the tile initialises; the base default is false.
        /// </summary>
        internal override bool RequiresSwitchStatesSentOnInit => true; 
	    /// <summary>
	    /// Only Encoder uses a strip index; GetSwitchIndex maps the two footswitches to fixed
	    /// indices.
	    /// </summary>
	    enum Element
        {
            FootSwitchA,
            FootSwitchB,
            Encoder,
        }

	    /// <summary>
	    /// One static law builder, shared by every instance and by each strip's fader position
	    /// control.
	    /// </summary>
	    static readonly LawBuilder.BuildLawIfCompatibleDelegate s_uf8FaderLawBuilder = Uf8FaderGainLaw.BuildLawIfCompatible;
		
		/// <summary>
		/// Kept so that PeformSubTileSpecificInit initialises the same objects that the footswitch
		/// controls read from.
		/// </summary>
		FootswitchInput m_footswitchAInput;
        FootswitchInput m_footswitchBInput;
		
		void MakeFootswitchWrappers()
		{
		    // Foot switch is wrapped in a type that knows how to split the footswitch report into its two elements
            m_footswitchAInput = new FootswitchInput(GetSwitch(Element.FootSwitchA, 0), "FootswitchA");
            m_footswitchBInput = new FootswitchInput(GetSwitch(Element.FootSwitchB, 0), "FootswitchB");
		}

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // Footswitch (x2)
	        device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
												deviceMgr: device,
                                                controlName: "Evratix.EncoderTile.FootSwitchA",
                                                regularity: SCReg.BE_GENERIC,
                                                nucleusXRegular: nucleusXRegular,
                                                nucleusYRegular: 0,
                                                input: m_footswitchAInput,
                                                led: null));
			// Both footswitches sit at the board's own nucleusXRegular with Y 0; they differ only
			// in name and input.
			device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
												deviceMgr: device,
                                                controlName: "Evratix.EncoderTile.FootSwitchB",
                                                regularity: SCReg.BE_GENERIC,
                                                nucleusXRegular: nucleusXRegular,
                                                nucleusYRegular: 0,
                                                input: m_footswitchBInput,
                                                led: null));

            // Strip (x8)
            for (int i = 0; i < NumEncoders; i++)
            {
                // Turns strip i into a global strip regular, e.g. strip 3 on the tile one above
                // the minimum X regular gives 8 + 3 = 11 plus the per-tile strip minimum. The
                // input lookups below take the raw i, not this value.
                int stripRegular = GetStripRegular(i, nucleusXRegular);

                // Encoder Switch
                var encoderSwitch = new PressModesAssignerControlCreator(
											deviceMgr: device,
                                            controlName: "Evratix.EncoderTile.Strip.Encoder.Switch",
                                            regularity: SCReg.PFL1,
                                            nucleusXRegular: stripRegular,
                                            nucleusYRegular: 0,
                                            input: GetSwitch(Element.Encoder, i),
                                            led: null);
                device.AddPressModesAssignerControlCreator(encoderSwitch);

                // Encoder Position
                var encoderDelta = new EncoderPositionAssignerControl(
                                            controlName: "Evratix.EncoderTile.Strip.Encoder.Position",
                                            regularity: SCReg.PFL1,
                                            nucleusXRegular: stripRegular,
                                            nucleusYRegular: 0,
                                            input: GetEncoderDelta(i),
                                            led: null,
                                            legends: null,
                                            displayers: null,
                                            hideLegendsForUnset: false
                                            ,enableFineAdjustLongPress: false,
                                            enableTileFineAdjust: false,
                                            enableDirectionalIndicators: true);
                // Besides being a control, the position control is stored on the tile for its
                // fine-adjust handling.
                device.AddControl(encoderDelta);
                StoreForTileFineAdjust(encoderDelta);

                // Encoder Touch
                var encoderTouch = new EncoderTouchAssignerControl(
                                            controlName: "Evratix.EncoderTile.Strip.Encoder.Touch",
                                            regularity: SCReg.PFL1,
                                            nucleusXRegular: stripRegular,
                                            nucleusYRegular: 0,
                                            input: GetEncoderTouch(i),
                                            relatedEncoder: encoderDelta);
                // Must come after encoderDelta, because the touch control is linked to that
                // position control through relatedEncoder.
                device.AddControl(encoderTouch);

                // Fader Touch
                device.AddControl(new FaderTouchAssignerControl(
                                            controlName: "Evratix.EncoderTile.Strip.Fader.Touch",
                                            regularity: SCReg.PFL1,
                                            nucleusXRegular: stripRegular,
                                            nucleusYRegular: 0,
                                            input: GetFaderTouch(i)));

                // Fader Position
                device.AddControl(new FaderPositionAssignerControl(
                                            controlName: "Evratix.EncoderTile.Strip.Fader.Position",
                                            regularity: SCReg.PFL1,
                                            nucleusXRegular: stripRegular,
                                            nucleusYRegular: 0,
                                            faderController: GetFaderController(i),
                                            leds: null,
                                            legends: null,
			                                displayers: null,
                                            lawBuilder: s_uf8FaderLawBuilder));

                // Fader Backstop
                if (Options.Options.HasBackstopPfl)
                {
                    // Added only when the backstop option is on; without it each strip gets one
                    // control fewer.
                    device.AddControl(new FaderBackstopAssignerControl(
                                            controlName: "Evratix.EncoderTile.Strip.Fader.Backstop",
                                            regularity: SCReg.PFL1,
                                            nucleusXRegular: stripRegular,
                                            nucleusYRegular: 0,
                                            input: GetFaderBackstop(i)));
                }
            }
        }

        /// <summary>
        /// Registers into the process-wide TestMode singleton: two footswitch push tests at the
        /// board's X regular, then an encoder test and a fader test per strip. Names repeat across
        /// strips, so only the strip regular tells them apart.
        /// </summary>
        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            // Test Mode
            TestMode testMode = Singleton<TestMode>.Instance;

            testMode.AddFunction(new TestPushSwitchFunction(
								controlName: "Evratix.EncoderTile.TestPushSwitchFunction.FootSwitchA",
                                regularity: SCReg.BE_GENERIC,
                                nucleusXRegular: nucleusXRegular,
                                nucleusYRegular: 0));
            testMode.AddFunction(new TestPushSwitchFunction(
								controlName: "Evratix.EncoderTile.TestPushSwitchFunction.FootSwitchB",
                                regularity: SCReg.BE_GENERIC,
                                nucleusXRegular: nucleusXRegular,
                                nucleusYRegular: 0));

            for (int i = 0; i < NumEncoders; i++)
            {
                int stripRegular = GetStripRegular(i, nucleusXRegular);

                testMode.AddFunction(new TestEncoderAndFlagFunction(
                                    controlName: "Evratix.EncoderTile.Strip.TestEncoderFunction",
                                    regularity: SCReg.PFL1,
                                    nucleusXRegular: stripRegular,
                                    nucleusYRegular: 0));

                // No meters are attached to the fader test.
                testMode.AddFunction(new TestFaderAndMetersFunction(
                                    controlName: "Evratix.EncoderTile.Strip.TestFaderFunction",
                                    regularity: SCReg.PFL1,
                                    nucleusXRegular: stripRegular,
                                    nucleusYRegular: 0,
                                    meters: null,
                                    supportsConcurrentPrimaryControlAccess: true));
            }
        }

        /// <summary>
        /// stripRegular here is the strip index 0 to 7, not a GetStripRegular value; footswitch
        /// callers leave it at 0. Example: Encoder on strip 2 gives local index 10, and the base
        /// then adds the switch offset.
        /// </summary>
        TileInput GetSwitch(Element element, int stripRegular=0)
        {
            int switchindex = GetSwitchIndex(element, stripRegular);
            return GetSwitchChain(switchindex);
        }

         /// <summary>
         /// For encoders and faders the local index equals the strip index; the base adds
         /// m_encoderOffset or m_faderOffset, so with an encoder offset of 8, strip 3 reads chain
         /// entry 11.
         /// </summary>
         TileInput GetEncoderDelta(int stripRegular)
        {
            int encoderIndex = GetEncoderIndex(stripRegular);
            return GetEncoderDeltaChain(encoderIndex);
        }

         TileInput GetEncoderTouch(int stripRegular)
        {
            int encoderIndex = GetEncoderIndex(stripRegular);
            return GetEncoderTouchChain(encoderIndex);
        }

         TileInput GetFaderTouch(int stripRegular)
        {
            int faderIndex = GetFaderIndex(stripRegular);
            return GetFaderTouchChain(faderIndex);
        }

         FaderController GetFaderController(int stripRegular)
        {
            int faderIndex = GetFaderIndex(stripRegular);
            return GetFaderControllerChain(faderIndex);
        }

        TileInput GetFaderBackstop(int stripRegular)
        {
            int faderIndex = GetFaderIndex(stripRegular);
            return GetFaderBackstopChain(faderIndex);
        }

        /// <summary>
        /// Asserts 0 &lt;= stripRegular &lt; 8 even for the footswitches, which ignore it; an
        /// Element outside the three cases throws ArgumentOutOfRangeException.
        /// </summary>
        int GetSwitchIndex(Element element, int stripRegular=0)
        {
            PriroraAssert.Assert(stripRegular >= 0 && stripRegular < NumEncoders, "Invalid strip regular when getting switch index");
            switch (element)
            {
                case Element.FootSwitchA:
                    return 0;
                case Element.FootSwitchB:
                    return 1;
                case Element.Encoder:
                    // Encoder push switches start at local index 8, so strip 7 maps to 15, the
                    // last of the 16 slots.
                    return 8 + stripRegular;
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

	    /// <summary>
	    /// Only the lower bound is checked; callers in this class pass loop indices below
	    /// NumEncoders.
	    /// </summary>
	    int GetEncoderIndex(int index)
	    {
		    PriroraAssert.Assert(index >= 0, "Invalid Encoder index");
		    return index;
	    }
	    int GetFaderIndex(int index)
	    {
		    PriroraAssert.Assert(index >= 0, "Invalid Fader index");
		    return index;
	    }

        /// <summary>
        /// Depends on the constructor having created both footswitch wrappers.
        /// </summary>
        internal override void PeformSubTileSpecificInit()
        {
            m_footswitchAInput.InitOnTileConnection();
            m_footswitchBInput.InitOnTileConnection();
        }
  
		
    }
}
