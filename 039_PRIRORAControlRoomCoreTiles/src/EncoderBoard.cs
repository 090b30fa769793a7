/*
 * Builds the controls for an eight-strip board where each strip has a push encoder and a
 * touch-sensitive fader, and the board also has two footswitches. The constructor registers the
 * board's counts and wraps the two footswitch inputs first, because MakeControls hands those
 * wrappers to the footswitch controls. MakeControls then creates board-wide controls for the
 * footswitches, and for each strip an encoder switch, encoder position, encoder touch, fader touch
 * and fader position control. A fader backstop control is added only when the options allow it.
 * PeformSubTileSpecificInit later resets the footswitch wrappers when the tile connects.
 */
using JetBrains.Annotations;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DravaTra;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.ControlRoomCore.Tiles
{
    /// <summary>
    /// Object representing the user interface of a tile's display/knob subtile
    /// </summary>
    [UsedImplicitly]
    public sealed class EncoderBoard : EvratixSubTile
    {
        #region Enums

        /// <summary>
        /// The two footswitches are board-wide, with one of each. Encoder is the push switch on
        /// each strip's encoder and is paired with a strip number.
        /// </summary>
        private enum Element { FootSwitchA, FootSwitchB, Encoder }

        #endregion // Enums

        public const int SubTileId = 1;

        public override int NumEncoders => 8; // 1 per strip
        public override int NumSwitches => 16; // 2 Footswitch + 1 Encoder switch per strip
        public override int NumRgbLeds => 0;
        public override int NumFaders => 8; // 1 per strip
        /// <summary>
        /// Overridden to true here. DisplayBoard and LeftBoard in this same namespace do not
        /// override it.
        /// </summary>
        public override bool RequiresSwitchStatesSentOnInit => true;

        /// <summary>
        /// Both wrappers are created in the constructor before MakeControls, passed as the
        /// footswitch controls' inputs, and initialised again in PeformSubTileSpecificInit.
        /// </summary>
        private FootswitchInput m_footswitchAInput;
        private FootswitchInput m_footswitchBInput;

        /// <summary>
        /// A single static delegate shared by every instance. It is offered as the preferred law
        /// builder to each strip's fader position control.
        /// </summary>
        static readonly LawBuilder.BuildLawIfCompatibleDelegate s_uf8FaderLawBuilder = Uf8FaderGainLaw.BuildLawIfCompatible;

        [UsedImplicitly]
        public EncoderBoard(EvratixTile device, int nucleusXRegular, int switchOffset, int ledOffset, int encoderOffset, int faderOffset, AddSwitchesFunc addSwitches,
                            AddEncodersFunc addEncoders, AddFadersFunc addFaders, AddRgbledsFunc addRgbLeds)
                : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            // From the overrides, this registers 16 switches, 8 encoders, 8 faders and no RGB
            // LEDs.
            addSwitches(NumSwitches);
            addEncoders(NumEncoders);
            addRgbLeds(NumRgbLeds);
            addFaders(NumFaders);

            // Must run before MakeControls. Otherwise the footswitch control creators would
            // receive null inputs.
            MakeFootswitchWrappers();
            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }

        #region Control Creation

        private void MakeFootswitchWrappers()
        {
            m_footswitchAInput = new FootswitchInput(GetSwitch(Element.FootSwitchA), "FootswitchA");
            m_footswitchBInput = new FootswitchInput(GetSwitch(Element.FootSwitchB), "FootswitchB");
        }

        /// <summary>
        /// The footswitches use Assigner regularity keyed on the tile's own regular, giving one
        /// control per board rather than one per strip. Neither has an LED.
        /// </summary>
        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // Footswitches
            device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                           device, "Logitonix.EncoderTile.FootSwitchA", AssignerRegularity.Assigner,
                                                           nucleusXRegular, 0,
                                                           m_footswitchAInput,
                                                           null,
                                                           PressModesAssignerControlCreator.Modes.Momentary,
                                                           LedAssignerOutputHandler.Flags.None));
            device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                           device, "Logitonix.EncoderTile.FootSwitchB", AssignerRegularity.Assigner,
                                                           nucleusXRegular, 0,
                                                           m_footswitchBInput,
                                                           null,
                                                           PressModesAssignerControlCreator.Modes.Momentary,
                                                           LedAssignerOutputHandler.Flags.None));

            // Individual Strip
            for (var encoder = 0; encoder < NumEncoders; encoder++)
            {
                // The loop counter is the strip number, 0 to 7. It selects the hardware input and
                // gives the strip regular shared by all of this strip's controls.
                var stripRegular = GetStripRegular(encoder, nucleusXRegular);

                // Encoder Input Switch and Control
                var encoderControl = new PressModesAssignerControlCreator(
                        device, "Logitonix.EncoderTile.Strip.Encoder.Switch", AssignerRegularity.PerTileStripRegularity,
                        stripRegular, 0,
                        GetSwitch(Element.Encoder, encoder),
                        null,
                        PressModesAssignerControlCreator.Modes.Momentary,
                        LedAssignerOutputHandler.Flags.None);
                device.AddPressModesAssignerControlCreator(encoderControl);

                // Encoder Position Control
                var encoderPositionControl = new EncoderPositionAssignerControl(
                        "Logitonix.EncoderTile.Strip.Encoder.Position", AssignerRegularity.PerTileStripRegularity,
                        stripRegular, 0,
                        GetEncoderDelta(encoder),
                        null);
                // The same position control is stored for fine adjustment and then handed to the
                // encoder touch control below, so touch and position act on one instance.
                device.AddControl(encoderPositionControl);
                StoreForTileFineAdjust(encoderPositionControl);

                // Touch controls
                device.AddControl(new EncoderTouchAssignerControl(
                                                               "Logitonix.EncoderTile.Strip.Encoder.Touch", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetEncoderTouch(encoder), encoderPositionControl));
                // After fader touch comes the fader position control, which uses the shared law
                // builder and has no LEDs or displayers. A backstop control is added per strip
                // only when Options.HasBackstopPfl is set.
                device.AddControl(new FaderTouchAssignerControl(
                                                               "Logitonix.EncoderTile.Strip.Fader.Touch", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetFaderTouch(encoder)));

                // Continuous Fader
                device.AddControl(new FaderPositionAssignerControl(
                                                               "Logitonix.EncoderTile.Strip.Fader.Position", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetFaderController(encoder),
                                                               tileLeds: null,
                                                               displayers: null,
                                                               preferredLawBuilder: s_uf8FaderLawBuilder));

                // Fader Backstop Switch
                if (global::Options.Options.HasBackstopPfl)
                {
                    // Note this only exists on console (old Stage 16) options
                    // Would be better to detect if the controller supports it, but probably override in LGXE anyway.
                    device.AddControl(new FaderBackstopAssignerControl("Logitonix.EncoderTile.Strip.Fader.Backstop", AssignerRegularity.PerTileStripRegularity,
                                                                       stripRegular, 0,
                                                                       GetFaderBackstop(encoder)));
                }
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            // Adds one push-switch test for each footswitch, then an encoder test and a fader test
            // for each of the 8 strips.
            var testMode = Singleton<TestMode>.Instance;

            // Footswitches
            testMode.AddFunction(new TestPushSwitchFunction("Logitonix.EncoderTile.TestPushSwitchFunction.FootSwitchA", AssignerRegularity.Assigner, nucleusXRegular));
            testMode.AddFunction(new TestPushSwitchFunction("Logitonix.EncoderTile.TestPushSwitchFunction.FootSwitchB", AssignerRegularity.Assigner, nucleusXRegular));

            for (var strip = 0; strip < NumEncoders; strip++)
            {
                var stripRegular = GetStripRegular(strip, nucleusXRegular);
                testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.EncoderTile.Strip.TestEncoderFunction", AssignerRegularity.PerTileStripRegularity, stripRegular));
                testMode.AddFunction(new TestFaderAndMetersFunction("Logitonix.EncoderTile.Strip.TestFaderFunction", AssignerRegularity.PerTileStripRegularity, stripRegular));
            }
        }

        #endregion // Control Creation

        #region Element Getters

        /// <summary>
        /// The footswitches use the default strip of 0, which passes the range check in
        /// GetSwitchIndex and is ignored for them.
        /// </summary>
        private TileInput GetSwitch(Element element, int stripRegular = 0)
        {
            var switchIndex = GetSwitchIndex(element, stripRegular);
            return GetSwitchChain(switchIndex);
        }

        /// <summary>
        /// Each strip-based getter, including those below, turns the strip into an index and asks
        /// the base class for the matching chain. Encoder and fader indices equal the strip number.
        /// </summary>
        private TileInput GetEncoderDelta(int stripRegular)
        {
            var encoderIndex = GetEncoderIndex(stripRegular);
            return GetEncoderDeltaChain(encoderIndex);
        }

        private TileInput GetEncoderTouch(int stripRegular)
        {
            var encoderIndex = GetEncoderIndex(stripRegular);
            return GetEncoderTouchChain(encoderIndex);
        }

        private TileInput GetFaderTouch(int stripRegular)
        {
            var faderIndex = GetFaderIndex(stripRegular);
            return GetFaderTouchChain(faderIndex);
        }

        private FaderController GetFaderController(int stripRegular)
        {
            var faderIndex = GetFaderIndex(stripRegular);
            return GetFaderControllerChain(faderIndex);
        }

        private TileInput GetFaderBackstop(int stripRegular)
        {
            var faderIndex = GetFaderIndex(stripRegular);
            return GetFaderBackstopChain(faderIndex);
        }

        private int GetSwitchIndex(Element element, int stripRegular = 0)
        {
            // The strip must be in the range 0 to 7. Even footswitch lookups go through this
            // check, with their default 0.
            PriroraAssert.Assert((stripRegular >= 0) && (stripRegular < NumEncoders), "Invalid strip regular when getting switch index");

            switch (element)
            {
                case Element.FootSwitchA:
                    return 0;

                case Element.FootSwitchB:
                    return 1;

                case Element.Encoder:
                    // When NumDigits is 8, encoder switches take indices 8 to 15. Together with
                    // footswitches 0 and 1, these fall inside the 16 registered switches.
                    return NumDigits + stripRegular;

                default:
                    // An unknown element throws here. DisplayBoard's version asserts and returns 0
                    // instead.
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        private int GetEncoderIndex(int index)
        {
            // Only negative indices are rejected, and the index is returned unchanged. There is no
            // upper-bound check here.
            PriroraAssert.Assert(index >= 0, "Invalid Encoder index");
            return index;
        }

        private int GetFaderIndex(int index)
        {
            PriroraAssert.Assert(index >= 0, "Invalid Fader index");
            return index;
        }

        #endregion // Element Getters

        /// <summary>
        /// Relies on the constructor having created both wrappers. It resets each footswitch
        /// wrapper for a newly connected tile.
        /// </summary>
        public override void PeformSubTileSpecificInit()
        {
            m_footswitchAInput.InitOnTileConnection();
            m_footswitchBInput.InitOnTileConnection();
        }
    }
}
