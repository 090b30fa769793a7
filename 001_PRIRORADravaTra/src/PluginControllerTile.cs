/*
 * Builds and drives one plugin-controller tile. The constructor adds a screen, 32 push switches,
 * 30 encoders, 416 single-colour LEDs and one analogue meter through the base class, then wires
 * them into assignable controls, value display functions, an analogue-meter calibrator and
 * test-mode functions. Static tables near the end map each Uc1Switch, Uc1Encoder, Uc1Led and
 * Uc1Meter member to switch, encoder-delta and LED indexes, and the private Get helpers turn those
 * indexes into the objects the base class created. The order of construction matters: hardware
 * first, then the three-digit segmented display from LEDs 0 to 23, then the value display
 * functions before the encoder controls that take them. Later the tile forces its meter LEDs to
 * full brightness, sends a global LED intensity command, resends the screen after a base resend,
 * names the firmware file for its single module and disposes its screen and value functions once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.DeviceManagement.IO.Display;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.SegmentedDisplay;
using PRIRORA.LogitonixDisplay.DisplayControls;
using PRIRORA.DravaTra.Extensions;
using PRIRORA.DravaTra.Helpers;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.TelviLor.AssignerControls;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.TempestSerialProtocol.Configuration;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.UtilsLib.Sequence;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// Every control and function this class makes is given PluginControllerRegular and this
    /// instance's TileRegular, and each new instance takes the next TileRegular from the static
    /// counter s_tileRegular.
    /// </summary>
    public class PluginControllerTile : LogitonixTile, IHibernates
    {
    
        // Type identifier for the Tile this class represents.
        public const ushort TypeId = 0xCC1F;

        /// <summary>
        /// These counts size the element lists that the base class fills in the constructor, and
        /// every lookup table below must stay inside them. The highest encoder-delta index is 29
        /// for 30 encoders, the highest switch index is 31 for 32 switches, and the highest LED
        /// index, 415 for the Routing switch LED, is the last of 416 LEDs.
        /// </summary>
        private const int NumAnalogueMeters = 1;
        private const int NumDisplays = 1;
        private const int NumEncoders = 30;
        private const int NumSwitches = 32;
        private const int NumMonoLeds = 416;

        /// <summary>
        /// This brightness is handed to each of the three SegmentedDigit objects built in
        /// MakeSevenSegmentDigit. The literal is a float widened to double, which is exact for 35.
        /// </summary>
        private const double SegmentedDigitDisplayBrightnessPercentage = 35.0f;

        // LED Ring backlight dim factors
        private const double ZeroGainLedRingDimFactor = 0.2;
        /// <summary>
        /// Both 0.2 factors go to the LedDrivenLedDimmer objects that MakeEncoderControls registers
        /// on the encoder rings. FilterOut is used for the filter and EQ sections. SectionOut is
        /// used for input, output, bus compressor and channel dynamics.
        /// </summary>
        private const double FilterOutLedRingDimFactor = 0.2;
        private const double SectionOutLedRingDimFactor = 0.2;

        /// <summary>
        /// This is the factor for the single dimmer registered on the analogue meter's backlight in
        /// MakeMeterControls.
        /// </summary>
        private const double SectionOutAnalogueMeterDimFactor = 0.2;

        /// <summary>
        /// This command number is passed to TxMessage.Allocate by SetSurfaceIntensityPercentages,
        /// and the message then carries one ushort intensity.
        /// </summary>
        private const byte ConfigureTileMonoGlobalIntensityCommand = 20;

        /// <summary>
        /// The red, green and blue scaling factors go unchanged to the base constructor. Each step
        /// below relies on the ones before it. The segmented display indexes m_monoLeds directly,
        /// the controls look up the switches, encoder deltas, LEDs and analogue meter added here,
        /// and the channel encoder control takes m_segmentedDisplay, so calling MakeControls before
        /// MakeSevenSegmentDisplay would hand that control null.
        /// </summary>
        public PluginControllerTile(int tileId, PriroraDeviceManager tileManager,
            double defaultRedScalingFactor = 1, double defaultGreenScalingFactor = 1, double defaultBlueScalingFactor = 1)
            : base(tileId, TileType.PluginController, tileManager,
                defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
        {
            // The post-increment gives the first tile
            // AssignerRegularityHelper.Min(PluginControllerRegular) and moves the counter on by
            // one for the next tile. Nothing in this class lowers the counter when a tile is
            // disposed, so a regular is not handed out twice.
            TileRegular = s_tileRegular++;

            // This confirms that IsRegularValid accepts the regular just taken for
            // PluginControllerRegular before any control or function is keyed with it.
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(PluginControllerRegular, TileRegular));

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                $"Creating PluginControllerTile with id {tileId}");

            // One screen is added, sized 160 x 128. QuanoViaAtIndex(0) in
            // MakeDisplayControlsAndFunctions depends on this call having run first.
            AddQuanoVia(NumDisplays, 160, 128);

            AddSwitches(NumSwitches);

            AddEncoders(NumEncoders);

            AddMonoLeds(NumMonoLeds);

            AddAnalogueMeters(NumAnalogueMeters);

            // This must follow AddMonoLeds, because the three digits are built straight from
            // m_monoLeds[0] to m_monoLeds[23] with no bounds check.
            MakeSevenSegmentDisplay();

            // This needs every element added above, plus m_segmentedDisplay, which the channel
            // encoder control uses as its LED display.
            MakeControls();

            // The calibrator needs the analogue meter at index 0, which AddAnalogueMeters created
            // above.
            MakeFunctions();

            // Test functions go to the shared TestMode singleton and use the same regularity,
            // regular and index 0 as the live controls.
            MakeTestFunctions();
        }

        /// <summary>
        /// The segmented display is held in a field and inside the channel encoder control, and it
        /// is never passed to AddControl here. It receives the flag first, and then the base class
        /// handles the rest of the tile.
        /// </summary>
        public override void EnableTestMode(bool enable)
        {
            m_segmentedDisplay.SetTestMode(enable);
            base.EnableTestMode(enable);
        }

        private void MakeControls()
        {
            // This runs first because it creates the three ValueDisplayTextFunction fields that
            // MakeEncoderControls passes to most encoders. Swapping the two calls would give those
            // encoders null legend-or-value displays.
            MakeDisplayControlsAndFunctions();
            MakeEncoderControls();
            MakeSwitchControls();
            MakeLedControls();
            MakeMeterControls();
            // The fine-adjust trigger is built last, after MakeEncoderControls has stored every
            // fine-adjust encoder through StoreForTileFineAdjust.
            MakeTileFineAdjustTriggerControl("Logitonix.Pic.FineAdjustTrigger", PluginControllerRegular, TileRegular);
        }

        /// <summary>
        /// A calibrator is created for analogue meter 0 with the six levels in
        /// s_analogueMeterCalibrationPointLevels, which run from 0 to -20 dB in 4 dB steps. The
        /// calibration-active function is then built for the same regularity and regular. The new
        /// calibrator object is not assigned to any field of this class.
        /// </summary>
        private void MakeFunctions()
        {
            new TileAnalogueMeterCalibrator(this, PluginControllerRegular, TileRegular, 0,
                s_analogueMeterCalibrationPointLevels);
            TileAnalogueMeterCalibrator.BuildCalibrationActiveFunction(PluginControllerRegular, TileRegular);
        }

        /// <summary>
        /// One test function is registered for each physical control. The 24 switches get 23
        /// TestPushSwitchFunction objects and one TestPushSwitchFunctionWithExtraLeds. The 30
        /// encoders get 29 TestEncoderAndFlagFunction objects and one TestFaderAndMetersFunction.
        /// The test names are strings separate from the live control names, so a control added
        /// elsewhere also needs its own entry here.
        /// </summary>
        private void MakeTestFunctions()
        {
            // The same singleton instance receives every AddFunction call below.
            var testModeInstance = Singleton<TestMode>.Instance;

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.HF.BellSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Eq.ESwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Eq.InSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.LF.BellSwitch",
                    PluginControllerRegular, TileRegular, 0));

            // The Bus in/out switch is the only switch tested with the extra-LED variant, which
            // takes an extra argument 1 after the usual index 0.
            testModeInstance.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds("Logitonix.Pic.TestPushSwitchFunction.Bus.InOutSwitch",
                    PluginControllerRegular, TileRegular, 0, 1));
            
            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.BackSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.ConfirmSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.RoutingSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.PresetsSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.ControlRoomSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.SearchSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.EncoderSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Compressor.FastAttackSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Compressor.PeakSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Compressor.DynamicsInSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.GateExp.ExpSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.GateExp.FastAttackSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Channel.PolarityInvertSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Channel.SCListenSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Channel.StripInSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.SoloClearSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.SoloSwitch",
                    PluginControllerRegular, TileRegular, 0));
                
            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.CutSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.FineSwitch",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LowPassEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HighPassEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HF.dBEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HF.KHzEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HMF.dBEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HMF.kHzEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HMF.QEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LMF.dBEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LMF.kHzEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LMF.QEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LF.dBEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LF.kHzEncoder",
                    PluginControllerRegular, TileRegular, 0));
                    
            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Input.dBEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Output.dBEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.ThresholdEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.MakeupEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.AttackEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.ReleaseEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.RatioEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.HighPassFilterEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.MixEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Compressor.RatioEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Compressor.ThresholdEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Compressor.ReleaseEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.RangeEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.ThresholdEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.ReleaseEncoder",
                    PluginControllerRegular, TileRegular, 0));

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.HoldEncoder",
                    PluginControllerRegular, TileRegular, 0));

            // The screen encoder test is the only TestFaderAndMetersFunction. It receives
            // s_testModeMeterSectionInfo, which groups the input pair, the output pair, comp and
            // gate as four entries.
            testModeInstance.AddFunction(
                new TestFaderAndMetersFunction("Logitonix.Pic.TestEncoderFunction.Screen.Encoder",
                    PluginControllerRegular, TileRegular, 0, s_testModeMeterSectionInfo));              

            testModeInstance.AddFunction(
                new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Screen.ChannelEncoder",
                    PluginControllerRegular, TileRegular, 0));       
        }

        /// <summary>
        /// This builds the analogue compressor meter and four meter controls that drive six
        /// SegmentedMeterMonoLed objects: the input and output stereo pairs, comp and gate. Each
        /// driver takes the segment levels of its MeterInfo and the LEDs listed for its meter in
        /// s_monoLedIndexesPerMeter. Both lists are 16 long for input and output and 5 long for
        /// comp and gate. Every driver is also added to m_monoLedMeters for
        /// PerformTileSpecificInit.
        /// </summary>
        private void MakeMeterControls()
        {
            // m_analogueMeters[0] exists only because the constructor called AddAnalogueMeters
            // with a count of 1 before MakeControls.
            var analogueCompMeterDriver = new AnalogueMeterDriver(m_analogueMeters[0], -20.0, 0.0, 0.0);

            var analogueCompMeterControl = new AnalogueCompMeterControl("Logitonix.Pic.Bus.AnalogueMeter",
                PluginControllerRegular, TileRegular, 0, analogueCompMeterDriver);
            AddControl(analogueCompMeterControl);
            // The backlight dimmer is registered after AddControl and uses
            // SectionOutAnalogueMeterDimFactor, which is 0.2.
            analogueCompMeterControl.BacklightControl.RegisterLedDimmer(
                new LedDrivenLedDimmer("Logitonix.Pic.BusCompBypassMeterDimmer",
                PluginControllerRegular, TileRegular, 0, SectionOutAnalogueMeterDimFactor));            

            // ----- Input Left Meter -----
            var meterMap = s_inputLeftMeter.Segments;

            // ToList copies the array from GetMonoLedArrayForMeter into a new list.
            // s_inputOutputSegments lists levels from -60 upward, and the LED table lists LEDs
            // 160, 162 and so on, bottom to top.
            var leds = GetMonoLedArrayForMeter(Uc1Meter.InputLeft).ToList();

            // The variables meterMap and leds are reused for each meter, so every driver is built
            // from the values assigned just above it.
            var leftInputMeterDriver = new SegmentedMeterMonoLed(meterMap, leds);

            // ----- Input Right Meter -----
            meterMap = s_inputRightMeter.Segments;

            leds = GetMonoLedArrayForMeter(Uc1Meter.InputRight).ToList();

            var rightInputMeterDriver = new SegmentedMeterMonoLed(meterMap, leds);

            // One control carries both channels. The MeterInfo array and the driver array are
            // given in the same left-then-right order.
            AddControl(
                new SignalMeterAssignerControl("Logitonix.Pic.Meter.Input.Signal", PluginControllerRegular, TileRegular,
                    0, new MeterInfo[] { s_inputLeftMeter, s_inputRightMeter },
                    new SegmentedMeterMonoLed[] { leftInputMeterDriver, rightInputMeterDriver }, true));

            // These drivers are stored so that PerformTileSpecificInit can set them to 100%
            // brightness later.
            m_monoLedMeters.Add(leftInputMeterDriver);
            m_monoLedMeters.Add(rightInputMeterDriver);

            // ----- Output Left Meter -----
            meterMap = s_outputLeftMeter.Segments;

            leds = GetMonoLedArrayForMeter(Uc1Meter.OutputLeft).ToList();

            SegmentedMeterMonoLed leftOutputMeterDriver = new SegmentedMeterMonoLed(meterMap, leds);

            // ----- Output Right Meter -----
            meterMap = s_outputRightMeter.Segments;

            leds = GetMonoLedArrayForMeter(Uc1Meter.OutputRight).ToList();

            SegmentedMeterMonoLed rightOutputMeterDriver = new SegmentedMeterMonoLed(meterMap, leds);

            AddControl(new SignalMeterAssignerControl("Logitonix.Pic.Meter.Output.Signal", PluginControllerRegular,
                TileRegular, 0, new MeterInfo[] { s_outputLeftMeter, s_outputRightMeter },
                new SegmentedMeterMonoLed[] { leftOutputMeterDriver, rightOutputMeterDriver }, true));

            m_monoLedMeters.Add(leftOutputMeterDriver);
            m_monoLedMeters.Add(rightOutputMeterDriver);

            // The comp meter uses s_channelDynamicsSegments, five levels from -20 to -3, for its
            // five LEDs, 352 down to 348.
            var compMeterMap = s_compMeter.Segments;

            leds = GetMonoLedArrayForMeter(Uc1Meter.Comp).ToList();

            // The comp and gate drivers get arguments the level meters do not: true, the nine
            // values in s_dynMeterIntermediateIntensities, null, and
            // s_channelDynamicsVirtualLastSegmentLevel, which is 0 here.
            SegmentedMeterMonoLed compMonoMeterDriver = new SegmentedMeterMonoLed(compMeterMap, leds, true,
                s_dynMeterIntermediateIntensities, null, s_channelDynamicsVirtualLastSegmentLevel);
            AddControl(
                new CompMeterAssignerControl("Logitonix.Pic.Meter.Comp.Signal", PluginControllerRegular, TileRegular, 0,
                    s_compMeter, compMonoMeterDriver));

            m_monoLedMeters.Add(compMonoMeterDriver);

            // The gate meter uses the same five levels as comp, on LEDs 357 down to 353.
            var gateMeterMap = s_gateMeter.Segments;

            leds = GetMonoLedArrayForMeter(Uc1Meter.Gate).ToList();

            SegmentedMeterMonoLed gateMonoMeterDriver = new SegmentedMeterMonoLed(gateMeterMap, leds, true,
                s_dynMeterIntermediateIntensities, null, s_channelDynamicsVirtualLastSegmentLevel);
            AddControl(new GateMeterAssignerControl("Logitonix.Pic.Meter.Gate.Signal", PluginControllerRegular,
                TileRegular, 0, s_gateMeter, gateMonoMeterDriver));

            // After this call m_monoLedMeters holds six drivers: input left and right, output left
            // and right, comp and gate.
            m_monoLedMeters.Add(gateMonoMeterDriver);
        }

        /// <summary>
        /// Three digits are built and joined in hundreds, tens, ones order. Each digit takes eight
        /// consecutive LEDs: hundreds 0 to 7, tens 8 to 15 and ones 16 to 23. The enum order
        /// OneUnit, TenUnit, HundredUnit is therefore not the array order.
        /// </summary>
        private void MakeSevenSegmentDisplay()
        {
            var digOne = MakeSevenSegmentDigit(Uc1SevenSegmentDisplay.HundredUnit);
            var digTwo = MakeSevenSegmentDigit(Uc1SevenSegmentDisplay.TenUnit);
            var digThree = MakeSevenSegmentDigit(Uc1SevenSegmentDisplay.OneUnit);
            var digits = new SegmentedDigit[]
            {
                digOne,
                digTwo,
                digThree
            };

            // The true argument is passed as given. The display is later handed to the channel
            // encoder control and switched by EnableTestMode.
            m_segmentedDisplay = new SegmentedDisplay(digits, true);
        }

        /// <summary>
        /// This creates the screen wrapper and three value display functions, and Dispose releases
        /// all four.
        /// </summary>
        private void MakeDisplayControlsAndFunctions()
        {
            // The screen display wraps display 0, which exists only because of the AddQuanoVia
            // call in the constructor.
            m_display = new PluginTileDisplay(this, QuanoViaAtIndex(0));

            // This first function is shared by every filter, EQ, input, output, compressor and
            // gate encoder, so those encoders feed one value display. The bus encoders use the
            // second function and the screen encoder the third. All three get index 0 and the
            // argument 3000.
            m_channelStripValueDisplayTextFunction = new ValueDisplayTextFunction(
                "Logitonix.Pic.Screen.Display.ChanStripValueDisplay", PluginControllerRegular, TileRegular, 0,
                3000);

            m_busCompValueDisplayTextFunction = new ValueDisplayTextFunction(
                "Logitonix.Pic.Screen.Display.BusCompValueDisplay", PluginControllerRegular, TileRegular, 0,
                3000);

            m_extendedFunctionsValueDisplayTextFunction = new ValueDisplayTextFunction(
                "Logitonix.Pic.Screen.Display.ExtendedFunctionsValueDisplay", PluginControllerRegular, TileRegular, 0,
                3000);
        }

        /// <summary>
        /// This makes 30 encoder controls through MakeEncoderPositionAssignerControl. Each section
        /// shares a bypass dimmer across its encoders, and most encoders also get a per-band or
        /// per-encoder dimmer. One LedDrivenLedDimmer instance is therefore registered on several
        /// rings: eqBypassDimmer sits on all ten HF, HMF, LMF and LF rings, and hfEncoderDimmer on
        /// both HF rings.
        /// </summary>
        private void MakeEncoderControls()
        {
            // The low-pass and high-pass rings share filtersBypassDimmer, and each also has its
            // own encoder dimmer.
            var filtersBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.FiltersBypassDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            var filterEncoderDimmer = new LedDrivenLedDimmer("Logitonix.Pic.LowPassFilter.EncoderDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            // The arguments after the encoder mean: no LED display, so a ring is built from the
            // encoder's LEDs; the channel strip value display; fine adjust on; not detented.
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.LowPassFilterEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterLowPass, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new [] { filterEncoderDimmer, filtersBypassDimmer }));

            var hpfFilterEncoderDimmer = new LedDrivenLedDimmer("Logitonix.Pic.HighPassFilter.EncoderDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.HighPassFilterEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterHighPass, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new [] { hpfFilterEncoderDimmer, filtersBypassDimmer }));

            // The dB and frequency encoders of a band share one band dimmer, so hmfEncoderDimmer,
            // for example, is registered on the three HMF rings.
            var eqBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.EqBypassDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            var hfEncoderDimmer = new LedDrivenLedDimmer("Logitonix.Pic.HF.EncoderDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.HF.dBEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterHighFrequencydB, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { hfEncoderDimmer, eqBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.HF.KHzEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterHighFrequencyKHz, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { hfEncoderDimmer, eqBypassDimmer }));

            var hmfEncoderDimmer = new LedDrivenLedDimmer("Logitonix.Pic.HMF.EncoderDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.HMF.dBEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterHighMidFrequencydB, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { hmfEncoderDimmer, eqBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.HMF.kHzEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterHighMidFrequencykHz, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { hmfEncoderDimmer, eqBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.HMF.QEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterHighMidFrequencyQ, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { hmfEncoderDimmer, eqBypassDimmer }));

            var lmfEncoderDimmer = new LedDrivenLedDimmer("Logitonix.Pic.LMF.EncoderDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.LMF.dBEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterLowMidFrequencydB, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { lmfEncoderDimmer, eqBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.LMF.kHzEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterLowMidFrequencykHz, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { lmfEncoderDimmer, eqBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.LMF.QEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterLowMidFrequencyQ, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { lmfEncoderDimmer, eqBypassDimmer }));
                        
            var lfEncoderDimmer = new LedDrivenLedDimmer("Logitonix.Pic.LF.EncoderDimmer", PluginControllerRegular, TileRegular, 0, FilterOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.LF.dBEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterLowFrequencydB, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { lfEncoderDimmer, eqBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.LF.kHzEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.FilterLowFrequencykHz, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { lfEncoderDimmer, eqBypassDimmer }));
            
            // Input and output share inputOutputTrimsBypassDimmer, and each has its own gain
            // dimmer. All of them use SectionOutLedRingDimFactor.
            var inputOutputTrimsBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.InputOutputTrimsBypassDimmer", PluginControllerRegular, TileRegular, 0, SectionOutLedRingDimFactor);
            var inputDimmer = new LedDrivenLedDimmer("Logitonix.Pic.InputGain.EncoderDimmer", PluginControllerRegular, TileRegular, 0, SectionOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Input.dBEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.InputdB, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { inputDimmer, inputOutputTrimsBypassDimmer }));

            var outputDimmer = new LedDrivenLedDimmer("Logitonix.Pic.OutputGain.EncoderDimmer", PluginControllerRegular, TileRegular, 0, SectionOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Output.dBEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.OutputdB, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { outputDimmer, inputOutputTrimsBypassDimmer }));

            // busCompBypassDimmer goes on all seven bus encoders, and only Makeup adds a second
            // dimmer.
            var busCompBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.BusCompBypassDimmer", PluginControllerRegular, TileRegular, 0, SectionOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.ThresholdEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusThreshold, null, m_busCompValueDisplayTextFunction, true, false, dimmers: new[] { busCompBypassDimmer }));

            var busMakeupDimmer = new LedDrivenLedDimmer("Logitonix.Pic.Bus.MakeupGain.EncoderDimmer", PluginControllerRegular, TileRegular, 0, SectionOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.MakeupEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusMakeup, null, m_busCompValueDisplayTextFunction, true, false, dimmers: new[] { busCompBypassDimmer, busMakeupDimmer }));

            // Attack, release and ratio use valueGearingFactor 11/7, about 1.571. These are the
            // three encoders with 7-LED rings in s_monoLedsPerEncoder, and 11/7 is the ratio of
            // the usual 11-LED ring to theirs.
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.AttackEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusAttack, null, m_busCompValueDisplayTextFunction, true, false, valueGearingFactor: 11.0 / 7.0, dimmers: new[] { busCompBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.ReleaseEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusRelease, null, m_busCompValueDisplayTextFunction, true, false, valueGearingFactor: 11.0 / 7.0, dimmers: new[] { busCompBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.RatioEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusRatio, null, m_busCompValueDisplayTextFunction, true, false, valueGearingFactor: 11.0 / 7.0, dimmers: new[] { busCompBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.HighPassFilterEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusHighPassFilter, null, m_busCompValueDisplayTextFunction, true, false, dimmers: new[] { busCompBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Bus.MixEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.BusMix, null, m_busCompValueDisplayTextFunction, true, false, dimmers: new[] { busCompBypassDimmer }));

            // The three compressor encoders and four gate encoders share dynBypassDimmer and have
            // no per-encoder dimmer.
            var dynBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.DynBypassDimmer", PluginControllerRegular, TileRegular, 0, SectionOutLedRingDimFactor);
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Compressor.RatioEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.CompressorRatio, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Compressor.ThresholdEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.CompressorThreshold, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Compressor.ReleaseEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.CompressorRelease, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.GateExp.RangeEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.GateRange, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.GateExp.ThresholdEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.GateThreshold, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.GateExp.ReleaseEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.GateRelease, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.GateExp.HoldEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.GateHold, null, m_channelStripValueDisplayTextFunction, true, false, dimmers: new[] { dynBypassDimmer }));

            // The screen encoder has 0 LEDs in s_monoLedsPerEncoder, so MakeLedRingDisplay returns
            // null and the control gets no LED display. It is detented, uses fine adjust and gears
            // values by 0.5, half the default of 1.
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Screen.Encoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.ScreenEncoder, null,
                m_extendedFunctionsValueDisplayTextFunction, true, true, valueGearingFactor: 0.5));

            // The channel encoder shows its value on m_segmentedDisplay instead of a ring and has
            // no legend-or-value display. It is detented, and it is the only encoder not stored
            // for fine adjust.
            AddControl(MakeEncoderPositionAssignerControl("Logitonix.Pic.Screen.ChannelEncoder.Position",
                PluginControllerRegular, TileRegular, 0, Uc1Encoder.ChannelEncoder,
                m_segmentedDisplay, null, false, true));


        }

        /// <summary>
        /// One PressModesAssignerControlCreator is created for each of the 24 Uc1Switch members.
        /// Switches with an LED pass GetMonoLed(switch). ScreenBack, ScreenConfirm and
        /// ScreenEncoder have no entry in s_monoLedSwitchIndex, so they use the overload without an
        /// LED; GetMonoLed would fail its assert and return null for them.
        /// </summary>
        private void MakeSwitchControls()
        {
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.HF.BellSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.FilterHighFrequencyBell), GetMonoLed(Uc1Switch.FilterHighFrequencyBell)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Eq.ESwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.FilterEqE), GetMonoLed(Uc1Switch.FilterEqE)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Eq.InSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.FilterEqIn), GetMonoLed(Uc1Switch.FilterEqIn)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.LF.BellSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.FilterLowFrequencyBell), GetMonoLed(Uc1Switch.FilterLowFrequencyBell)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Bus.InOutSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.BusCompInOut), GetMonoLed(Uc1Switch.BusCompInOut)));

            // There is no LED argument because ScreenBack has no LED index.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.BackSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenBack)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.ConfirmSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenConfirm)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.RoutingSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenRouting), GetMonoLed(Uc1Switch.ScreenRouting)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.PresetsSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenPresets), GetMonoLed(Uc1Switch.ScreenPresets)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.ControlRoomSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenControlRoom), GetMonoLed(Uc1Switch.ScreenControlRoom)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.SearchSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenSearch), GetMonoLed(Uc1Switch.ScreenSearch)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Screen.EncoderSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ScreenEncoder)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Compressor.FastAttackSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.CompressorFastAttack), GetMonoLed(Uc1Switch.CompressorFastAttack)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Compressor.PeakSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.CompressorPeak), GetMonoLed(Uc1Switch.CompressorPeak)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Compressor.DynamicsInSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.CompressorDynamicsIn), GetMonoLed(Uc1Switch.CompressorDynamicsIn)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.GateExp.ExpSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.GateExp), GetMonoLed(Uc1Switch.GateExp)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.GateExp.FastAttackSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.GateFastAttack), GetMonoLed(Uc1Switch.GateFastAttack)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Channel.PolarityInvertSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ChannelPolarityInvert), GetMonoLed(Uc1Switch.ChannelPolarityInvert)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Channel.SCListenSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ChannelSCListen), GetMonoLed(Uc1Switch.ChannelSCListen)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.Channel.StripInSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.ChannelStripIn), GetMonoLed(Uc1Switch.ChannelStripIn)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.SoloClearSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.SoloClear), GetMonoLed(Uc1Switch.SoloClear)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.SoloSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.Solo), GetMonoLed(Uc1Switch.Solo)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.CutSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.Cut), GetMonoLed(Uc1Switch.Cut)));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Logitonix.Pic.FineSwitch", PluginControllerRegular, TileRegular, 0,
                GetSwitch(Uc1Switch.Fine), GetMonoLed(Uc1Switch.Fine)));
        }

        /// <summary>
        /// The BusComp LED, index 414, is the only LED given a control of its own rather than
        /// belonging to a switch, ring, meter or digit.
        /// </summary>
        private void MakeLedControls()
        {
            AddControl(new LedAssignerControl("Logitonix.Pic.Screen.BusCompLed",
                PluginControllerRegular, TileRegular, 0, GetMonoLed(Uc1Led.BusComp)));
        }

        /// <summary>
        /// This builds an encoder control from the encoder's delta input, an LED display and an
        /// optional legend-or-value display. It then stores the control for fine adjust and
        /// registers dimmers on its ring when asked. Passing ledDisplay replaces the ring; leaving
        /// it null builds a ring from the encoder's own LEDs.
        /// </summary>
        private EncoderPositionAssignerControl MakeEncoderPositionAssignerControl(string name,
            AssignerRegularity regularity, int regular, int index, Uc1Encoder uc1Encoder,
            IDisplayer ledDisplay = null, IDisplaysLegendOrValue legendOrValueDisplay = null,
            bool useFineAdjust = true, bool detented = false,
            bool speedVariableValueGearing = true,
            bool speedVariableScrollGearing = true, bool nullSensitiveGearing = true, double valueGearingFactor = 1,
            IReadOnlyList<ILedDimmer> dimmers = null)
        {
            // Despite its name, this value can still be null. MakeLedRingDisplay returns null when
            // the encoder has fewer than two LEDs, as the screen encoder does.
            var ledDisplayNotNull = ledDisplay ?? MakeLedRingDisplay(uc1Encoder);

            // The argument after the delta input is always null in this class, and the remaining
            // arguments follow the method's parameters in order.
            var encoderPositionAssignerControl = new EncoderPositionAssignerControl(name, regularity, regular,
                index, GetEncoderDelta(uc1Encoder), null, legendOrValueDisplay, ledDisplayNotNull,
                detented, speedVariableValueGearing, speedVariableScrollGearing, nullSensitiveGearing,
                valueGearingFactor);

            // Every caller in this class passes true except the one for the channel encoder.
            if (useFineAdjust)
            {
                StoreForTileFineAdjust(encoderPositionAssignerControl);
            }

            // Dimmers are registered only when the display is a LedRingDisplay, so dimmers passed
            // with a segmented display or with a null ring are dropped without any error.
            if (dimmers != null && ledDisplayNotNull is LedRingDisplay ledRingDisplay)
            {
                foreach (var dimmer in dimmers)
                {
                    ledRingDisplay.RegisterLedDimmer(dimmer);
                }
            }

            return encoderPositionAssignerControl;
        }

        /// <summary>
        /// A ring is returned only when the encoder has at least two LEDs; with 0 or 1 the result
        /// is null. For example, BusAttack has 7 LEDs from index 221, so its ring holds LEDs 221 to
        /// 227 and uses the four levels in s_ledRingLedBrightnessPercentages.
        /// </summary>
        private LedRingDisplay MakeLedRingDisplay(Uc1Encoder uc1Encoder)
        {
            LedRingDisplay ledRingDisplay = null;

            // The null-conditional and ?? 0 turn a null ring into a count of 0. GetMonoLedRing is
            // then called a second time to get the array that is passed to the ring.
            if ((GetMonoLedRing(uc1Encoder)?.Length ?? 0) > 1)
            {
                ledRingDisplay = new LedRingDisplay(GetMonoLedRing(uc1Encoder), s_ledRingLedBrightnessPercentages);
            }

            return ledRingDisplay;
        }

        /// <summary>
        /// A switch is mapped to its input through s_switchIndex. A missing entry fails in
        /// GetSwitchIndex and falls back to index 0.
        /// </summary>
        private TileInput GetSwitch(Uc1Switch uc1Switch)
        {
            var index = GetSwitchIndex(uc1Switch);
            // Only the upper bound is checked here, against the 32 switches added.
            PriroraAssert.Assert(index < m_pushSwitches.Count, $"Invalid switch index for {uc1Switch} switch");
            return m_pushSwitches[index];
        }

        /// <summary>
        /// Encoders follow the same pattern: an unmapped encoder fails in GetEncoderDeltaIndex and
        /// then uses delta 0.
        /// </summary>
        private TileInput GetEncoderDelta(Uc1Encoder uc1Encoder)
        {
            var index = GetEncoderDeltaIndex(uc1Encoder);
            PriroraAssert.Assert(index < m_encoderDeltas.Count, $"Invalid encoder delta index for {uc1Encoder} encoder");
            return m_encoderDeltas[index];
        }

        /// <summary>
        /// This returns null, after an assert, when the switch has no LED (index -1) or its index
        /// is past the end of the LED list.
        /// </summary>
        private MonoLed GetMonoLed(Uc1Switch uc1Switch)
        {
            var index = GetMonoLedIndex(uc1Switch);

            if (index >= 0 && index < m_monoLeds.Count)
            {
                return m_monoLeds[index];
            }

            PriroraAssert.Assert(false, $"Invalid MonoLed index for {uc1Switch} switch");

            return null;
        }

        /// <summary>
        /// Standalone LEDs get the same checks, and only Uc1Led.BusComp is mapped.
        /// </summary>
        private MonoLed GetMonoLed(Uc1Led uc1Led)
        {
            var index = GetMonoLedIndex(uc1Led);

            if (index >= 0 && index < m_monoLeds.Count)
            {
                return m_monoLeds[index];
            }

            PriroraAssert.Assert(false, $"Invalid MonoLed index for {uc1Led} LED");

            return null;
        }

        /// <summary>
        /// An encoder's ring is a block of consecutive LEDs that starts at its
        /// s_monoLedEncoderIndex entry and is as long as its s_monoLedsPerEncoder entry. For
        /// example, FilterLowFrequencydB starts at 24 with 11 LEDs, so its ring is LEDs 24 to 34.
        /// </summary>
        private MonoLed[] GetMonoLedRing(Uc1Encoder uc1Encoder)
        {
            var num = GetNumMonoLedsForEncoder(uc1Encoder);

            switch (num)
            {
                // Encoders with no ring LEDs return an empty array without looking up a start
                // index. ScreenEncoder and ChannelEncoder therefore need no entry in
                // s_monoLedEncoderIndex.
                case 0:
                    return Array.Empty<MonoLed>();
                
                default:
                {
                    var index = GetMonoLedIndex(uc1Encoder);

                    // This rejects a negative start, including the -1 from a missing table entry,
                    // and any block whose last LED falls past the list. For the example above, the
                    // check is 24 + 11 - 1 = 34, which is below 416. A failed check gives an empty
                    // array after an assert.
                    if (index >= 0 && index + num - 1 < m_monoLeds.Count)
                    {
                        var leds = new MonoLed[num];

                        for (var i = 0; i < num; i++)
                        {
                            PriroraAssert.Assert(index + i < m_monoLeds.Count,
                                $"Invalid MonoLed index for {uc1Encoder} encoder index {i}");
                            leds[i] = m_monoLeds[index + i];
                        }

                        return leds;
                    }

                    PriroraAssert.Assert(false, $"Invalid MonoLed indices for {uc1Encoder} Encoder");
                    return Array.Empty<MonoLed>();
                }
            }
        }

        /// <summary>
        /// An unknown meter fails the assert and yields an empty index list, which produces a meter
        /// driver with no LEDs.
        /// </summary>
        private int[] GetMonoLedIndexesForMeter(Uc1Meter uc1Meter)
        {
            if (s_monoLedIndexesPerMeter.TryGetValue(uc1Meter, out var value))
            {
                return value;
            }

            PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndexesForMeter {uc1Meter}");

            return Array.Empty<int>();
        }

        /// <summary>
        /// The indexed LEDs are copied in table order, bottom to top.
        /// </summary>
        private MonoLed[] GetMonoLedArrayForMeter(Uc1Meter uc1Meter)
        {
            var indexes = GetMonoLedIndexesForMeter(uc1Meter);

            var monoLedArray = new MonoLed[indexes.Length];

            for (var i = 0; i < indexes.Length; i++)
            {
                // Indexes are not range-checked here, so every entry in s_monoLedIndexesPerMeter
                // must be below the 416 LEDs added.
                monoLedArray[i] = m_monoLeds[indexes[i]];
            }

            return monoLedArray;
        }

        /// <summary>
        /// Each digit takes eight LEDs in index order plus the shared brightness of 35%. An unknown
        /// enum value falls through to the assert and returns null.
        /// </summary>
        private SegmentedDigit MakeSevenSegmentDigit(Uc1SevenSegmentDisplay sevenSegDisplay)
        {
            switch (sevenSegDisplay)
            {
                case Uc1SevenSegmentDisplay.OneUnit:
                    return new SegmentedDigit(m_monoLeds[16], m_monoLeds[17], m_monoLeds[18], m_monoLeds[19],
                        m_monoLeds[20], m_monoLeds[21], m_monoLeds[22], m_monoLeds[23],
                        SegmentedDigitDisplayBrightnessPercentage);
                case Uc1SevenSegmentDisplay.TenUnit:
                    return new SegmentedDigit(m_monoLeds[8], m_monoLeds[9], m_monoLeds[10], m_monoLeds[11],
                        m_monoLeds[12], m_monoLeds[13], m_monoLeds[14], m_monoLeds[15],
                        SegmentedDigitDisplayBrightnessPercentage);
                case Uc1SevenSegmentDisplay.HundredUnit:
                    return new SegmentedDigit(m_monoLeds[0], m_monoLeds[1], m_monoLeds[2], m_monoLeds[3],
                        m_monoLeds[4], m_monoLeds[5], m_monoLeds[6], m_monoLeds[7],
                        SegmentedDigitDisplayBrightnessPercentage);
                default:
                    break;
            }

            PriroraAssert.Fail("Unknown seven segment display");
            return null;
        }

        /// <summary>
        /// The index lookups below share one pattern. A table hit returns the stored value; a miss
        /// fails an assert and returns a fallback: 0 for switch and encoder-delta indexes, and -1
        /// for LED indexes, which the LED getters then reject.
        /// </summary>
        private int GetSwitchIndex(Uc1Switch uc1Switch)
        {
            if (s_switchIndex.TryGetValue(uc1Switch, out var value))
            {
                return value;
            }

            PriroraAssert.Fail("Invalid element for UC1 GetSwitchIndex");

            return 0;
        }

        private int GetEncoderDeltaIndex(Uc1Encoder uc1Encoder)
        {
            if (s_encoderDeltaIndex.TryGetValue(uc1Encoder, out var value))
            {
                return value;
            }

            PriroraAssert.Fail("Invalid element for UC1 GetEncoderDeltaIndex");

            return 0;
        }

        /// <summary>
        /// This lookup is used both for switch-control LEDs and inside GetMonoLed(Uc1Switch).
        /// </summary>
        private int GetMonoLedIndex(Uc1Switch uc1Switch)
        {
            if (s_monoLedSwitchIndex.TryGetValue(uc1Switch, out var value))
            {
                return value;
            }

            PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndex for switch {uc1Switch}");

            return -1;
        }

        private int GetMonoLedIndex(Uc1Led uc1Led)
        {
            if (s_monoLedIndex.TryGetValue(uc1Led, out var value))
            {
                return value;
            }

            PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndex for LED {uc1Led}");

            return -1;
        }

        private int GetMonoLedIndex(Uc1Encoder uc1Encoder)
        {
            if (s_monoLedEncoderIndex.TryGetValue(uc1Encoder, out var value))
            {
                return value;
            }

            PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndex for encoder {uc1Encoder}");

            return -1;
        }

        /// <summary>
        /// A miss here returns 0, which GetMonoLedRing treats as an encoder without a ring.
        /// </summary>
        private int GetNumMonoLedsForEncoder(Uc1Encoder uc1Encoder)
        {
            if (s_monoLedsPerEncoder.TryGetValue(uc1Encoder, out var value))
            {
                return value;
            }

            PriroraAssert.Fail($"Invalid element for UC1 GetNumMonoLedsForEncoder {uc1Encoder}");

            return 0;
        }

        /// <summary>
        /// A surface percentage is converted to one intensity in the 0 to 255 range: it is doubled,
        /// limited to 0 to 100, scaled by 2.55 and rounded. For example, 30% becomes 60 and then
        /// 153. Any input of 50% or more reaches 100 and sends 255, and negative input sends 0.
        /// </summary>
        public override sealed void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            var doubleIntensity = surfaceIntensityPercentage * 2.0;
            // The limit keeps the result within 255, because 100 × 2.55 = 255, which fits the
            // ushort that follows.
            var surfaceIntensity = (ushort) Math.Round(RangeLimitHelper.RangeLimit<double>(doubleIntensity, 0, 100) * 2.55);
            // The intensity goes out as a single ushort after the command byte and is queued under
            // the name TileMonoGlobalIntensity.
            var message = TxMessage.Allocate(ConfigureTileMonoGlobalIntensityCommand);
            message.AddUShort(surfaceIntensity);
            message.End();
            QueueForSend("TileMonoGlobalIntensity", message);
        }

        /// <summary>
        /// The base resend runs first, and then the screen's latest values are pushed again.
        /// m_display is set in the constructor, so it is not null here.
        /// </summary>
        public override void Resend()
        {
            base.Resend();
            m_display.ResendLatestValues();
        }

        /// <summary>
        /// This covers only the six drivers collected in MakeMeterControls. The analogue meter, the
        /// encoder rings and the segmented digits are not touched here.
        /// </summary>
        protected override void PerformTileSpecificInit()
        {
            foreach (var monoMeter in m_monoLedMeters)
            {
                // Enforce 100% LED intensity!
                monoMeter.SetMeterBrightnessPercentage(100);
            }
        }

        /// <summary>
        /// The base class is disposed first. m_disposed then makes the local disposal run once, so
        /// a second Dispose call reaches only the base. The null-conditional calls allow for fields
        /// that were never set.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            base.Dispose(canDisposeManagedResources);

            if (!m_disposed)
            {
                m_display?.Dispose();
                m_channelStripValueDisplayTextFunction?.Dispose();
                m_busCompValueDisplayTextFunction?.Dispose();
                m_extendedFunctionsValueDisplayTextFunction?.Dispose();

                m_disposed = true;
            }
        }

        /// <summary>
        /// A new one-element list is built on each access, and module 0 is the only index
        /// GetTileFirmwareFilename handles.
        /// </summary>
        protected override sealed List<byte> FirmwareModuleIndexes => new List<byte> {0};

        /// <summary>
        /// A module index is mapped to a file under TileFirmwareFolder in the executable's
        /// directory.
        /// </summary>
        protected override string GetTileFirmwareFilename(byte moduleIndex)
        {
            // UC1 Firmware has one module.
            string tileFwFilename;

            switch (moduleIndex)
            {
                case 0x00:
                    tileFwFilename = "NatiCtrlD080_XMOS.bin";
                    break;

                // Any index other than 0 fails the assert and returns null instead of a path.
                default:
                    PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                    return null;
            }

            return Path.Combine(ProcessUtil.ExecutableDirectory, TileFirmwareFolder, tileFwFilename);
        }

        /// <summary>
        /// This is set once in MakeDisplayControlsAndFunctions and used by Resend and Dispose.
        /// </summary>
        private PluginTileDisplay m_display;
        /// <summary>
        /// This is set by MakeSevenSegmentDisplay in the constructor, before any control or
        /// EnableTestMode call uses it.
        /// </summary>
        private SegmentedDisplay m_segmentedDisplay;
        private ValueDisplayTextFunction m_channelStripValueDisplayTextFunction;
        private ValueDisplayTextFunction m_busCompValueDisplayTextFunction;
        private ValueDisplayTextFunction m_extendedFunctionsValueDisplayTextFunction;

        // Variable representation of whether the C# code has been disposed.
        private bool m_disposed;

        /// <summary>
        /// This list is filled only in MakeMeterControls and read only in PerformTileSpecificInit.
        /// </summary>
        private readonly List<SegmentedMeterMonoLed> m_monoLedMeters = new List<SegmentedMeterMonoLed>();

        // Severity Trace object.
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginControllerTile", SourceLevels.Warning);

        // Next regular to assign to a newly created tile of this type.
        private static int s_tileRegular = AssignerRegularityHelper.Min(PluginControllerRegular);

        // UC1 specific components
        // Almost all encoder LEDs (excluding the screen encoder) share the same LED brightness percentages
        private static readonly double[] s_ledRingLedBrightnessPercentages = { 0.0, 10.0, 30.0, 100.0 };

        // Standard 0.6 value drive of Compressors and Gate Dynamic Meter LEDs 
        private static readonly double[] s_dynMeterIntermediateIntensities =
            { 0.012, 0.1, 0.1, 0.18, 0.18, 0.33, 0.33, 0.6, 0.6 };

        // Virtual last segment level of the Compressors and Gate Dynamic Meters
        private static double s_channelDynamicsVirtualLastSegmentLevel = 0;

        // Input and Output Level Meters = 16x LEDs
        // Comp and Gate Level Meters = 5x LEDs

        private static readonly double[] s_channelDynamicsSegments = { -20, -14, -10, -6, -3 };

        /// <summary>
        /// These are sixteen levels for the 16-LED input and output bargraphs, in ascending order.
        /// The last literal, -0, is integer zero converted to 0.0, not a negative double zero.
        /// </summary>
        private static readonly double[] s_inputOutputSegments =
        {
            -60, -50, -40, -30,
            -27, -24, -21, -18, -15, -12, -9, -6, -3, -2, -1, -0
        };

        // Analogue meter scaling point levels in dB
        private static readonly double[] s_analogueMeterCalibrationPointLevels = {
            0.0,
            -4.0,
            -8.0,
            -12.0,
            -16.0,
            -20.0
        };

        // Setup the Levels for the Bus and Channel Level Meters
        protected static readonly MeterInfo s_inputLeftMeter = new MeterInfo { Name = "InputLeft", Segments = s_inputOutputSegments };  
        /// <summary>
        /// Static field initializers run in textual order. These MeterInfo objects must therefore
        /// stay below the segment arrays they reference, and s_testModeMeterSectionInfo must stay
        /// below them; if moved above, they would capture null. The left and right meters share one
        /// segment array instance.
        /// </summary>
        protected static readonly MeterInfo s_inputRightMeter = new MeterInfo { Name = "InputRight", Segments = s_inputOutputSegments };  
        protected static readonly MeterInfo s_outputLeftMeter = new MeterInfo { Name = "OutputLeft", Segments = s_inputOutputSegments }; 
        protected static readonly MeterInfo s_outputRightMeter = new MeterInfo { Name = "OutputRight", Segments = s_inputOutputSegments }; 
        protected static readonly MeterInfo s_compMeter = new MeterInfo { Name = "Comp", Segments = s_channelDynamicsSegments }; 
        protected static readonly MeterInfo s_gateMeter = new MeterInfo { Name = "Gate", Segments = s_channelDynamicsSegments }; 

        // Meters shown by the screen encoder test function
        protected static readonly TestModeMeterCollection s_testModeMeterSectionInfo = new TestModeMeterCollection(
            new TestModeMeterCollection.MeterControlInfo[]
            {
                new TestModeMeterCollection.MeterControlInfo("Input", new MeterInfo[] { s_inputLeftMeter, s_inputRightMeter }),
                new TestModeMeterCollection.MeterControlInfo("Output", new MeterInfo[] { s_outputLeftMeter, s_outputRightMeter }),
                new TestModeMeterCollection.MeterControlInfo(s_compMeter),
                new TestModeMeterCollection.MeterControlInfo(s_gateMeter)
            });


        // Table for finding the MonoLed index based on the switch.
        private static readonly Dictionary<Uc1Switch, int> s_monoLedSwitchIndex = new Dictionary<Uc1Switch, int>
        {
            // Filters
            { Uc1Switch.FilterHighFrequencyBell, 137},

            { Uc1Switch.FilterEqE, 81},

            { Uc1Switch.FilterEqIn, 80},

            { Uc1Switch.FilterLowFrequencyBell, 35},

            // Bus
            { Uc1Switch.BusCompInOut, 257},

            // Screen , 
            { Uc1Switch.ScreenRouting, 415},

            { Uc1Switch.ScreenPresets, 413},

            { Uc1Switch.ScreenControlRoom, 411},

            { Uc1Switch.ScreenSearch, 412},

            // Compressor , 
            { Uc1Switch.CompressorFastAttack, 312},

            { Uc1Switch.CompressorPeak, 313},

            { Uc1Switch.CompressorDynamicsIn, 347},
            
            // Gate , Exp 
            { Uc1Switch.GateExp, 402},

            { Uc1Switch.GateFastAttack, 403},

            // Channel , 
            { Uc1Switch.ChannelPolarityInvert, 408},

            { Uc1Switch.ChannelSCListen, 409},

            { Uc1Switch.ChannelStripIn, 404},

            // NonOverlays , 
            { Uc1Switch.SoloClear, 410},

            { Uc1Switch.Solo, 407},

            { Uc1Switch.Cut, 406},
            
            { Uc1Switch.Fine, 405}

        };

        /// <summary>
        /// Only BusComp is listed, so GetMonoLed(Uc1Led) asserts on any other member.
        /// </summary>
        private static readonly Dictionary<Uc1Led, int> s_monoLedIndex = new Dictionary<Uc1Led, int>
        {
            { Uc1Led.BusComp, 414}
        };

        /// <summary>
        /// Each entry is the start LED of an encoder's ring, and the ring's length comes from
        /// s_monoLedsPerEncoder. For example, FilterLowPass starts at 149 and its 11 LEDs end at
        /// 159, just before the input meter LEDs that begin at 160. ScreenEncoder and
        /// ChannelEncoder have no entry because their count is 0.
        /// </summary>
        private static readonly Dictionary<Uc1Encoder, int> s_monoLedEncoderIndex = new Dictionary<Uc1Encoder, int>
        {
            // Filters
            { Uc1Encoder.FilterLowPass, 149},

            { Uc1Encoder.FilterHighPass, 138},

            { Uc1Encoder.FilterHighFrequencydB, 126},

            { Uc1Encoder.FilterHighFrequencyKHz, 115},

            { Uc1Encoder.FilterHighMidFrequencydB, 104},

            { Uc1Encoder.FilterHighMidFrequencykHz, 93},

            { Uc1Encoder.FilterHighMidFrequencyQ, 82},

            { Uc1Encoder.FilterLowMidFrequencydB, 69},

            { Uc1Encoder.FilterLowMidFrequencykHz, 58},

            { Uc1Encoder.FilterLowMidFrequencyQ, 47},

            { Uc1Encoder.FilterLowFrequencydB, 24},

            { Uc1Encoder.FilterLowFrequencykHz, 36},

            // Bus
            { Uc1Encoder.InputdB, 192},

            { Uc1Encoder.OutputdB, 269},

            { Uc1Encoder.BusThreshold, 228},

            { Uc1Encoder.BusMakeup, 239},

            { Uc1Encoder.BusAttack, 221},

            { Uc1Encoder.BusRelease, 250},

            { Uc1Encoder.BusRatio, 214},

            { Uc1Encoder.BusHighPassFilter, 203},

            { Uc1Encoder.BusMix, 258},

            // Compressor
            { Uc1Encoder.CompressorRatio, 314},

            { Uc1Encoder.CompressorThreshold, 325},

            { Uc1Encoder.CompressorRelease, 336},

            // Gate , Expander 
            { Uc1Encoder.GateRange, 358},

            { Uc1Encoder.GateThreshold, 369},

            { Uc1Encoder.GateRelease, 380},

            { Uc1Encoder.GateHold, 391}
        };

        /// <summary>
        /// Each encoder maps to its delta input, using indexes 0 to 29 once each for the 30
        /// encoders added. The indexes are not in enum order: FilterLowFrequencydB is 11 and
        /// FilterLowFrequencykHz is 10, for example.
        /// </summary>
        private static readonly Dictionary<Uc1Encoder, int> s_encoderDeltaIndex = new Dictionary<Uc1Encoder, int>
        {
            { Uc1Encoder.FilterLowPass, 0},

            { Uc1Encoder.FilterHighPass, 1},

            { Uc1Encoder.FilterHighFrequencydB, 2},

            { Uc1Encoder.FilterHighFrequencyKHz, 3},

            { Uc1Encoder.FilterHighMidFrequencydB, 4},

            { Uc1Encoder.FilterHighMidFrequencykHz, 5},

            { Uc1Encoder.FilterHighMidFrequencyQ, 6},

            { Uc1Encoder.FilterLowMidFrequencydB, 7},

            { Uc1Encoder.FilterLowMidFrequencykHz, 8},

            { Uc1Encoder.FilterLowMidFrequencyQ, 9},

            { Uc1Encoder.FilterLowFrequencydB, 11},

            { Uc1Encoder.FilterLowFrequencykHz, 10},

            // Bus
            { Uc1Encoder.InputdB, 12},

            { Uc1Encoder.OutputdB, 22},

            { Uc1Encoder.BusThreshold, 18},

            { Uc1Encoder.BusMakeup, 19},

            { Uc1Encoder.BusAttack, 16},

            { Uc1Encoder.BusRelease, 17},

            { Uc1Encoder.BusRatio, 14},

            { Uc1Encoder.BusHighPassFilter, 15},

            { Uc1Encoder.BusMix, 20},

            // Compressor
            { Uc1Encoder.CompressorRatio, 29},

            { Uc1Encoder.CompressorThreshold, 28},

            { Uc1Encoder.CompressorRelease, 27},

            // Gate , Expander 
            { Uc1Encoder.GateRange, 26},

            { Uc1Encoder.GateThreshold, 25},

            { Uc1Encoder.GateRelease, 23},

            { Uc1Encoder.GateHold, 24},
            
            // Screen
            { Uc1Encoder.ScreenEncoder, 21},

            // Channel
            { Uc1Encoder.ChannelEncoder, 13}
        };

        // Switch indexes
        private static readonly Dictionary<Uc1Switch, int> s_switchIndex = new Dictionary<Uc1Switch, int>
        {
            // Filters
            { Uc1Switch.FilterHighFrequencyBell, 8},

            { Uc1Switch.FilterEqE, 9},

            { Uc1Switch.FilterEqIn, 10},

            { Uc1Switch.FilterLowFrequencyBell, 11},

            // Bus
            { Uc1Switch.BusCompInOut, 12},

            // Screen , 
            { Uc1Switch.ScreenBack, 14},

            { Uc1Switch.ScreenConfirm, 15},

            { Uc1Switch.ScreenRouting, 16},

            { Uc1Switch.ScreenPresets, 17},

            { Uc1Switch.ScreenControlRoom, 18},

            { Uc1Switch.ScreenSearch, 19},
           
            { Uc1Switch.ScreenEncoder, 13},

            // Compressor , 
            { Uc1Switch.CompressorFastAttack, 20},

            { Uc1Switch.CompressorPeak, 21},

            { Uc1Switch.CompressorDynamicsIn, 22},
            
            // Gate , Expander 
            { Uc1Switch.GateExp, 23},

            { Uc1Switch.GateFastAttack, 24},

            // Channel , 
            { Uc1Switch.ChannelPolarityInvert, 25},

            { Uc1Switch.ChannelSCListen, 26},

            { Uc1Switch.ChannelStripIn, 30},

            // NonOverlays , 
            { Uc1Switch.SoloClear, 27},

            { Uc1Switch.Solo, 28},

            { Uc1Switch.Cut, 29},
            
            { Uc1Switch.Fine, 31},
        };

        // Count of MonoLEDs per encoder indexed to the above encoder IDs.
        private static readonly Dictionary<Uc1Encoder, int> s_monoLedsPerEncoder = new Dictionary<Uc1Encoder, int>
        {
            // Bus LED Encoders
            { Uc1Encoder.BusThreshold, 11},

            { Uc1Encoder.BusMakeup, 11},

            { Uc1Encoder.BusAttack, 7},

            { Uc1Encoder.BusRelease, 7},

            { Uc1Encoder.BusRatio, 7},

            // Filters
            { Uc1Encoder.FilterLowPass, 11},

            { Uc1Encoder.FilterHighPass, 11},

            { Uc1Encoder.FilterHighFrequencydB, 11},

            { Uc1Encoder.FilterHighFrequencyKHz, 11},

            { Uc1Encoder.FilterHighMidFrequencydB, 11},

            { Uc1Encoder.FilterHighMidFrequencykHz, 11},

            { Uc1Encoder.FilterHighMidFrequencyQ, 11},

            { Uc1Encoder.FilterLowMidFrequencydB, 11},

            { Uc1Encoder.FilterLowMidFrequencykHz, 11},

            { Uc1Encoder.FilterLowMidFrequencyQ, 11},

            { Uc1Encoder.FilterLowFrequencydB, 11},

            { Uc1Encoder.FilterLowFrequencykHz, 11},

            // Bus
            { Uc1Encoder.InputdB, 11},

            { Uc1Encoder.OutputdB, 11},

            { Uc1Encoder.BusHighPassFilter, 11},

            { Uc1Encoder.BusMix, 11},

            // Compressor
            { Uc1Encoder.CompressorRatio, 11},

            { Uc1Encoder.CompressorThreshold, 11},

            { Uc1Encoder.CompressorRelease, 11},

            // Gate , Expander 
            { Uc1Encoder.GateRange, 11},

            { Uc1Encoder.GateThreshold, 11},

            { Uc1Encoder.GateRelease, 11},

            { Uc1Encoder.GateHold, 11},
            
            // Screen
            { Uc1Encoder.ScreenEncoder, 0},

            // Channel
            { Uc1Encoder.ChannelEncoder, 0}

        };

        /// <summary>
        /// There are 24 switches, and s_switchIndex places them on inputs 8 to 31 of the 32 added,
        /// so inputs 0 to 7 are never looked up by this class. ScreenBack, ScreenConfirm and
        /// ScreenEncoder have an input but no entry in s_monoLedSwitchIndex.
        /// </summary>
        private enum Uc1Switch
        {
            // Filters
            FilterHighFrequencyBell,
            FilterEqE,
            FilterEqIn,
            FilterLowFrequencyBell,

            // Bus
            BusCompInOut,

            // Screen , 
            ScreenBack,
            ScreenConfirm,
            ScreenRouting,
            ScreenPresets,
            ScreenControlRoom,
            ScreenSearch,
            ScreenEncoder,

            // Compressor , 
            CompressorFastAttack,
            CompressorPeak,
            CompressorDynamicsIn,

            // Gate , Expander 
            GateExp,
            GateFastAttack,

            // Channel , 
            ChannelPolarityInvert,
            ChannelSCListen,
            ChannelStripIn,

            // NonOverlays , 
            SoloClear,
            Solo,
            Cut,
            Fine
        }

        /// <summary>
        /// This covers standalone LEDs not tied to a switch or encoder, and its one member,
        /// BusComp, maps to LED 414.
        /// </summary>
        private enum Uc1Led
        {
            // Screen LED
            BusComp
        }

        /// <summary>
        /// There are 30 members, one per encoder added. Each needs an entry in s_encoderDeltaIndex
        /// and s_monoLedsPerEncoder, and also one in s_monoLedEncoderIndex when its count is above
        /// 0.
        /// </summary>
        private enum Uc1Encoder
        {
            // Filters
            FilterLowPass,
            FilterHighPass,
            FilterHighFrequencydB,
            FilterHighFrequencyKHz,
            FilterHighMidFrequencydB,
            FilterHighMidFrequencykHz,
            FilterHighMidFrequencyQ,
            FilterLowMidFrequencydB,
            FilterLowMidFrequencykHz,
            FilterLowMidFrequencyQ,
            FilterLowFrequencydB,
            FilterLowFrequencykHz,

            // Bus
            InputdB,
            OutputdB,
            BusThreshold,
            BusMakeup,
            BusAttack,
            BusRelease,
            BusRatio,
            BusHighPassFilter,
            BusMix,

            // Compressor
            CompressorRatio,
            CompressorThreshold,
            CompressorRelease,

            // Gate , Expander 
            GateRange,
            GateThreshold,
            GateRelease,
            GateHold,
            
            // Screen
            ScreenEncoder,

            // Channel
            ChannelEncoder
        }

        /// <summary>
        /// Each member is a key in s_monoLedIndexesPerMeter, and the declaration order plays no
        /// part in any lookup.
        /// </summary>
        private enum Uc1Meter
        {
            InputLeft,
            InputRight,
            OutputLeft,
            OutputRight,
            Comp,
            Gate
        }

        /// <summary>
        /// These members are used only as switch cases in MakeSevenSegmentDigit, so their order
        /// does not decide which LEDs a digit uses.
        /// </summary>
        private enum Uc1SevenSegmentDisplay
        {
            OneUnit,
            TenUnit,
            HundredUnit
        }

        // Table of MonoLed Indexes for each Meter in order of bottom to top of their bargraph
        private static readonly Dictionary<Uc1Meter, int[]> s_monoLedIndexesPerMeter = new Dictionary<Uc1Meter, int[]>
        {
            { Uc1Meter.InputLeft, new[] { 160, 162, 164, 166, 168, 170, 172, 174, 176, 178, 180, 182, 184, 186, 188, 190 } },

            { Uc1Meter.InputRight, new[] { 161, 163, 165, 167, 169, 171, 173, 175, 177, 179, 181, 183, 185, 187, 189, 191 } },

            { Uc1Meter.OutputLeft, new[] { 280, 282, 284, 286, 288, 290, 292, 294, 296, 298, 300, 302, 304, 306, 308, 310 } },

            { Uc1Meter.OutputRight, new[] { 281, 283, 285, 287, 289, 291, 293, 295, 297, 299, 301, 303, 305, 307, 309, 311 } },

            // Bottom->Top Order Comp and Gate Meters LEDs (containing their intermediate levels)
            // is    CompEnv[a]  CompEnv[b]  CompEnv[c]  CompEnv[d]  CompEnv[e]  
            //    -20dB       -14dB       -10dB        -6dB        -3dB          0dB

            { Uc1Meter.Comp, new[] { 352, 351, 350, 349, 348 } },

            { Uc1Meter.Gate, new[] { 357, 356, 355, 354, 353 } }

        };
    }
}
