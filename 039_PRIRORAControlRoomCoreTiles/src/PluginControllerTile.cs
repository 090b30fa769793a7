/*
 * Models one control-surface tile with one pixel display, 32 push switches, 30 encoders, 416 mono
 * LEDs and one analogue meter, and wires each physical element into named assigner controls,
 * display functions and test-mode functions. Static tables map each named switch, encoder, meter
 * and LED to an index in the base class's input and LED lists, and small lookup helpers turn those
 * indexes into objects, asserting on any miss. The constructor's order matters: the hardware
 * collections are added first, then the seven-segment digits are built from LEDs 0 to 23, then
 * controls, calibration functions and test functions. At runtime the overrides send a global LED
 * intensity message, resend display state, set meter brightness on init, dispose the display
 * objects and resolve the single firmware file path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.SegmentedDisplay;
using PRIRORA.LogitonixDisplay.DisplayControls;
using PRIRORA.DravaTra;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.TelviLor.AssignerControls;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.ControlRoomCore.Tiles;

/// <summary>
/// One instance per physical tile; all instances share the static tables and the regular counter
/// below, and each instance keeps its own display, seven-segment display and meter drivers.
/// IHibernates is implemented explicitly and forwards straight to the base.
/// </summary>
public class PluginControllerTile : EvratixTile, IHibernates
{
    /// <summary>
    /// Every control, dimmer and test function on this tile is registered with this regularity
    /// together with the instance's TileRegular, so the pair identifies which tile of this type a
    /// control belongs to.
    /// </summary>
    private const AssignerRegularity PluginControllerTileRegularity = AssignerRegularity.PluginControllerTile;

    private const TileType PluginControllerTileType = TileType.PluginControllerTile;

    /// <summary>
    /// Created at Warning level, so the Verbose creation message written in the constructor sits
    /// below the configured level.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new("PluginControllerTile", SourceLevels.Warning);

    /// <summary>
    /// Shared counter for all instances: each constructor takes the current value and then
    /// increments it. The first tile gets the regularity's minimum, the second that minimum plus
    /// one, and so on; the constructor's assertion checks that each value is still valid for this
    /// regularity.
    /// </summary>
    private static int s_tileRegular = AssignerRegularityHelper.Min(PluginControllerTileRegularity);

    /// <summary>
    /// Four brightness levels handed to every LED ring display built by MakeLedRingDisplay.
    /// </summary>
    private static readonly double[] s_ledRingLedBrightnessPercentages = [0, 10, 30, 100];

    /// <summary>
    /// Nine intermediate intensities passed only to the compressor and gate meter drivers, the two
    /// drivers built with the flag set to true; the input and output meters pass null here.
    /// </summary>
    private static readonly double[] s_dynMeterIntermediateIntensities = [0.012, 0.1, 0.1, 0.18, 0.18, 0.33, 0.33, 0.6, 0.6];

    /// <summary>
    /// Five levels in dB for the compressor and gate meters; each level lines up with one of the
    /// five LED indexes listed for Comp and Gate in s_monoLedIndexesPerMeter.
    /// </summary>
    private static readonly double[] s_channelDynamicsSegments = [-20, -14, -10, -6, -3];

    // For UC-1 the last few segments for input and output are the same because of 2 dB being -2 and -1 dB virtual segments denoting peaks.
    private static readonly double[] s_inputOutputSegments = [-60, -50, -40, -30, -27, -24, -21, -18, -15, -12, -9, -6, -3, -2, -1, 0];

    /// <summary>
    /// Passed as the last argument to the compressor and gate meter drivers. It is static and not
    /// readonly, so each tile reads whatever value it holds at the moment MakeMeterControls runs.
    /// </summary>
    private static double s_channelDynamicsVirtualLastSegmentLevel = 0;

    /// <summary>
    /// Six calibration levels for the analogue meter, from 0 down to -20; they span the same -20 to
    /// 0 range that MakeMeterControls gives the analogue meter driver.
    /// </summary>
    private static readonly double[] s_analogueMeterCalibrationPointLevels =
        [0, -4, -8, -12, -16, -20];

    /// <summary>
    /// Every segmented LED meter driver built in MakeMeterControls is added here, six in total:
    /// input left and right, output left and right, compressor and gate. PerformTileSpecificInit
    /// walks this list to set each meter to full brightness, so a new driver that is not added here
    /// skips that step.
    /// </summary>
    private readonly List<SegmentedMeterMonoLed> m_monoLedMeters;

    /// <summary>
    /// The four input and output meters share the same sixteen-entry segment array, and each of
    /// them is paired with sixteen LED indexes in s_monoLedIndexesPerMeter. These MeterInfo objects
    /// are also grouped for test mode in s_testModeMeterSectionInfo.
    /// </summary>
    protected static readonly MeterInfo s_inputLeftMeter = new() { Name = "InputLeft", Segments = s_inputOutputSegments };

    protected static readonly MeterInfo s_inputRightMeter = new() { Name = "InputRight", Segments = s_inputOutputSegments };

    protected static readonly MeterInfo s_outputLeftMeter = new() { Name = "OutputLeft", Segments = s_inputOutputSegments };

    protected static readonly MeterInfo s_outputRightMeter = new() { Name = "OutputRight", Segments = s_inputOutputSegments };

    /// <summary>
    /// The compressor and gate meters use the five-level dynamics array, matching the five LEDs
    /// each has in s_monoLedIndexesPerMeter.
    /// </summary>
    protected static readonly MeterInfo s_compMeter = new() { Name = "Comp", Segments = s_channelDynamicsSegments };

    protected static readonly MeterInfo s_gateMeter = new() { Name = "Gate", Segments = s_channelDynamicsSegments };

    /// <summary>
    /// Four test-mode groups: the input pair, the output pair, and the compressor and gate meters
    /// on their own. The collection is passed only to the fader-and-meters test function registered
    /// for the screen encoder.
    /// </summary>
    protected static readonly TestModeMeterCollection s_testModeMeterSectionInfo = new(
        new TestModeMeterCollection.MeterControlInfo("Input", [s_inputLeftMeter, s_inputRightMeter]),
        new TestModeMeterCollection.MeterControlInfo("Output", [s_outputLeftMeter, s_outputRightMeter]),
        new TestModeMeterCollection.MeterControlInfo(s_compMeter),
        new TestModeMeterCollection.MeterControlInfo(s_gateMeter));

    /// <summary>
    /// Public type identifier for this kind of tile; nothing in this class reads it.
    /// </summary>
    public const ushort TypeId = 52255;

    /// <summary>
    /// These counts size the base-class collections in the constructor. Every index in the tables
    /// below must stay under its count: switch indexes go up to 31 of 32, encoder delta indexes up
    /// to 29 of 30, and mono LED indexes up to 415 of 416.
    /// </summary>
    private const int NumAnalogueMeters = 1;

    private const int NumDisplays = 1;

    private const int NumEncoders = 30;

    private const int NumSwitches = 32;

    /// <summary>
    /// LEDs 0 to 23 form the three seven-segment digits, and the rest are split among encoder
    /// rings, switch LEDs, meters and the single BusComp LED.
    /// </summary>
    private const int NumMonoLeds = 416;

    /// <summary>
    /// Size of the one pixel display in pixels; it is passed to AddQuanoVias with NumDisplays.
    /// </summary>
    private const ushort DisplayWidthPx = 160;

    private const ushort DisplayHeightPx = 128;

    /// <summary>
    /// All four dim factors are 0.2. ZeroGain is used for the per-encoder dimmers on the input,
    /// output and bus makeup gain rings, FilterOut for the per-band filter dimmers, and SectionOut
    /// for the shared section bypass dimmers on LED rings.
    /// </summary>
    private const double ZeroGainLedRingDimFactor = 0.2;

    private const double FilterOutLedRingDimFactor = 0.2;

    private const double SectionOutLedRingDimFactor = 0.2;

    /// <summary>
    /// Dim factor for the dimmer registered on the analogue meter's backlight.
    /// </summary>
    private const double SectionOutAnalogueMeterDimFactor = 0.2;

    /// <summary>
    /// Message type byte for the global mono LED intensity message sent by
    /// SetSurfaceIntensityPercentages.
    /// </summary>
    private const byte MsgTypeGlobalMonoLedIntensity = 20;

    /// <summary>
    /// Bare file name for firmware module 0; TryGetTileFirmwareFilename joins it onto the
    /// executable directory's TileFirmware folder.
    /// </summary>
    private const string XmosFirmwareBinFile = "NatiCtrlD080_XMOS.bin";

    /// <summary>
    /// Switch to mono LED index, used by GetMonoLed(Uc1Switch). ScreenBack, ScreenConfirm and
    /// ScreenEncoder have no entry, which is why MakeSwitchControls passes null for their LEDs
    /// instead of looking them up; a lookup would hit the failure path and return -1.
    /// </summary>
    private static readonly Dictionary<Uc1Switch, int> s_monoLedSwitchIndex = new()
    {
        [Uc1Switch.FilterHighFrequencyBell] = 137,
        [Uc1Switch.FilterEqE] = 81,
        [Uc1Switch.FilterEqIn] = 80,
        [Uc1Switch.FilterLowFrequencyBell] = 35,
        [Uc1Switch.BusCompInOut] = 257,
        [Uc1Switch.ScreenRouting] = 415,
        [Uc1Switch.ScreenPresets] = 413,
        [Uc1Switch.ScreenControlRoom] = 411,
        [Uc1Switch.ScreenSearch] = 412,
        [Uc1Switch.CompressorFastAttack] = 312,
        [Uc1Switch.CompressorPeak] = 313,
        [Uc1Switch.CompressorDynamicsIn] = 347,
        [Uc1Switch.GateExp] = 402,
        [Uc1Switch.GateFastAttack] = 403,
        [Uc1Switch.ChannelPolarityInvert] = 408,
        [Uc1Switch.ChannelSCListen] = 409,
        [Uc1Switch.ChannelStripIn] = 404,
        [Uc1Switch.SoloClear] = 410,
        [Uc1Switch.Solo] = 407,
        [Uc1Switch.Cut] = 406,
        [Uc1Switch.Fine] = 405,
    };

    /// <summary>
    /// These mono LEDs cannot be driven from the tile serial protocol switch update messages.
    /// </summary>
    private static readonly Dictionary<Uc1Led, int> s_monoLedIndex = new()
    {
        [Uc1Led.BusComp] = 414,
    };

    /// <summary>
    /// Index of the first LED of each encoder's ring; the ring covers this index plus the count
    /// from s_monoLedsPerEncoder minus one. For example, FilterLowPass at 149 with 11 LEDs covers
    /// 149 to 159, and BusRatio at 214 with 7 covers 214 to 220. ScreenEncoder and ChannelEncoder
    /// have no entry; their count is 0, so GetMonoLedRing returns before it looks them up here.
    /// </summary>
    private static readonly Dictionary<Uc1Encoder, int> s_monoLedEncoderIndex = new()
    {
        [Uc1Encoder.FilterLowPass] = 149,
        [Uc1Encoder.FilterHighPass] = 138,
        [Uc1Encoder.FilterHighFrequencydB] = 126,
        [Uc1Encoder.FilterHighFrequencyKHz] = 115,
        [Uc1Encoder.FilterHighMidFrequencydB] = 104,
        [Uc1Encoder.FilterHighMidFrequencykHz] = 93,
        [Uc1Encoder.FilterHighMidFrequencyQ] = 82,
        [Uc1Encoder.FilterLowMidFrequencydB] = 69,
        [Uc1Encoder.FilterLowMidFrequencykHz] = 58,
        [Uc1Encoder.FilterLowMidFrequencyQ] = 47,
        [Uc1Encoder.FilterLowFrequencydB] = 24,
        [Uc1Encoder.FilterLowFrequencykHz] = 36,
        [Uc1Encoder.InputdB] = 192,
        [Uc1Encoder.OutputdB] = 269,
        [Uc1Encoder.BusThreshold] = 228,
        [Uc1Encoder.BusMakeup] = 239,
        [Uc1Encoder.BusAttack] = 221,
        [Uc1Encoder.BusRelease] = 250,
        [Uc1Encoder.BusRatio] = 214,
        [Uc1Encoder.BusHighPassFilter] = 203,
        [Uc1Encoder.BusMix] = 258,
        [Uc1Encoder.CompressorRatio] = 314,
        [Uc1Encoder.CompressorThreshold] = 325,
        [Uc1Encoder.CompressorRelease] = 336,
        [Uc1Encoder.GateRange] = 358,
        [Uc1Encoder.GateThreshold] = 369,
        [Uc1Encoder.GateRelease] = 380,
        [Uc1Encoder.GateHold] = 391
    };

    /// <summary>
    /// Encoder to index in m_encoderDeltas. The values are a permutation of 0 to 29 that does not
    /// follow the enum order, for example FilterLowFrequencykHz is 10 and FilterLowFrequencydB is
    /// 11. Each encoder needs a distinct value, or two controls would read the same delta input.
    /// </summary>
    private static readonly Dictionary<Uc1Encoder, int> s_encoderDeltaIndex = new()
    {
        [Uc1Encoder.FilterLowPass] = 0,
        [Uc1Encoder.FilterHighPass] = 1,
        [Uc1Encoder.FilterHighFrequencydB] = 2,
        [Uc1Encoder.FilterHighFrequencyKHz] = 3,
        [Uc1Encoder.FilterHighMidFrequencydB] = 4,
        [Uc1Encoder.FilterHighMidFrequencykHz] = 5,
        [Uc1Encoder.FilterHighMidFrequencyQ] = 6,
        [Uc1Encoder.FilterLowMidFrequencydB] = 7,
        [Uc1Encoder.FilterLowMidFrequencykHz] = 8,
        [Uc1Encoder.FilterLowMidFrequencyQ] = 9,
        [Uc1Encoder.FilterLowFrequencydB] = 11,
        [Uc1Encoder.FilterLowFrequencykHz] = 10,
        [Uc1Encoder.InputdB] = 12,
        [Uc1Encoder.OutputdB] = 22,
        [Uc1Encoder.BusThreshold] = 18,
        [Uc1Encoder.BusMakeup] = 19,
        [Uc1Encoder.BusAttack] = 16,
        [Uc1Encoder.BusRelease] = 17,
        [Uc1Encoder.BusRatio] = 14,
        [Uc1Encoder.BusHighPassFilter] = 15,
        [Uc1Encoder.BusMix] = 20,
        [Uc1Encoder.CompressorRatio] = 29,
        [Uc1Encoder.CompressorThreshold] = 28,
        [Uc1Encoder.CompressorRelease] = 27,
        [Uc1Encoder.GateRange] = 26,
        [Uc1Encoder.GateThreshold] = 25,
        [Uc1Encoder.GateRelease] = 23,
        [Uc1Encoder.GateHold] = 24,
        [Uc1Encoder.ScreenEncoder] = 21,
        [Uc1Encoder.ChannelEncoder] = 13
    };

    /// <summary>
    /// Switch to index in m_pushSwitches. The 24 entries use exactly indexes 8 to 31, so switches 0
    /// to 7 of the 32 are not bound to any control here.
    /// </summary>
    private static readonly Dictionary<Uc1Switch, int> s_switchIndex = new()
    {
        [Uc1Switch.FilterHighFrequencyBell] = 8,
        [Uc1Switch.FilterEqE] = 9,
        [Uc1Switch.FilterEqIn] = 10,
        [Uc1Switch.FilterLowFrequencyBell] = 11,
        [Uc1Switch.BusCompInOut] = 12,
        [Uc1Switch.ScreenBack] = 14,
        [Uc1Switch.ScreenConfirm] = 15,
        [Uc1Switch.ScreenRouting] = 16,
        [Uc1Switch.ScreenPresets] = 17,
        [Uc1Switch.ScreenControlRoom] = 18,
        [Uc1Switch.ScreenSearch] = 19,
        [Uc1Switch.ScreenEncoder] = 13,
        [Uc1Switch.CompressorFastAttack] = 20,
        [Uc1Switch.CompressorPeak] = 21,
        [Uc1Switch.CompressorDynamicsIn] = 22,
        [Uc1Switch.GateExp] = 23,
        [Uc1Switch.GateFastAttack] = 24,
        [Uc1Switch.ChannelPolarityInvert] = 25,
        [Uc1Switch.ChannelSCListen] = 26,
        [Uc1Switch.ChannelStripIn] = 30,
        [Uc1Switch.SoloClear] = 27,
        [Uc1Switch.Solo] = 28,
        [Uc1Switch.Cut] = 29,
        [Uc1Switch.Fine] = 31
    };

    /// <summary>
    /// Ring size per encoder. The three bus encoders with 7 LEDs are the ones given the 11/7 value
    /// gearing factor in MakeEncoderControls. A count of 0 makes GetMonoLedRing return an empty
    /// array, and MakeLedRingDisplay then returns null because it needs at least 2 LEDs.
    /// </summary>
    private static readonly Dictionary<Uc1Encoder, int> s_monoLedsPerEncoder = new()
    {
        [Uc1Encoder.BusThreshold] = 11,
        [Uc1Encoder.BusMakeup] = 11,
        [Uc1Encoder.BusAttack] = 7,
        [Uc1Encoder.BusRelease] = 7,
        [Uc1Encoder.BusRatio] = 7,
        [Uc1Encoder.FilterLowPass] = 11,
        [Uc1Encoder.FilterHighPass] = 11,
        [Uc1Encoder.FilterHighFrequencydB] = 11,
        [Uc1Encoder.FilterHighFrequencyKHz] = 11,
        [Uc1Encoder.FilterHighMidFrequencydB] = 11,
        [Uc1Encoder.FilterHighMidFrequencykHz] = 11,
        [Uc1Encoder.FilterHighMidFrequencyQ] = 11,
        [Uc1Encoder.FilterLowMidFrequencydB] = 11,
        [Uc1Encoder.FilterLowMidFrequencykHz] = 11,
        [Uc1Encoder.FilterLowMidFrequencyQ] = 11,
        [Uc1Encoder.FilterLowFrequencydB] = 11,
        [Uc1Encoder.FilterLowFrequencykHz] = 11,
        [Uc1Encoder.InputdB] = 11,
        [Uc1Encoder.OutputdB] = 11,
        [Uc1Encoder.BusHighPassFilter] = 11,
        [Uc1Encoder.BusMix] = 11,
        [Uc1Encoder.CompressorRatio] = 11,
        [Uc1Encoder.CompressorThreshold] = 11,
        [Uc1Encoder.CompressorRelease] = 11,
        [Uc1Encoder.GateRange] = 11,
        [Uc1Encoder.GateThreshold] = 11,
        [Uc1Encoder.GateRelease] = 11,
        [Uc1Encoder.GateHold] = 11,
        [Uc1Encoder.ScreenEncoder] = 0,
        [Uc1Encoder.ChannelEncoder] = 0 // Note: 0 here since we don't want segmented meter for chan screen encoder
    };

    /// <summary>
    /// LED indexes for each meter, listed in the same order as the segment levels they are passed
    /// with. Input and output left use the even indexes and right the odd ones, for example
    /// InputLeft is 160, 162 through 190. Comp and Gate count downward, so Comp's first level, -20,
    /// goes with LED 352 and its last, -3, with LED 348. The highest index here is 357, well under
    /// NumMonoLeds.
    /// </summary>
    private static readonly Dictionary<Uc1Meter, int[]> s_monoLedIndexesPerMeter = new()
    {
        [Uc1Meter.InputLeft] = [160, 162, 164, 166, 168, 170, 172, 174, 176, 178, 180, 182, 184, 186, 188, 190], // note last segment is offset (+1) from refdoc
        [Uc1Meter.InputRight] = [161, 163, 165, 167, 169, 171, 173, 175, 177, 179, 181, 183, 185, 187, 189, 191], // note last segment is offset (+1) from refdoc
        [Uc1Meter.OutputLeft] = [280, 282, 284, 286, 288, 290, 292, 294, 296, 298, 300, 302, 304, 306, 308, 310], // note last segment is offset (+1) from refdoc
        [Uc1Meter.OutputRight] = [281, 283, 285, 287, 289, 291, 293, 295, 297, 299, 301, 303, 305, 307, 309, 311], // note last segment is offset (+1) from refdoc
        [Uc1Meter.Comp] = [352, 351, 350, 349, 348],
        [Uc1Meter.Gate] = [357, 356, 355, 354, 353]
    };

    /// <summary>
    /// Brightness passed to each of the three seven-segment digits.
    /// </summary>
    private const double SegmentedDigitDisplayBrightnessPercentage = 35;

    /// <summary>
    /// Created in MakeDisplayControlsAndFunctions on display index 0, replayed by Resend and
    /// disposed in Dispose.
    /// </summary>
    private PRIRORA.LogitonixDisplay.DisplayControls.PluginTileDisplay m_display;

    private PRIRORA.DeviceManagement.AssignerControls.SegmentedDisplay m_segmentedDisplay;

    /// <summary>
    /// Shared by every filter, EQ, input, output, compressor and gate encoder. The bus compressor
    /// encoders use m_busCompValueDisplayTextFunction and the screen encoder uses
    /// m_extendedFunctionsValueDisplayTextFunction. All three must exist before MakeEncoderControls
    /// runs, or the encoders get null.
    /// </summary>
    private ValueDisplayTextFunction m_channelStripValueDisplayTextFunction;

    private ValueDisplayTextFunction m_busCompValueDisplayTextFunction;

    private ValueDisplayTextFunction m_extendedFunctionsValueDisplayTextFunction;

    /// <summary>
    /// Makes the disposal of this class's own fields happen once, however many times Dispose is
    /// called.
    /// </summary>
    private bool m_disposed;

    public PluginControllerTile(
        int tileId,
        PriroraDeviceManager tileManager,
        double defaultRedScalingFactor = 1.0,
        double defaultGreenScalingFactor = 1.0,
        double defaultBlueScalingFactor = 1.0)
        : base(tileId, PluginControllerTileType, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
    {
        // Must exist before MakeControls, because MakeMeterControls adds each meter driver to this
        // list.
        m_monoLedMeters = [];

        // Post-increment: this tile takes the current shared value and leaves the next one for the
        // following instance.
        TileRegular = s_tileRegular++;

        PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(PluginControllerTileRegularity, TileRegular));

        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating PluginControllerTile with id {tileId}");

        // These calls fill the base-class lists that every later step indexes, such as m_monoLeds,
        // m_pushSwitches, m_encoderDeltas and m_analogueMeters. Moving any Make call above them
        // would index empty lists.
        AddQuanoVias(NumDisplays, DisplayWidthPx, DisplayHeightPx);
        AddSwitches(NumSwitches);
        AddEncoders(NumEncoders);
        AddMonoLeds(NumMonoLeds);
        AddAnalogueMeters(NumAnalogueMeters);

        // Must come before MakeControls: the channel encoder takes m_segmentedDisplay as its LED
        // display. If it were still null, the null-coalescing step would fall back to a ring
        // lookup with a count of 0 and the encoder would get no display at all.
        MakeSevenSegmentDisplay();
        MakeControls();
        // Runs after the controls so the analogue meter and its control already exist when the
        // calibrator is attached.
        MakeFunctions();
        MakeTestFunctions();
    }

    public override void EnableTestMode(bool enable)
    {
        // The seven-segment display is switched before the base handles test mode for the rest of
        // the tile.
        m_segmentedDisplay.SetTestMode(enable);

        base.EnableTestMode(enable);
    }

    private void MakeControls()
    {
        // First, because the encoder controls built next take references to the value display
        // functions created here.
        MakeDisplayControlsAndFunctions();
        MakeEncoderControls();
        MakeSwitchControls();
        MakeLedControls();
        MakeMeterControls();

        // Registers the fine adjust trigger for the encoder controls that
        // MakeEncoderPositionAssignerControl stores when useFineAdjust is true.
        MakeTileFineAdjustTriggerControl("Logitonix.Pic.FineAdjustTrigger", PluginControllerTileRegularity, TileRegular);
    }

    private void MakeFunctions()
    {
        // The new calibrator is not stored by this tile. It uses analogue meter index 0 and the
        // six calibration levels.
        _ = new TileAnalogueMeterCalibrator(this, PluginControllerTileRegularity, TileRegular, 0, s_analogueMeterCalibrationPointLevels);
        // Builds the calibration-active function for the same regularity, regular and meter index
        // 0 as the calibrator above.
        TileAnalogueMeterCalibrator.BuildCalibrationActiveFunction(PluginControllerTileRegularity, TileRegular, 0);
    }

    private void MakeTestFunctions()
    {
        // One test mode instance serves the whole process, so every tile of this type adds its own
        // set of functions to it, each tagged with that tile's TileRegular.
        var testMode = Singleton<TestMode>.Instance;

        // One push switch test per switch bound in MakeSwitchControls, in the same order. The bus
        // in/out switch uses the variant that takes two extra arguments.
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.HF.BellSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Eq.ESwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Eq.InSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.LF.BellSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Logitonix.Pic.TestPushSwitchFunction.Bus.InOutSwitch", PluginControllerTileRegularity, TileRegular, 0, 1));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.BackSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.ConfirmSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.RoutingSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.PresetsSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.ControlRoomSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.SearchSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Screen.EncoderSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Compressor.FastAttackSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Compressor.PeakSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Compressor.DynamicsInSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.GateExp.ExpSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.GateExp.FastAttackSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Channel.PolarityInvertSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Channel.SCListenSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.Channel.StripInSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.SoloClearSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.SoloSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.CutSwitch", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestPushSwitchFunction("Logitonix.Pic.TestPushSwitchFunction.FineSwitch", PluginControllerTileRegularity, TileRegular));

        // One encoder test per encoder. The screen encoder alone uses the fader-and-meters test,
        // which is given the meter groups from s_testModeMeterSectionInfo.
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LowPassEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HighPassEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HF.dBEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HF.KHzEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HMF.dBEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HMF.kHzEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.HMF.QEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LMF.dBEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LMF.kHzEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LMF.QEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LF.dBEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.LF.kHzEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Input.dBEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Output.dBEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.ThresholdEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.MakeupEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.AttackEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.ReleaseEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.RatioEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.HighPassFilterEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Bus.MixEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Compressor.RatioEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Compressor.ThresholdEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Compressor.ReleaseEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.RangeEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.ThresholdEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.ReleaseEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.GateExp.HoldEncoder", PluginControllerTileRegularity, TileRegular));
        testMode.AddFunction(new TestFaderAndMetersFunction("Logitonix.Pic.TestEncoderFunction.Screen.Encoder", PluginControllerTileRegularity, TileRegular, 0, s_testModeMeterSectionInfo));
        testMode.AddFunction(new TestEncoderAndFlagFunction("Logitonix.Pic.TestEncoderFunction.Screen.ChannelEncoder", PluginControllerTileRegularity, TileRegular));
    }

    private void MakeMeterControls()
    {
        // Drives the only analogue meter over the range -20 to 0, the same span as
        // s_analogueMeterCalibrationPointLevels.
        var analogueMeterDriver = new PRIRORA.DeviceManagement.IO.AnalogueMeter.AnalogueMeterDriver(
            m_analogueMeters[0],
            -20,
            0,
            0.0);

        var analogueCompMeterControl = new AnalogueCompMeterControl(
            "Logitonix.Pic.Bus.AnalogueMeter",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            analogueMeterDriver);

        AddControl(analogueCompMeterControl);

        // Dims the analogue meter's backlight by SectionOutAnalogueMeterDimFactor through its own
        // dimmer.
        analogueCompMeterControl.BacklightControl.RegisterLedDimmer(new LedDrivenLedDimmer("Logitonix.Pic.BusCompBypassMeterDimmer", PluginControllerTileRegularity, TileRegular, 0, SectionOutAnalogueMeterDimFactor));

        // Meters

        var inputLeftMeterDriver = new SegmentedMeterMonoLed(s_inputLeftMeter.Segments, GetMonoLedArrayForMeter(Uc1Meter.InputLeft).ToList(), false, null, null, null);
        // Input and output drivers are built with the flag false and no intensity table, unlike
        // the compressor and gate drivers further down.
        var inputRightMeterDriver = new SegmentedMeterMonoLed(s_inputRightMeter.Segments, GetMonoLedArrayForMeter(Uc1Meter.InputRight).ToList(), false, null, null, null);

        // Left and right are passed as parallel arrays, so the MeterInfo at each position is
        // paired with the driver at the same position.
        AddControl(
            new SignalMeterAssignerControl(
                "Logitonix.Pic.Meter.Input.Signal",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                [s_inputLeftMeter, s_inputRightMeter],
                [inputLeftMeterDriver, inputRightMeterDriver],
                true));

        // Added so PerformTileSpecificInit can set its brightness; the same is done for every
        // driver built here.
        m_monoLedMeters.Add(inputLeftMeterDriver);
        m_monoLedMeters.Add(inputRightMeterDriver);

        var outputLeftMeterDriver = new SegmentedMeterMonoLed(s_outputLeftMeter.Segments, GetMonoLedArrayForMeter(Uc1Meter.OutputLeft).ToList(), false, null, null, null);
        var outputRightMeterDriver = new SegmentedMeterMonoLed(s_outputRightMeter.Segments, GetMonoLedArrayForMeter(Uc1Meter.OutputRight).ToList(), false, null, null, null);

        AddControl(
            new SignalMeterAssignerControl(
                "Logitonix.Pic.Meter.Output.Signal",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                [s_outputLeftMeter, s_outputRightMeter],
                [outputLeftMeterDriver, outputRightMeterDriver],
                true));

        m_monoLedMeters.Add(outputLeftMeterDriver);
        m_monoLedMeters.Add(outputRightMeterDriver);

        // Built with the flag true, the nine intermediate intensities and the virtual last segment
        // level, over the five compressor LEDs in descending index order.
        var compMeterDriver = new SegmentedMeterMonoLed(
            s_compMeter.Segments,
            GetMonoLedArrayForMeter(Uc1Meter.Comp).ToList(),
            true,
            s_dynMeterIntermediateIntensities,
            null,
            s_channelDynamicsVirtualLastSegmentLevel);

        AddControl(new CompMeterAssignerControl("Logitonix.Pic.Meter.Comp.Signal", PluginControllerTileRegularity, TileRegular, 0, s_compMeter, compMeterDriver));

        m_monoLedMeters.Add(compMeterDriver);

        // Same setup as the compressor meter, over the five gate LEDs from 357 down to 353.
        var gateMeterDriver = new SegmentedMeterMonoLed(
            s_gateMeter.Segments,
            GetMonoLedArrayForMeter(Uc1Meter.Gate).ToList(),
            true,
            s_dynMeterIntermediateIntensities,
            null,
            s_channelDynamicsVirtualLastSegmentLevel);

        AddControl(new GateMeterAssignerControl("Logitonix.Pic.Meter.Gate.Signal", PluginControllerTileRegularity, TileRegular, 0, s_gateMeter, gateMeterDriver));

        m_monoLedMeters.Add(gateMeterDriver);
    }

    private void MakeSevenSegmentDisplay()
    {
        // Passed in order hundreds, tens, ones. Each digit takes eight consecutive mono LEDs:
        // hundreds 0 to 7, tens 8 to 15, ones 16 to 23.
        var sevenSegmentDigits = new[]
        {
            MakeSevenSegmentDigit(Uc1SevenSegmentDisplay.HundredUnit),
            MakeSevenSegmentDigit(Uc1SevenSegmentDisplay.TenUnit),
            MakeSevenSegmentDigit(Uc1SevenSegmentDisplay.OneUnit)
        };

        m_segmentedDisplay = new PRIRORA.DeviceManagement.AssignerControls.SegmentedDisplay(sevenSegmentDigits);
    }

    private void MakeDisplayControlsAndFunctions()
    {
        // The tile has one pixel display, so it uses index 0.
        m_display = new PluginTileDisplay(this, QuanoViaAtIndex(0));

        // All three value display functions are created the same way, with index 0 and the value
        // 3000; only the name differs.
        m_channelStripValueDisplayTextFunction = new ValueDisplayTextFunction(
            "Logitonix.Pic.Screen.Display.ChanStripValueDisplay",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            3000);

        m_busCompValueDisplayTextFunction = new ValueDisplayTextFunction(
            "Logitonix.Pic.Screen.Display.BusCompValueDisplay",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            3000);

        m_extendedFunctionsValueDisplayTextFunction = new ValueDisplayTextFunction(
            "Logitonix.Pic.Screen.Display.ExtendedFunctionsValueDisplay",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            3000);
    }

    private void MakeEncoderControls()
    {
        // Dimmers are objects that can be shared. filtersBypassDimmer is registered on both the
        // low pass and high pass rings, while each of those gets its own per-filter dimmer.
        var filtersBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.FiltersBypassDimmer", PluginControllerTileRegularity, TileRegular, 0, SectionOutLedRingDimFactor);
        var filterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.LowPassFilter.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, FilterOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.LowPassFilterEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterLowPass,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, filtersBypassDimmer]));

        // The filterDimmer variable is reassigned before each filter or band, so the encoders that
        // follow share the new instance and the earlier ones keep the old one.
        filterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.HighPassFilter.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, FilterOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.HighPassFilterEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterHighPass,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, filtersBypassDimmer]));

        // eqDimmer is shared by all four EQ bands. filterDimmer is reassigned per band, so the HF
        // dB and kHz rings share one band dimmer and HMF's three encoders share the next.
        var eqDimmer = new LedDrivenLedDimmer("Logitonix.Pic.EqBypassDimmer", PluginControllerTileRegularity, TileRegular, 0, SectionOutLedRingDimFactor);
        filterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.HF.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, FilterOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.HF.dBEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterHighFrequencydB,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.HF.KHzEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterHighFrequencyKHz,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        filterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.HMF.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, FilterOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.HMF.dBEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterHighMidFrequencydB,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.HMF.kHzEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterHighMidFrequencykHz,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.HMF.QEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterHighMidFrequencyQ,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        filterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.LMF.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, FilterOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.LMF.dBEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterLowMidFrequencydB,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.LMF.kHzEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterLowMidFrequencykHz,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.LMF.QEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterLowMidFrequencyQ,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        filterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.LF.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, FilterOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.LF.dBEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterLowFrequencydB,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.LF.kHzEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.FilterLowFrequencykHz,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [filterDimmer, eqDimmer]));

        // Input and output both share gainTrimDimmer, and each also gets its own zero-gain dimmer
        // through the reassigned meterDimmer variable.
        var gainTrimDimmer = new LedDrivenLedDimmer("Logitonix.Pic.InputOutputTrimsBypassDimmer", PluginControllerTileRegularity, TileRegular, 0, SectionOutLedRingDimFactor);

        var meterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.InputGain.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, ZeroGainLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Input.dBEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.InputdB,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [meterDimmer, gainTrimDimmer]));

        meterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.OutputGain.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, ZeroGainLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Output.dBEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.OutputdB,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [meterDimmer, gainTrimDimmer]));

        // Shared by all six bus compressor encoders; only the makeup encoder adds a second,
        // zero-gain dimmer.
        var busCompDimmer = new LedDrivenLedDimmer("Logitonix.Pic.BusCompBypassDimmer", PluginControllerTileRegularity, TileRegular, 0, SectionOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.ThresholdEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusThreshold,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                dimmers: [busCompDimmer]));

        meterDimmer = new LedDrivenLedDimmer("Logitonix.Pic.Bus.MakeupGain.EncoderDimmer", PluginControllerTileRegularity, TileRegular, 0, ZeroGainLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.MakeupEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusMakeup,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                dimmers: [busCompDimmer, meterDimmer]));

        // About 1.571, the ratio of an 11-LED ring to a 7-LED ring. It is given only to attack,
        // release and ratio, the three bus encoders whose rings have 7 LEDs.
        var busCompValueDisplayRatio = 11.0 / 7;
        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.AttackEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusAttack,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                valueGearingFactor: busCompValueDisplayRatio,
                dimmers: [busCompDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.ReleaseEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusRelease,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                valueGearingFactor: busCompValueDisplayRatio,
                dimmers: [busCompDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.RatioEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusRatio,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                valueGearingFactor: busCompValueDisplayRatio,
                dimmers: [busCompDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.HighPassFilterEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusHighPassFilter,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                dimmers: [busCompDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Bus.MixEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.BusMix,
                legendOrValueDisplay: m_busCompValueDisplayTextFunction,
                dimmers: [busCompDimmer]));

        // Shared by all three compressor and all four gate encoders.
        var dynamicsBypassDimmer = new LedDrivenLedDimmer("Logitonix.Pic.DynBypassDimmer", PluginControllerTileRegularity, TileRegular, 0, SectionOutLedRingDimFactor);

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Compressor.RatioEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.CompressorRatio,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Compressor.ThresholdEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.CompressorThreshold,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Compressor.ReleaseEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.CompressorRelease,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.GateExp.RangeEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.GateRange,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.GateExp.ThresholdEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.GateThreshold,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.GateExp.ReleaseEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.GateRelease,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.GateExp.HoldEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.GateHold,
                legendOrValueDisplay: m_channelStripValueDisplayTextFunction,
                dimmers: [dynamicsBypassDimmer]));

        // The screen encoder has 0 ring LEDs, so the null LED display leads to a null display. It
        // has no dimmers, is detented, uses half value gearing, and stays in the fine adjust set
        // by default.
        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Screen.Encoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.ScreenEncoder,
                ledDisplay: null,
                legendOrValueDisplay: m_extendedFunctionsValueDisplayTextFunction,
                detented: true,
                valueGearingFactor: 0.5));

        // Shows its value on the three-digit seven-segment display instead of a ring, has no
        // legend or value text, and is kept out of the fine adjust set.
        AddControl(
            MakeEncoderPositionAssignerControl(
                "Logitonix.Pic.Screen.ChannelEncoder.Position",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                Uc1Encoder.ChannelEncoder,
                ledDisplay: m_segmentedDisplay,
                legendOrValueDisplay: null,
                useFineAdjust: false,
                detented: true));
    }

    /// <summary>
    /// Binds the 24 switches with their LEDs from s_monoLedSwitchIndex. The screen back, confirm
    /// and encoder switches have no LED and pass null.
    /// </summary>
    private void MakeSwitchControls()
    {
        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.HF.BellSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.FilterHighFrequencyBell),
            GetMonoLed(Uc1Switch.FilterHighFrequencyBell)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Eq.ESwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.FilterEqE),
            GetMonoLed(Uc1Switch.FilterEqE)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Eq.InSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.FilterEqIn),
            GetMonoLed(Uc1Switch.FilterEqIn)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.LF.BellSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.FilterLowFrequencyBell),
            GetMonoLed(Uc1Switch.FilterLowFrequencyBell)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Bus.InOutSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.BusCompInOut),
            GetMonoLed(Uc1Switch.BusCompInOut)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.BackSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenBack),
            null));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.ConfirmSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenConfirm),
            null));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.RoutingSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenRouting),
            GetMonoLed(Uc1Switch.ScreenRouting)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.PresetsSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenPresets),
            GetMonoLed(Uc1Switch.ScreenPresets)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.ControlRoomSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenControlRoom),
            GetMonoLed(Uc1Switch.ScreenControlRoom)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.SearchSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenSearch),
            GetMonoLed(Uc1Switch.ScreenSearch)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Screen.EncoderSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ScreenEncoder),
            null));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Compressor.FastAttackSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.CompressorFastAttack),
            GetMonoLed(Uc1Switch.CompressorFastAttack)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Compressor.PeakSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.CompressorPeak),
            GetMonoLed(Uc1Switch.CompressorPeak)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Compressor.DynamicsInSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.CompressorDynamicsIn),
            GetMonoLed(Uc1Switch.CompressorDynamicsIn)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.GateExp.ExpSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.GateExp),
            GetMonoLed(Uc1Switch.GateExp)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.GateExp.FastAttackSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.GateFastAttack),
            GetMonoLed(Uc1Switch.GateFastAttack)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Channel.PolarityInvertSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ChannelPolarityInvert),
            GetMonoLed(Uc1Switch.ChannelPolarityInvert)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Channel.SCListenSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ChannelSCListen),
            GetMonoLed(Uc1Switch.ChannelSCListen)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.Channel.StripInSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.ChannelStripIn),
            GetMonoLed(Uc1Switch.ChannelStripIn)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.SoloClearSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.SoloClear),
            GetMonoLed(Uc1Switch.SoloClear)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.SoloSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.Solo),
            GetMonoLed(Uc1Switch.Solo)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.CutSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.Cut),
            GetMonoLed(Uc1Switch.Cut)));

        AddPressModesAssignerControlCreator(new(
            this,
            "Logitonix.Pic.FineSwitch",
            PluginControllerTileRegularity,
            TileRegular,
            0,
            GetSwitch(Uc1Switch.Fine),
            GetMonoLed(Uc1Switch.Fine)));
    }

    private void MakeLedControls()
    {
        // The BusComp LED has no switch of its own, so it is bound here as a standalone LED
        // control through s_monoLedIndex.
        AddControl(
            new LedAssignerControl(
                "Logitonix.Pic.Screen.BusCompLed",
                PluginControllerTileRegularity,
                TileRegular,
                0,
                GetMonoLed(Uc1Led.BusComp)));
    }

    // High-level control construction methods
    private EncoderPositionAssignerControl MakeEncoderPositionAssignerControl(
        string name,
        AssignerRegularity regularity,
        int regular,
        int index,
        Uc1Encoder uc1Encoder,
        IDisplayer ledDisplay = null,
        IDisplaysLegendOrValue legendOrValueDisplay = null,
        bool useFineAdjust = true,
        bool detented = false,
        bool speedVariableValueGearing = true,
        bool speedVariableScrollGearing = true,
        bool nullSensitiveGearing = true,
        double valueGearingFactor = 1.0,
        IReadOnlyList<ILedDimmer> dimmers = null)
    {
        // A caller's display wins. Otherwise a ring is built from the encoder's LEDs, which can
        // itself be null when the encoder has fewer than 2 ring LEDs.
        var display = ledDisplay ?? MakeLedRingDisplay(uc1Encoder);

        // Takes the encoder's delta input; the second input argument is always null from this
        // tile.
        var resultControl = new EncoderPositionAssignerControl(
            name,
            regularity,
            regular,
            index,
            GetEncoderDelta(uc1Encoder),
            null,
            legendOrValueDisplay,
            display,
            detented,
            speedVariableValueGearing,
            speedVariableScrollGearing,
            nullSensitiveGearing,
            valueGearingFactor);

        // Stored controls are the ones the tile's fine adjust trigger acts on; the channel encoder
        // passes false to stay out of that set.
        if (useFineAdjust)
        {
            StoreForTileFineAdjust(resultControl);
        }

        // Dimmers are registered only on LED rings. A segmented or null display ignores any
        // dimmers passed, but neither of the encoders that use those displays passes any.
        if (dimmers is not null
            && display is LedRingDisplay rd)
        {
            foreach (var dimmer in dimmers)
            {
                rd.RegisterLedDimmer(dimmer);
            }
        }

        return resultControl;
    }

    // Low-level control construction methods
    private LedRingDisplay MakeLedRingDisplay(Uc1Encoder uc1Encoder)
    {
        LedRingDisplay ledRingDisplay = null;

        var ledRing = GetMonoLedRing(uc1Encoder);

        // The null-conditional comparison is false for a null array. An empty array or a single
        // LED also yields a null display, so an encoder with a count of 0 gets no ring.
        if (ledRing?.Length > 1)
        {
            ledRingDisplay = new LedRingDisplay(ledRing, s_ledRingLedBrightnessPercentages);
        }

        return ledRingDisplay;
    }

    private TileInput GetSwitch(Uc1Switch uc1Switch)
    {
        var switchIndex = GetSwitchIndex(uc1Switch);

        // Only the upper bound is asserted. GetSwitchIndex returns 0 for an unmapped switch after
        // its failure call, so execution that carries on past that call reads switch 0.
        PriroraAssert.Assert(switchIndex < m_pushSwitches.Count, $"Invalid switch index for {uc1Switch} switch");

        return m_pushSwitches[switchIndex];
    }

    private TileInput GetEncoderDelta(Uc1Encoder uc1Encoder)
    {
        var encoderDeltaIndex = GetEncoderDeltaIndex(uc1Encoder);

        // Same pattern as GetSwitch: an unmapped encoder comes back as index 0 and then reads the
        // first delta input.
        PriroraAssert.Assert(encoderDeltaIndex < m_encoderDeltas.Count, $"Invalid encoder delta index for {uc1Encoder} encoder");

        return m_encoderDeltas[encoderDeltaIndex];
    }

    private MonoLed GetMonoLed(Uc1Switch uc1Switch)
    {
        var monoLedIndex = GetMonoLedIndex(uc1Switch);

        // GetMonoLedIndex returns -1 for an unmapped switch, so this range check fails, the
        // assertion reports it, and null is returned.
        if (monoLedIndex >= 0 && monoLedIndex < m_monoLeds.Count)
        {
            return m_monoLeds[monoLedIndex];
        }

        PriroraAssert.Assert(condition: false, $"Invalid MonoLed index for {uc1Switch} switch");

        return null;
    }

    private MonoLed GetMonoLed(Uc1Led uc1Led)
    {
        var monoLedIndex = GetMonoLedIndex(uc1Led);

        // Same handling as the switch overload: an index of -1 or one past the end ends in the
        // assertion and a null LED.
        if (monoLedIndex >= 0 && monoLedIndex < m_monoLeds.Count)
        {
            return m_monoLeds[monoLedIndex];
        }

        PriroraAssert.Assert(condition: false, $"Invalid MonoLed index for {uc1Led} LED");

        return null;
    }

    private MonoLed[] GetMonoLedRing(Uc1Encoder uc1Encoder)
    {
        // Grab the necessary number of mono leds for this encoder.
        var numLeds = GetNumMonoLedsForEncoder(uc1Encoder);

        // Returns before looking up the base index. Screen and channel encoders have a count of 0
        // and no base entry, so looking them up would reach the failure path.
        if (numLeds == 0)
        {
            return [];
        }

        var baseIndex = GetMonoLedIndex(uc1Encoder);

        // The whole ring must fit: for GateHold, 391 + 11 - 1 = 401, which is under 416. If any
        // part would fall off the end, the tile gets no partial ring, only the assertion and an
        // empty array.
        if (baseIndex >= 0 && baseIndex + numLeds - 1 < m_monoLeds.Count)
        {
            var ledRing = new MonoLed[numLeds];

            for (int i = 0; i < numLeds; ++i)
            {
                PriroraAssert.Assert(baseIndex + i < m_monoLeds.Count, $"Invalid MonoLed index for {uc1Encoder} encoder index {i}");

                ledRing[i] = m_monoLeds[baseIndex + i];
            }

            return ledRing;
        }

        PriroraAssert.Assert(condition: false, $"Invalid MonoLed indices for {uc1Encoder} Encoder");

        return [];
    }

    private int[] GetMonoLedIndexesForMeter(Uc1Meter uc1Meter)
    {
        if (s_monoLedIndexesPerMeter.TryGetValue(uc1Meter, out var monoLedIndexes))
        {
            return monoLedIndexes;
        }

        // An unknown meter gets an empty index list, which produces an empty LED array for its
        // driver.
        PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndexesForMeter {uc1Meter}");

        return [];
    }

    private MonoLed[] GetMonoLedArrayForMeter(Uc1Meter uc1Meter)
    {
        var monoLedIndexes = GetMonoLedIndexesForMeter(uc1Meter);
        var result = new MonoLed[monoLedIndexes.Length];

        for (int i = 0; i < monoLedIndexes.Length; i++)
        {
            // Indexes are used directly; every one in s_monoLedIndexesPerMeter is at most 357,
            // inside the 416 LEDs added in the constructor.
            result[i] = m_monoLeds[monoLedIndexes[i]];
        }

        return result;
    }

    private SegmentedDigit MakeSevenSegmentDigit(Uc1SevenSegmentDisplay sevenSegDisplay)
    {
        // Each digit is eight consecutive LEDs, passed in index order with the shared brightness.
        // An unknown enum value hits the failure call and returns null.
        switch (sevenSegDisplay)
        {
            case Uc1SevenSegmentDisplay.OneUnit:
                return new(
                    m_monoLeds[16],
                    m_monoLeds[17],
                    m_monoLeds[18],
                    m_monoLeds[19],
                    m_monoLeds[20],
                    m_monoLeds[21],
                    m_monoLeds[22],
                    m_monoLeds[23],
                    SegmentedDigitDisplayBrightnessPercentage);

            case Uc1SevenSegmentDisplay.TenUnit:
                return new(
                     m_monoLeds[8],
                     m_monoLeds[9],
                     m_monoLeds[10],
                     m_monoLeds[11],
                     m_monoLeds[12],
                     m_monoLeds[13],
                     m_monoLeds[14],
                     m_monoLeds[15],
                     SegmentedDigitDisplayBrightnessPercentage);

            case Uc1SevenSegmentDisplay.HundredUnit:
                return new(
                    m_monoLeds[0],
                    m_monoLeds[1],
                    m_monoLeds[2],
                    m_monoLeds[3],
                    m_monoLeds[4],
                    m_monoLeds[5],
                    m_monoLeds[6],
                    m_monoLeds[7],
                    SegmentedDigitDisplayBrightnessPercentage);

            default:
                PriroraAssert.Fail("Unknown seven segment display");

                return null;
        }
    }

    private int GetSwitchIndex(Uc1Switch uc1Switch)
    {
        // A miss returns 0, which is also a valid switch index, so the failure call is the only
        // signal.
        if (s_switchIndex.TryGetValue(uc1Switch, out var result))
        {
            return result;
        }

        PriroraAssert.Fail("Invalid element for UC1 GetSwitchIndex");

        return 0;
    }

    private int GetEncoderDeltaIndex(Uc1Encoder uc1Encoder)
    {
        if (s_encoderDeltaIndex.TryGetValue(uc1Encoder, out var result))
        {
            return result;
        }

        PriroraAssert.Fail("Invalid element for UC1 GetEncoderDeltaIndex");

        return 0;
    }

    private int GetMonoLedIndex(Uc1Switch uc1Switch)
    {
        // The LED lookups return -1 on a miss, unlike the switch and encoder lookups, so
        // GetMonoLed's range check can reject it.
        if (s_monoLedSwitchIndex.TryGetValue(uc1Switch, out var result))
        {
            return result;
        }

        PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndex for switch {uc1Switch}");

        return -1;
    }

    private int GetMonoLedIndex(Uc1Led uc1Led)
    {
        if (s_monoLedIndex.TryGetValue(uc1Led, out var result))
        {
            return result;
        }

        PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndex for LED {uc1Led}");

        return -1;
    }

    private int GetMonoLedIndex(Uc1Encoder uc1Encoder)
    {
        if (s_monoLedEncoderIndex.TryGetValue(uc1Encoder, out var result))
        {
            return result;
        }

        PriroraAssert.Fail($"Invalid element for UC1 GetMonoLedIndex for encoder {uc1Encoder}");

        return -1;
    }

    private int GetNumMonoLedsForEncoder(Uc1Encoder uc1Encoder)
    {
        // A miss returns 0, which GetMonoLedRing treats as an encoder with no ring.
        if (s_monoLedsPerEncoder.TryGetValue(uc1Encoder, out var result))
        {
            return result;
        }

        PriroraAssert.Fail($"Invalid element for UC1 GetNumMonoLedsForEncoder {uc1Encoder}");

        return 0;
    }

    public override sealed void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
    {
        // The requested percentage is doubled before clamping, so any request of 50 or more gives
        // full intensity.
        const float brightnessScalingFactor = 2;

        surfaceIntensityPercentage *= brightnessScalingFactor;

        // Clamps to 0 to 100 and scales to 0 to 255. For example, 30 becomes 60 after doubling,
        // then 60 * 2.55 = 153; a request of 70 becomes 140, is clamped to 100, and gives 255.
        var levelToScale = (ushort)Math.Round(RangeLimitHelper.RangeLimit(surfaceIntensityPercentage, 0.0, 100.0) * 2.55);
        // A single message carries one level for the whole tile's hardware LED channels.
        var msg = TxMessage.Allocate(MsgTypeGlobalMonoLedIntensity);

        // Used to set the intensities of all the Hardware PWM channels
        msg.AddUShort(levelToScale);
        msg.End();

        // Queued under a fixed key rather than sent at once.
        QueueForSend("TileMonoGlobalIntensity", msg);
    }

    public override void Resend()
    {
        // The base resends its state first, then the pixel display replays its latest values.
        base.Resend();

        m_display.ResendLatestValues();
    }

    protected override void PerformTileSpecificInit()
    {
        foreach (var meter in m_monoLedMeters)
        {
            // Meter brightness is set here, during tile init, for every driver collected in
            // m_monoLedMeters.
            meter.SetMeterBrightnessPercentage(100f);
        }
    }

    protected override void Dispose(bool canDisposeManagedResources)
    {
        // The base is called on every Dispose call; only this class's own fields are guarded by
        // m_disposed.
        base.Dispose(canDisposeManagedResources);

        // only called once (even if called multiple times)
        if (!m_disposed)
        {
            // Null-conditional calls cover a tile whose constructor stopped before these objects
            // were created.
            m_display?.Dispose();
            m_channelStripValueDisplayTextFunction?.Dispose();
            m_busCompValueDisplayTextFunction?.Dispose();
            m_extendedFunctionsValueDisplayTextFunction?.Dispose();

            m_disposed = true;
        }
    }

    /// <summary>
    /// The tile has one firmware module, index 0, the only index TryGetTileFirmwareFilename
    /// accepts.
    /// </summary>
    protected sealed override List<byte> FirmwareModuleIndexes => [0];

    protected override bool TryGetTileFirmwareFilename(byte moduleIndex, out string firmwareFilename)
    {
        // Module 0 maps to the firmware file constant. Any other index hits the failure call and
        // returns false with a null file name, skipping the path step.
        switch (moduleIndex)
        {
            case 0:
                firmwareFilename = XmosFirmwareBinFile;
                break;

            default:
                PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");

                firmwareFilename = null;

                return false;
        }

        // Builds the full path as the executable's directory, then TileFirmware, then the file
        // name.
        firmwareFilename = System.IO.Path.Combine(ProcessUtil.ExecutableDirectory, "TileFirmware", firmwareFilename);

        return true;
    }

    void IHibernates.SetHibernation(HibernationState hibernationState)
    {
        // The explicit interface call goes straight to the base hibernation handling, with nothing
        // tile-specific added.
        base.SetHibernation(hibernationState);
    }

    /// <summary>
    /// All 24 members have an entry in s_switchIndex; all but ScreenBack, ScreenConfirm and
    /// ScreenEncoder have one in s_monoLedSwitchIndex.
    /// </summary>
    private enum Uc1Switch
    {
        FilterHighFrequencyBell,
        FilterEqE,
        FilterEqIn,
        FilterLowFrequencyBell,
        BusCompInOut,
        ScreenBack,
        ScreenConfirm,
        ScreenRouting,
        ScreenPresets,
        ScreenControlRoom,
        ScreenSearch,
        ScreenEncoder,
        CompressorFastAttack,
        CompressorPeak,
        CompressorDynamicsIn,
        GateExp,
        GateFastAttack,
        ChannelPolarityInvert,
        ChannelSCListen,
        ChannelStripIn,
        SoloClear,
        Solo,
        Cut,
        Fine
    }

    /// <summary>
    /// All 30 members appear in s_encoderDeltaIndex and s_monoLedsPerEncoder; ScreenEncoder and
    /// ChannelEncoder are the only ones missing from s_monoLedEncoderIndex.
    /// </summary>
    private enum Uc1Encoder
    {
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
        InputdB,
        OutputdB,
        BusThreshold,
        BusMakeup,
        BusAttack,
        BusRelease,
        BusRatio,
        BusHighPassFilter,
        BusMix,
        CompressorRatio,
        CompressorThreshold,
        CompressorRelease,
        GateRange,
        GateThreshold,
        GateRelease,
        GateHold,
        ScreenEncoder,
        ChannelEncoder
    }

    /// <summary>
    /// Each member keys one LED index list in s_monoLedIndexesPerMeter.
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
    /// These values are used only to pick a case in MakeSevenSegmentDigit; their numeric values are
    /// never used as LED indexes.
    /// </summary>
    private enum Uc1SevenSegmentDisplay
    {
        OneUnit,
        TenUnit,
        HundredUnit
    }

    /// <summary>
    /// Its only member maps to LED 414 through s_monoLedIndex.
    /// </summary>
    private enum Uc1Led
    {
        BusComp
    }
}
