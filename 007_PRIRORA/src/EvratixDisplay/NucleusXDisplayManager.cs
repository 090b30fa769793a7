/*
 * Drives the eight-strip LCD graphics of one NucleusX tile. The constructor registers tile-wide
 * and per-strip assigner controls with the PriroraDevice, and their handlers turn incoming values
 * into display fields. Handlers write under one lock into m_currentInfo, the full last-known
 * state, and mark changed fields in m_updateInfo, where null means nothing to send. They then
 * signal a background thread. That thread waits 40 ms so bursts coalesce, snapshots and clears
 * m_updateInfo, and turns each non-null field into a graphics-object message queued on the device.
 * ResendLatestValues copies the whole current state into the pending set so everything is sent
 * again.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik.Laws;
using System.Collections.Generic;
using System.Linq;
using System;
using PRIRORA.DisplayUtils;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.EvratixDisplay.DisplayControls;
using PRIRORA.LogitonixDisplay;
using PRIRORA.LogitonixDisplay.DisplayControls;
using Enum=System.Enum;
using Convert=System.Convert;
using Char=System.Char;
using PRIRORA.AssignerLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Owns one background thread and three UpdateInfo instances, and holds a wait handle that
    /// Dispose releases. The public Send methods build and queue a message directly. The private
    /// handlers only stage values for the thread to send later.
    /// </summary>
    public class NucleusXDisplayManager : IDisposable
    {
        #region Private Data Members

        /// <summary>
        /// Static, so every manager instance writes to the same named trace source.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(NucleusXDisplayManager), SourceLevels.Warning);

        /// <summary>
        /// Strip count per tile. Each per-strip array has this many entries, and the signal meter
        /// arrays have twice as many, one per leg. Each bitfield byte uses bits 0 to 7, one bit per
        /// strip.
        /// </summary>
        private const int NumScreens = 8;
        /// <summary>
        /// Character limits per string object. The matching Send method truncates longer text to
        /// its limit and logs a warning. TopStringMaxLength is also passed to the TopString control
        /// as its maxLegendLength.
        /// </summary>
        public const int TopStringMaxLength = 16;
        private const int TrackNameMaxLength = 8;
        private const int FaderGainStringMaxLength = 10;
        public const int LowStringMaxLength = 19;
        private const int ChanSlotStringMaxLength = 3;
        public const int ChannelTypeStringMaxLength = 4;
        
        // Don't exceed NC_UF8_TX_MAX_STRING_LENGTH - STRING_MESSAGE_BASE_INFO_LENGTH in tempest/ncGraphics/ncUf8Packets.h
        public const int HuiChanModeLowStringFirstSectionLength = 12;
        public const int PluginModeLowStringFirstSectionLength = 11;
        public const int PluginModeTrackNameMaxLength = 8;


        // Comp range starts just above zero
        private const double BusCompMeterMinLevel = 0; 

        // Comp range ends 20dB below zero
        private const double BusCompMeterMaxLevel = -20.0;

        /// <summary>
        /// Target for every outgoing graphics message and the registry for every control created in
        /// the constructor.
        /// </summary>
        private readonly PriroraDevice m_priroraDevice;

        /// <summary>
        /// Full last-known display state. Init fills every field and no handler ever writes null,
        /// so the assertions that its fields are non-null hold. Handlers compare against it to drop
        /// repeated values, and ResendLatestValues and the end of test mode copy it wholesale.
        /// </summary>
        private readonly UpdateInfo m_currentInfo;
        /// <summary>
        /// Pending changes since the thread's last snapshot, where a null field means nothing to
        /// send. String arrays here are sparse: a null entry is an unchanged strip. Enum, bar and
        /// meter fields point at m_currentInfo's own arrays, so they are read only under the lock.
        /// It starts fully initialised, so the first wake-up sends every default value.
        /// </summary>
        private readonly UpdateInfo m_updateInfo;
        /// <summary>
        /// Fallback values used when a handler receives null event args. Nothing writes to it after
        /// Init.
        /// </summary>
        private readonly UpdateInfo m_defaultInfo;
        /// <summary>
        /// Auto-reset event, so many Update calls before the thread wakes collapse into one
        /// wake-up. The 40 ms sleep after waking widens that window.
        /// </summary>
        private readonly AutoResetEvent m_doUpdateResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Guards all three UpdateInfo instances. It is held only for short field reads and copies
        /// and never while a message is built or queued.
        /// </summary>
        private readonly object m_currentAndUpdateInfoLock = new object();
        private bool m_disposed;

        // LCD Top Switch Assignments
        private readonly LgxControlDisplayer[] m_topSwitchStateDisplayers =
            Enumerable.Repeat((LgxControlDisplayer)null, NumScreens).ToArray();

        // LCD Low zone parameters
        private readonly ILaw[] m_barValueLaws = new ILaw[NumScreens];
        /// <summary>
        /// Per-strip law and prepare data. LowBarValuePrepared stores them and LowBarValueUpdated
        /// reads them to scale real values into bar values. Both arrays are guarded together by
        /// m_barValuesLock, so a reader never pairs one prepare's law with another prepare's data.
        /// </summary>
        private readonly PrepareEventArgs[] m_barValuePrepareData = new PrepareEventArgs[NumScreens];
        /// <summary>
        /// Separate from m_currentAndUpdateInfoLock. The bar-value handlers take the two locks one
        /// after the other and never hold both at once.
        /// </summary>
        private readonly object m_barValuesLock = new object();

        // List of meters on the NucleusX_Display tile which are driven by control values
        // In particular list is Signal ChanStrip Meter, Dynamics ChanStrip Meter, HUI/MCU Meter.
        private static readonly MeterInfo s_signalMeterInfo = new MeterInfo
        {
            Name = "LCD ChanStrip Signal",
            Segments = Enumerable.Range(0, 31)
                .Select(curIndex => (curIndex - 30) * 2.0)
                .ToArray()
        };

        /// <summary>
        /// Built from five full levels plus an assumed top level of 0. Each of the five gaps gives
        /// its lower level, then points at 22.5, 45, 67.5 and 90 percent of the gap, 25 segments in
        /// all. For example, the -20 to -14 gap gives -20, -18.65, -17.3, -15.95 and -14.6. The 0
        /// itself is never a segment. The signal meter above instead has 31 segments from -60 to 0
        /// in 2 dB steps.
        /// </summary>
        private static readonly MeterInfo s_channelDynamicsMeterInfo = new MeterInfo
        {
            Name = "LCD ChanStrip Dynamics",
            Segments = BuildChannelDynamicsMeterSegmentLevels(
                fullSegmentValues: new double[] { -20, -14, -10, -6, -3 },
                assumedNextSegmentLevel: 0.0,
                fractionalSegmentValues: new double[] { 0.225, 0.45, 0.675, 0.9})
        };

        /// <summary>
        /// Twelve segment levels, made by passing segment numbers 1 to 12 through
        /// SignalMeterAssignerControl.HuiSegmentsToDb. The same info serves both legs of the
        /// HUI/MCU meter.
        /// </summary>
        private static readonly MeterInfo s_huiMcuMeterInfo = new MeterInfo
        {
            Name = "LCD HUI MCU",
            Segments = Enumerable.Range(1, 12)
                                    .Select(SignalMeterAssignerControl.HuiSegmentsToDb)
                                    .ToArray()
        };

        #endregion

        #region Delegated functions

        /// <summary>
        /// Returns a ref to one nullable bitfield byte of an UpdateInfo. Through one accessor
        /// lambda, UpdateBitfieldValue can then read and assign the same field in the current,
        /// update and default instances.
        /// </summary>
        private delegate ref byte? GetBitfieldByte(UpdateInfo updateInfo);

        /// <summary>
        /// Ref accessor for a meter byte-array field. MeterUpdated uses it both to read the current
        /// array and to point the matching update field at that array.
        /// </summary>
        private delegate ref byte[] GetMeterValueArray(UpdateInfo updateInfo);

        /// <summary>
        /// Sends one strip's string. SendChangedStringValues calls it once for each non-null entry.
        /// </summary>
        private delegate void SendStringToLcd(byte screenIndex, string text);

        /// <summary>
        /// Ref accessor for a per-strip string array field. The ref lets UpdateStringArrayValue
        /// allocate the sparse update array in place when it is still null.
        /// </summary>
        private delegate ref string[] GetStringArray(UpdateInfo updateInfo);

        #endregion

        // the data sent to lcd display at 40msec interval by DisplayUpdateThread.. it contains info updated
        // from latest update and from previous updates until latest update was successfully sent to lcd displays
        private class UpdateInfo
        {
            /// <summary>
            /// In m_currentInfo and m_defaultInfo, Init sets every field. In m_updateInfo and the
            /// thread's snapshot, null marks a field with no pending change.
            /// </summary>
            public bool? m_testModeActive;
            /// <summary>
            /// This initial value only lasts until Init, ResetToNulls or DeepCopy overwrites it.
            /// </summary>
            public LayerOption? m_layerOption = LayerOption.Clear;
            public bool? m_screenSaverActive;
            public NcGraphicsTopMode? m_topMode;
            public NcGraphicsHuiLayoutSubMode? m_huiLayoutSubMode;
            public NcGraphicsMcuLayoutSubMode? m_mcuLayoutSubMode;
            public NcGraphicsPluginLayoutSubMode? m_pluginLayoutSubMode;
            public bool? m_dawDisconnected;
            public bool? m_identifyActive;
            public bool? m_dimWhenMidZoneHighlightOff;
            public byte? m_prePost;
            public byte? m_topMute;
            public byte? m_topStrSel;
            public byte? m_midZoneHighlighted;
            public byte? m_rec;
            public byte? m_topZoneOn;
            public byte? m_midZoneOn;
            public byte? m_dbLabelOn;
            /// <summary>
            /// Two entries per strip, indexed strip * 2 + leg, so sixteen bytes. The plugin signal
            /// meter and the HUI/MCU meter both write these arrays.
            /// </summary>
            public byte[] m_signalMeterValues;
            public byte[] m_signalMeterPeakValues;
            /// <summary>
            /// One entry per strip. The channel-strip comp meter and the bus comp meter both write
            /// m_compMeterValues.
            /// </summary>
            public byte[] m_compMeterValues;
            public byte[] m_gateMeterValues;
            public NcGraphicsAutoMode[] m_autoModeValues;
            public NcGraphicsAutoStatus[] m_autoStatusValues;
            public NucleusXGraphicsLowZoneMode[] m_lowZoneModes;
            public BarValueDisplayMode[] m_barDisplayModes;
            /// <summary>
            /// Encoded bar value per strip. It holds either an LED-ring bitmask or a value from
            /// NcUf8GraphicsLowZoneModeHelpers, depending on which event type produced it.
            /// </summary>
            public ushort[] m_lowBarValues;
            /// <summary>
            /// In the update instance these arrays are sparse: only strips whose text changed hold
            /// a non-null string.
            /// </summary>
            public string[] m_topStringValues;
            public string[] m_trackNameValues;
            public string[] m_faderGainStringValues;
            public string[] m_lowStringValues;
            public string[] m_chanSlotStringValues;
            public string[] m_chanTypeStringValues;

            /// <summary>
            /// Sets every field to its start value. Flags become false, bitmasks 0, modes fixed
            /// values, meters and bar values zero, and strings empty. Afterwards no field is null,
            /// which the handlers' non-null assertions and the default lookups rely on.
            /// </summary>
            public void Init()
            {
                m_testModeActive = false;
                m_layerOption = LayerOption.ClickActive;
                m_topMode = NcGraphicsTopMode.LowBarChart;
                m_huiLayoutSubMode = NcGraphicsHuiLayoutSubMode.Sip1;
                m_mcuLayoutSubMode = NcGraphicsMcuLayoutSubMode.Sip1;
                m_pluginLayoutSubMode = NcGraphicsPluginLayoutSubMode.AdjustableWidth;
                m_dawDisconnected = false;
                m_identifyActive = false;
                m_screenSaverActive = false;
                m_dimWhenMidZoneHighlightOff = false;
                m_prePost = 0;
                m_topMute = 0;
                m_topStrSel = 0;
                m_midZoneHighlighted = 0;
                m_rec = 0;
                m_topZoneOn = 0;
                m_midZoneOn = 0;
                m_dbLabelOn = 0;
                m_signalMeterValues = new byte[NumScreens*2];
                m_signalMeterPeakValues = new byte[NumScreens*2];
                m_compMeterValues = new byte[NumScreens];
                m_gateMeterValues = new byte[NumScreens];
                m_autoModeValues = Enumerable.Repeat(NcGraphicsAutoMode.Off, NumScreens).ToArray();
                m_autoStatusValues = Enumerable.Repeat(NcGraphicsAutoStatus.Blank, NumScreens).ToArray();
                m_lowZoneModes = Enumerable.Repeat(NucleusXGraphicsLowZoneMode.LowString, NumScreens).ToArray();
                m_barDisplayModes = Enumerable.Repeat(BarValueDisplayMode.Off, NumScreens).ToArray();
                m_lowBarValues = new ushort[NumScreens];
                m_topStringValues = Enumerable.Repeat(string.Empty, NumScreens).ToArray();
                m_trackNameValues = Enumerable.Repeat(string.Empty, NumScreens).ToArray();
                m_faderGainStringValues = Enumerable.Repeat(string.Empty, NumScreens).ToArray();
                m_lowStringValues = Enumerable.Repeat(string.Empty, NumScreens).ToArray();
                m_chanSlotStringValues = Enumerable.Repeat(string.Empty, NumScreens).ToArray();
                m_chanTypeStringValues = Enumerable.Repeat(string.Empty, NumScreens).ToArray();
            }

            /// <summary>
            /// Marks every field as having no pending change. The thread calls this right after
            /// snapshotting m_updateInfo, so later handler writes start a fresh batch.
            /// </summary>
            public void ResetToNulls()
            {
                m_testModeActive = null;
                m_layerOption = null;
                m_topMode = null;
                m_huiLayoutSubMode = null;
                m_mcuLayoutSubMode = null;
                m_pluginLayoutSubMode = null;
                m_dawDisconnected = null;
                m_identifyActive = null;
                m_screenSaverActive = null;
                m_dimWhenMidZoneHighlightOff = null;
                m_prePost = null;
                m_topMute = null;
                m_topStrSel = null;
                m_midZoneHighlighted = null;
                m_rec = null;
                m_topZoneOn = null;
                m_midZoneOn = null;
                m_dbLabelOn = null;
                m_signalMeterValues = null;
                m_signalMeterPeakValues = null;
                m_compMeterValues = null;
                m_gateMeterValues = null;
                m_autoModeValues = null;
                m_autoStatusValues = null;
                m_lowZoneModes = null;
                m_barDisplayModes = null;
                m_lowBarValues = null;
                m_topStringValues = null;
                m_trackNameValues = null;
                m_faderGainStringValues = null;
                m_lowStringValues = null;
                m_chanSlotStringValues = null;
                m_chanTypeStringValues = null;
            }

            /// <summary>
            /// Copies scalars by value and arrays element by element, so the destination never
            /// shares an array with the source. This is how the thread detaches its snapshot from
            /// the arrays that m_updateInfo shares with m_currentInfo. A null source array makes
            /// the destination field null.
            /// </summary>
            public void DeepCopy(UpdateInfo info)
            {
                m_testModeActive = info.m_testModeActive;
                m_layerOption = info.m_layerOption;
                m_topMode = info.m_topMode;
                m_huiLayoutSubMode = info.m_huiLayoutSubMode;
                m_mcuLayoutSubMode = info.m_mcuLayoutSubMode;
                m_pluginLayoutSubMode = info.m_pluginLayoutSubMode;
                m_dawDisconnected = info.m_dawDisconnected;
                m_identifyActive = info.m_identifyActive;
                m_screenSaverActive = info.m_screenSaverActive;
                m_dimWhenMidZoneHighlightOff = info.m_dimWhenMidZoneHighlightOff;
                m_prePost = info.m_prePost;
                m_topMute = info.m_topMute;
                m_topStrSel = info.m_topStrSel;
                m_midZoneHighlighted = info.m_midZoneHighlighted;
                m_rec = info.m_rec;
                m_topZoneOn = info.m_topZoneOn;
                m_midZoneOn = info.m_midZoneOn;
                m_dbLabelOn = info.m_dbLabelOn;
                DeepCopyArray(info.m_signalMeterValues, ref m_signalMeterValues);
                DeepCopyArray(info.m_signalMeterPeakValues, ref m_signalMeterPeakValues);
                DeepCopyArray(info.m_compMeterValues, ref m_compMeterValues);
                DeepCopyArray(info.m_gateMeterValues, ref m_gateMeterValues);
                DeepCopyArray(info.m_autoModeValues, ref m_autoModeValues);
                DeepCopyArray(info.m_autoStatusValues, ref m_autoStatusValues);
                DeepCopyArray(info.m_lowZoneModes, ref m_lowZoneModes);
                DeepCopyArray(info.m_barDisplayModes, ref m_barDisplayModes);
                DeepCopyArray(info.m_lowBarValues, ref m_lowBarValues);
                DeepCopyArray(info.m_topStringValues, ref m_topStringValues);
                DeepCopyArray(info.m_trackNameValues, ref m_trackNameValues);
                DeepCopyArray(info.m_faderGainStringValues, ref m_faderGainStringValues);
                DeepCopyArray(info.m_lowStringValues, ref m_lowStringValues);
                DeepCopyArray(info.m_chanSlotStringValues, ref m_chanSlotStringValues);
                DeepCopyArray(info.m_chanTypeStringValues, ref m_chanTypeStringValues);
            }

            /// <summary>
            /// Reuses an existing destination buffer instead of allocating, which keeps the
            /// thread's per-cycle copy cheap. This works because each field always holds arrays of
            /// one fixed length: eight, or sixteen for the meter legs. A null source clears the
            /// destination reference rather than copying into it.
            /// </summary>
            private void DeepCopyArray<T>(T[] sourceArray, ref T[] destArray)
            {
                if (sourceArray == null)
                {
                    destArray = null;
                    return;
                }
                int arrayLen = sourceArray.Length;
                if (destArray == null)
                {
                    destArray = new T[arrayLen];
                }
                Array.Copy(sourceArray, destArray, arrayLen);
            }
        }

        #region Constructor
        /// <summary>
        /// Builds the three state instances first, since every handler reads or writes them. It
        /// then registers the tile-wide controls and the eight per-strip control sets, and starts
        /// the update thread last.
        /// </summary>
        public NucleusXDisplayManager(PriroraDevice priroraDevice, int nucleusXRegular)
        {
            PriroraAssert.Assert(priroraDevice != null, "QuanoViaManager was provided with an invalid priroraDevice.");

            m_priroraDevice = priroraDevice;

            m_defaultInfo = new UpdateInfo();
            m_defaultInfo.Init();

            m_currentInfo = new UpdateInfo();
            m_currentInfo.Init();

            // m_updateInfo starts fully initialised rather than all null, so the thread's first
            // wake-up sends the whole default state to the display.
            m_updateInfo = new UpdateInfo();
            m_updateInfo.Init();

            // Tile-wide controls use the tile's own regular. Each handler maps its control's value
            // into one scalar field of the state.
            var ctrl = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.TestModeActive",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl.DisplayIfValidChanged += TestModeActiveCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl);

            var ctrl02 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.ScreenSaverActive",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl02.DisplayIfValidChanged += ScreenSaverActiveCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl02);

            var ctrl03 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.LayerOption",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl03.DisplayIfValidChanged += LayerOptionCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl03);

            var ctrl04 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.TopMode",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl04.DisplayIfValidChanged += TopModeCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl04);

            var ctrl05 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.HuiLayoutSubMode",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl05.DisplayIfValidChanged += HuiLayoutSubModeCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl05);

            var ctrl06 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.McuLayoutSubMode",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl06.DisplayIfValidChanged += McuLayoutSubModeCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl06);

            var ctrl07 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.PluginLayoutSubMode",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl07.DisplayIfValidChanged += PluginLayoutSubModeCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl07);

            var ctrl08 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.DawDisconnected",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl08.DisplayIfValidChanged += DawDisconnectedCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl08);

            var ctrl09 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.IdentifyTile",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl09.DisplayIfValidChanged += IdentifyCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl09);

            var ctrl10 = new DisplayIfValidEventAssignerControl(
                name: "Logitonix.DisplayTile.Display.DimWhenMidZoneHighlightOff",
                regularity: AssignerRegularity.PerNucleusXTile,
                regular: nucleusXRegular);
            ctrl10.DisplayIfValidChanged += DimWhenMidZoneHighlightOffCtrl_DisplayChanged;
            priroraDevice.AddControl(ctrl10);

            // Per-strip controls. They use the tile strip regular worked out from this
            // tile's index and the strip.
            for (var stripIndex = 0; stripIndex < NumScreens; stripIndex++)
            {
                // Copy of the loop variable for the lambdas. A for-loop variable is shared across
                // iterations, so capturing stripIndex directly would leave every handler seeing 8
                // once the loop finished.
                var stripIndexForHandler = stripIndex;
                // Example: a tile regular one above the PerNucleusXTile minimum, with strip 2,
                // gives the tile-strip minimum plus 10.
                var screenRegular = GetStripRegular(stripIndex, nucleusXRegular);
                var ctrl30 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.PreOrPost",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                // Each bitfield control sets or clears this strip's bit in a shared byte. The
                // accessor lambda chooses which UpdateInfo field that byte is.
                ctrl30.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("PrePost", e, stripIndexForHandler, info => ref info.m_prePost);
                priroraDevice.AddControl(ctrl30);

                var ctrl31 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.TopMute",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl31.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("TopMute", e, stripIndexForHandler, info => ref info.m_topMute);
                priroraDevice.AddControl(ctrl31);

                // Not added to the device. Callers get it through GetTopSwitchStateDisplayer, and
                // its changes set or clear bit stripIndex of the top-string-select byte.
                var switchStateDisplayer = new LgxControlDisplayer();
                m_topSwitchStateDisplayers[stripIndexForHandler] = switchStateDisplayer;
                switchStateDisplayer.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("TopStrSel", e, stripIndexForHandler, info => ref info.m_topStrSel);

                var ctrl33 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.MidZoneHighlighted",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl33.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("MidZoneHighlighted", e, stripIndexForHandler, info => ref info.m_midZoneHighlighted);
                priroraDevice.AddControl(ctrl33);

                var ctrl34 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.Rec",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl34.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("Rec", e, stripIndexForHandler, info => ref info.m_rec);
                priroraDevice.AddControl(ctrl34);

                var ctrl35 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.TopZoneOn",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl35.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("TopZoneOn", e, stripIndexForHandler, info => ref info.m_topZoneOn);
                priroraDevice.AddControl(ctrl35);

                var ctrl36 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.MidZoneOn",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl36.DisplayIfValidChanged +=
                    (x, e) => UpdateBitfieldValue("MidZoneOn", e, stripIndexForHandler, info => ref info.m_midZoneOn);
                priroraDevice.AddControl(ctrl36);

                var ctrl37 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.AutoMode",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                // Auto mode and auto status arrive as DAW enums and are converted in their own
                // handlers rather than going through the bitfield path.
                ctrl37.DisplayIfValidChanged += (sender, e) => AutoModeUpdated(e, stripIndexForHandler);
                priroraDevice.AddControl(ctrl37);

                var ctrl38 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.AutoStatus",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl38.DisplayIfValidChanged += (sender, e) => AutoStatusUpdated(e, stripIndexForHandler);
                priroraDevice.AddControl(ctrl38);

                // Two drivers, legs 0 and 1, both report to HuiMcuMeterValueUpdated. The trailing
                // comments say which side each one covers.
                var huiMcuMeterDriver0 = new QuanoViaSegmentedTileMeterDriver(
                    s_huiMcuMeterInfo.Segments,
                    HuiMcuMeterValueUpdated, stripIndexForHandler, 0, false, true, false, null); // left only
                var huiMcuMeterDriver1 = new QuanoViaSegmentedTileMeterDriver(
                    s_huiMcuMeterInfo.Segments,
                    HuiMcuMeterValueUpdated, stripIndexForHandler, 1, false, true, false, null); // right only

                var ctrl39 = new SignalMeterAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.HuiMcuMeter",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    index: 0,
                    meterRangeInfos: new IHasMeterRangeInfo[] {s_huiMcuMeterInfo, s_huiMcuMeterInfo},
                    meterDrivers: new TileMeterDriver[] {huiMcuMeterDriver0, huiMcuMeterDriver1});
                priroraDevice.AddControl(ctrl39);

                // Same shape as the HUI/MCU pair, but on the 31-segment signal scale. These pass
                // byte.MaxValue where the HUI/MCU drivers pass null, which the trailing comment
                // ties to inhibiting the downward sweep.
                var signalMeterDriver0 = new QuanoViaSegmentedTileMeterDriver(s_signalMeterInfo.Segments,
                    SignalMeterUpdated, stripIndexForHandler, 0, false, true, false, byte.MaxValue); // inhibit downward sweep
                var signalMeterDriver1 = new QuanoViaSegmentedTileMeterDriver(s_signalMeterInfo.Segments,
                    SignalMeterUpdated, stripIndexForHandler, 1, false, true, false, byte.MaxValue); // inhibit downward sweep

                var ctrl40 = new SignalMeterAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.PluginSignalMeter",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    index: 0,
                    meterRangeInfos: new IHasMeterRangeInfo[] { s_signalMeterInfo, s_signalMeterInfo },
                    meterDrivers: new TileMeterDriver[] { signalMeterDriver0, signalMeterDriver1 });
                priroraDevice.AddControl(ctrl40);

                // A single leg-0 driver on the 25-segment dynamics scale. The gate meter below
                // reuses the same scale and options but reports to ChanStripGateMeterUpdated.
                var dynamicsMeterDriver0 = new QuanoViaSegmentedTileMeterDriver(
                    s_channelDynamicsMeterInfo.Segments,
                    ChanStripCompMeterUpdated,
                    stripIndexForHandler,
                    0,
                    true, false, false, null);

                var dynControl = new CompMeterAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.ChanStripCompMeter",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    index: 0,
                    meterRangeInfo: s_channelDynamicsMeterInfo,
                    meterDriver: dynamicsMeterDriver0);
                priroraDevice.AddControl(dynControl);
  
                var gateMeterDriver0 = new QuanoViaSegmentedTileMeterDriver(s_channelDynamicsMeterInfo.Segments,
                                                ChanStripGateMeterUpdated,
                                                stripIndexForHandler,
                                                0,
                                                true, false, false, null);

                var gateControl = new GateMeterAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.ChanStripGateMeter",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    index: 0,
                    meterRangeInfo: s_channelDynamicsMeterInfo,
                    meterDriver: gateMeterDriver0);
                priroraDevice.AddControl(gateControl);
                
                // A percentage driver rather than a segmented one. 0 dB is passed as the
                // zero-percent level and -20 dB as the hundred-percent level, and the driver also
                // serves as the control's meterRangeInfo. It takes stripIndex directly because the
                // value is read once here, not captured by a lambda.
                var compMeterDriver0 = new QuanoViaPercentageTileMeterDriver(
                    zeroPercentLevel: BusCompMeterMinLevel,
                    hundredPercentLevel: BusCompMeterMaxLevel,
                    meterDisplayCallback: BusCompMeterUpdated,
                    stripIndex: stripIndex,
                    leg: 0);

                var ctrl46 = new CompMeterAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.BusCompMeter",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    index: 0,
                    meterRangeInfo: compMeterDriver0,
                    meterDriver: compMeterDriver0);
                priroraDevice.AddControl(ctrl46);

                var ctrl48 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.LowZoneMode",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl48.DisplayIfValidChanged += (x, e) => LowZoneModeUpdated(e, stripIndexForHandler);
                priroraDevice.AddControl(ctrl48);

                // Bar values need two events. PrepareChanged records the law and the display mode,
                // and DisplayChanged supplies a value that is scaled by that law.
                var barValueCtrl = new EventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.LowBarValue",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                barValueCtrl.PrepareChanged += (sender, e) => LowBarValuePrepared(e, stripIndexForHandler);
                barValueCtrl.DisplayChanged += (sender, e) => LowBarValueUpdated(e, stripIndexForHandler);
                priroraDevice.AddControl(barValueCtrl);

                // The top string uses a legend-or-label control that is given the top-string
                // limit. Its text then follows the same sparse string path as the others.
                var ctrl52 = new LegendOrLabelEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.TopString",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    maxLegendLength: TopStringMaxLength);
                ctrl52.LegendOrLabelChanged +=
                    (x, e) => UpdateStringArrayValue("TopString", e, stripIndexForHandler, info => ref info.m_topStringValues);
                priroraDevice.AddControl(ctrl52);

                var ctrl53 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.TrackName",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl53.DisplayIfValidChanged +=
                    (x, e) => UpdateStringArrayValue("TrackName", e, stripIndexForHandler, info => ref info.m_trackNameValues);
                priroraDevice.AddControl(ctrl53);

                // One control feeds two fields. The text goes to the fader gain strings, and
                // DbFlagUpdated sets this strip's bit in the dB-label byte, with the dB units
                // split out of the text.
                var ctrl54 = new LgxLabelControl(
                    name: "Logitonix.DisplayTile.Strip.Display.FaderGainString",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular,
                    splitOutDbUnits: true);
                ctrl54.TextValueUpdated += (x, e) => UpdateStringArrayValue("FaderGainString", e, stripIndexForHandler, info => ref info.m_faderGainStringValues);
                ctrl54.DbFlagUpdated += (x, e) => UpdateBitfieldValue("FaderGainDbFlag", e, stripIndexForHandler, info => ref info.m_dbLabelOn);
                priroraDevice.AddControl(ctrl54);

                var ctrl57 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.LowString",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                // LowString passes acceptIntValue as false. ChanSlot below passes true, so integer
                // args are shown as text.
                ctrl57.DisplayIfValidChanged += (x, e) => UpdateStringArrayValue("LowString", e, stripIndexForHandler, info => ref info.m_lowStringValues, false);
                priroraDevice.AddControl(ctrl57);

                var ctrl58 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.ChanSlot",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl58.DisplayIfValidChanged += (x, e) => UpdateStringArrayValue("ChanSlotString", e, stripIndexForHandler, info => ref info.m_chanSlotStringValues, true);
                priroraDevice.AddControl(ctrl58);

                var ctrl59 = new DisplayIfValidEventAssignerControl(
                    name: "Logitonix.DisplayTile.Strip.Display.ChannelTypeText",
                    regularity: AssignerRegularity.PerTileStripRegularity,
                    regular: screenRegular);
                ctrl59.DisplayIfValidChanged += (x, e) => UpdateStringArrayValue("ChannelTypeText", e, stripIndexForHandler, info => ref info.m_chanTypeStringValues);
                    priroraDevice.AddControl(ctrl59);
            }

            // Started last, after every field and control exists. As a background thread it does
            // not keep the process alive, and it stays blocked until the first Update call.
            var thread = new Thread(DisplayUpdateThread)
            {
                IsBackground = true, Name = "QuanoViaManager Update Assignments Thread"
            };

            ThreadManager.Add();
            thread.Start();
        }

        #endregion


        // Called immediately after connection with DAW has been made
        public void ResendLatestValues()
        {
            // Copying m_currentInfo into m_updateInfo makes every field non-null and fills every
            // string entry. The next thread cycle therefore sends the whole state rather than only
            // the changes.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ResendLatestValues called. Requesting update of all parameters.");
            //reset info so that lcd will send all values
            lock (m_currentAndUpdateInfoLock)
            {
                m_updateInfo.DeepCopy(m_currentInfo);
            }

            Update();
        }

        /// <summary>
        /// Obtain a LgxControlDisplayer corresponding to the Top Switch Controls of a particular strip
        /// </summary>
        /// <param name="strip">The physical strip (0-7) as it appears on NucleusX</param>
        /// <returns>The LgxControlDisplayer instance, or null if the index is invalid</returns>
        public LgxControlDisplayer GetTopSwitchStateDisplayer(int strip)
        {
            // For strips 0 to 7 the result is never null, since the constructor fills every slot.
            if ((strip < 0) || (strip >= m_topSwitchStateDisplayers.Length))
            {
                return null;
            }
            return m_topSwitchStateDisplayers[strip];
        }

        #region Private Functions

        /// <summary>
        /// Walks adjacent pairs of levels, meaning the full values plus the assumed top level. For
        /// each gap it emits the lower level, then lower + gap * fraction for each fraction. The
        /// top level only bounds the last gap. With n full values and f fractions the result has n
        /// * (f + 1) entries, here 5 * 5 = 25.
        /// </summary>
        private static double[] BuildChannelDynamicsMeterSegmentLevels(
            double[] fullSegmentValues,
            double assumedNextSegmentLevel,
            double[] fractionalSegmentValues)
        {
            var levels = fullSegmentValues.Concat(new[] { assumedNextSegmentLevel }).ToList();
            var segmentLevels = new List<double>();
            for (var levelIndex = 1; levelIndex < levels.Count; levelIndex++)
            {
                var lowerLevel = levels[levelIndex - 1];
                var levelRange = levels[levelIndex] - lowerLevel;
                segmentLevels.Add(lowerLevel);
                foreach (var fraction in fractionalSegmentValues)
                {
                    segmentLevels.Add(lowerLevel + levelRange * fraction);
                }
            }
            return segmentLevels.ToArray();
        }

        /// <summary>
        /// Maps a tile and strip to a tile strip regular. For example, the second NucleusX
        /// tile (1 above the NucleusX minimum), strip 2, gives 1*8 + 2 = 10 above the tile strip
        /// minimum. The strip must be 0 to 7 or neighbouring tiles would collide.
        /// </summary>
        protected static int GetStripRegular(int stripIndex, int nucleusXRegular)
        {
            PriroraAssert.Assert(stripIndex >= 0);
            PriroraAssert.Assert(stripIndex < NumScreens);
            return (nucleusXRegular - AssignerRegularityHelper.Min(AssignerRegularity.PerNucleusXTile)) * NumScreens
                   + stripIndex
                   + AssignerRegularityHelper.Min(AssignerRegularity.PerTileStripRegularity);
        }

        /// <summary>
        /// Only signals the thread. Several calls before it wakes produce a single cycle, which
        /// sends whatever m_updateInfo holds at snapshot time.
        /// </summary>
        private void Update()
        {
            m_doUpdateResetEvent.Set();
        }

        /// <summary>
        /// Loops on the reset event. Each cycle snapshots the pending changes, then sends one
        /// message per changed object in a fixed order: layout, top mode, bitfields, automation,
        /// meters, low zone, bar values, then strings. Layout, mid zone and low zone are each built
        /// from several inputs. The locals below keep their last values, because the snapshot holds
        /// null for inputs that did not change.
        /// </summary>
        private void DisplayUpdateThread()
        {
            ThreadManager.Add();

            s_trace.TraceEvent(TraceEventType.Information, 0, "QuanoViaManager starting display objects thread");

            // Allocated without Init. DeepCopy fills every field on the first cycle.
            var infoCache = new UpdateInfo();
            // Last values of the inputs that are sent together, kept across cycles. They start at
            // the same values as UpdateInfo.Init except the layer option, which starts at Clear.
            var huiTestModeActive = false;
            var huiLayerOption = LayerOption.Clear;
            var huiScreenSaverActive = false;
            var huiDawDisconnected = false;
            var huiMidZoneHighlighted = (byte)0;
            var huiDimWhenMidZoneHighlightOff = false;
            var huiIdentifyActive = false;
            var huiHuiLayoutSubMode = NcGraphicsHuiLayoutSubMode.Sip1;
            var huiMcuLayoutSubMode = NcGraphicsMcuLayoutSubMode.Sip1;
            var huiPluginLayoutSubMode = NcGraphicsPluginLayoutSubMode.AdjustableWidth;
            NucleusXGraphicsLowZoneMode[] huiLowZoneModes = null;
            BarValueDisplayMode[] huiBarDisplayModes = null;

            // WaitOne with no timeout returns true each time the event is signalled, so the loop
            // only ends if the wait throws.
            while (m_doUpdateResetEvent.WaitOne())
            {
                try
                {
                    // don't send too often (no point, it would just replace values being displayed)
                    Thread.Sleep(40);

                    lock (m_currentAndUpdateInfoLock)
                    {
                        // Snapshot and clear happen under one lock. A handler's change therefore
                        // lands either in this cycle or the next, and never falls between the copy
                        // and the reset.
                        infoCache.DeepCopy(m_updateInfo);
                        m_updateInfo.ResetToNulls();
                    }

                    // While test mode is on, nothing below is sent, but each cycle still clears
                    // the pending set. When test mode switches off, the snapshot is replaced with
                    // the full current state, so everything dropped during the test is sent again.
                    if (infoCache.m_testModeActive != null)
                    {
                        huiTestModeActive = infoCache.m_testModeActive.Value;

                        if (!huiTestModeActive)
                        {
                            lock (m_currentAndUpdateInfoLock)
                            {
                                infoCache.DeepCopy(m_currentInfo);
                            }
                        }
                    }

                    if (!huiTestModeActive)
                    {
                        // Any change to the layer, screen saver, DAW connection or identify
                        // resends the layout. A sub-mode change resends it only when the current
                        // layer uses that sub-mode; otherwise the value is just remembered. For
                        // example, an MCU sub-mode that arrives while a HUI layer is active is
                        // sent once the layer switches to MCU.
                        var huiLayoutModeChanged = false;
                        if (infoCache.m_layerOption != null)
                        {
                            huiLayerOption = infoCache.m_layerOption.Value;
                            huiLayoutModeChanged = true;
                        }
                        if (infoCache.m_screenSaverActive != null)
                        {
                            huiScreenSaverActive = infoCache.m_screenSaverActive.Value;
                            huiLayoutModeChanged = true;
                        }
                        if (infoCache.m_dawDisconnected != null)
                        {
                            huiDawDisconnected = infoCache.m_dawDisconnected.Value;
                            huiLayoutModeChanged = true;
                        }
                        if (infoCache.m_identifyActive != null)
                        {
                            huiIdentifyActive = infoCache.m_identifyActive.Value;
                            huiLayoutModeChanged = true;
                        }
                        
                        // The layer is updated above first, so a sub-mode arriving in the same
                        // cycle as a layer change is judged against the new layer.
                        if (infoCache.m_huiLayoutSubMode != null)
                        {
                            huiHuiLayoutSubMode = infoCache.m_huiLayoutSubMode.Value;
                            if (LayerOptionEx.IsHuiBased(huiLayerOption))
                            {
                                huiLayoutModeChanged = true;
                            }
                        }

                        if (infoCache.m_mcuLayoutSubMode != null)
                        {
                            huiMcuLayoutSubMode = infoCache.m_mcuLayoutSubMode.Value;
                            if (LayerOptionEx.IsMcuBased(huiLayerOption))
                            {
                                huiLayoutModeChanged = true;
                            }
                        }

                        if (infoCache.m_pluginLayoutSubMode != null)
                        {
                            huiPluginLayoutSubMode = infoCache.m_pluginLayoutSubMode.Value;
                            if (huiLayerOption == LayerOption.DawLayoutPlugin)
                            {
                                huiLayoutModeChanged = true;
                            }
                        }

                        if (huiLayoutModeChanged)
                        {
                            SendGraphicsLayoutMode(huiLayerOption, huiHuiLayoutSubMode, huiMcuLayoutSubMode, huiPluginLayoutSubMode, huiScreenSaverActive, huiDawDisconnected, huiIdentifyActive);
                        }

                        if (infoCache.m_topMode != null)
                        {
                            SendGraphicsTopMode(infoCache.m_topMode.Value);
                        }

                        if (infoCache.m_prePost != null)
                        {
                            SendGraphicsTopPrePost(infoCache.m_prePost.Value);
                        }

                        if (infoCache.m_topMute != null)
                        {
                            SendGraphicsTopMute(infoCache.m_topMute.Value);
                        }

                        if (infoCache.m_topStrSel != null)
                        {
                            SendGraphicsTopStrSel(infoCache.m_topStrSel.Value);
                        }

                        // The highlight bitmask and the dim flag travel in one message. A change
                        // to either resends both, using the remembered value of the other.
                        var midZoneChanged = false;
                        if (infoCache.m_midZoneHighlighted != null)
                        {
                            huiMidZoneHighlighted = infoCache.m_midZoneHighlighted.Value;
                            midZoneChanged = true;
                        }

                        if (infoCache.m_dimWhenMidZoneHighlightOff != null)
                        {
                            huiDimWhenMidZoneHighlightOff = infoCache.m_dimWhenMidZoneHighlightOff.Value;
                            midZoneChanged = true;
                        }

                        if (midZoneChanged)
                        {
                            SendMidZoneHighlighted(huiMidZoneHighlighted, huiDimWhenMidZoneHighlightOff);
                        }

                        if (infoCache.m_rec != null)
                        {
                            SendRec(infoCache.m_rec.Value);
                        }

                        if (infoCache.m_topZoneOn != null)
                        {
                            SendTopZoneOn(infoCache.m_topZoneOn.Value);
                        }

                        if (infoCache.m_midZoneOn != null)
                        {
                            SendMidZoneOn(infoCache.m_midZoneOn.Value);
                        }

                        if (infoCache.m_dbLabelOn != null)
                        {
                            SendDbLabelOn(infoCache.m_dbLabelOn.Value);
                        }

                        if (infoCache.m_autoModeValues != null)
                        {
                            SendAutoModeValues(infoCache.m_autoModeValues);
                        }

                        if (infoCache.m_autoStatusValues != null)
                        {
                            SendAutoStatusValues(infoCache.m_autoStatusValues);
                        }

                        if (infoCache.m_signalMeterValues != null)
                        {
                            SendMeterValues(infoCache.m_signalMeterValues);
                        }

                        if (infoCache.m_signalMeterPeakValues != null)
                        {
                            SendMeterPeaks(infoCache.m_signalMeterPeakValues);
                        }

                        if (infoCache.m_compMeterValues != null)
                        {
                            SendCompMeterValues(infoCache.m_compMeterValues);
                        }

                        if (infoCache.m_gateMeterValues != null)
                        {
                            SendGateMeterValues(infoCache.m_gateMeterValues);
                        }

                        // Low zone modes and bar display modes are merged per strip into one
                        // message, so both must have been seen at least once before anything is
                        // sent. huiLowZoneModes and huiBarDisplayModes keep the last values
                        // received, because DeepCopy only writes into those arrays when a new
                        // value arrives.
                        var lowZoneParametersUpdated = false;
                        if (infoCache.m_lowZoneModes != null)
                        {
                            huiLowZoneModes = infoCache.m_lowZoneModes;
                            lowZoneParametersUpdated = true;
                        }

                        if (infoCache.m_barDisplayModes != null)
                        {
                            huiBarDisplayModes = infoCache.m_barDisplayModes;
                            lowZoneParametersUpdated = true;
                        }

                        if (lowZoneParametersUpdated && (huiLowZoneModes != null) && (huiBarDisplayModes != null))
                        {
                            SendLowZoneModes(huiLowZoneModes, huiBarDisplayModes);
                        }

                        // Like the meter and mode arrays, the whole eight-entry array is sent
                        // whenever any strip changed.
                        if (infoCache.m_lowBarValues != null)
                        {
                            UpdateLowBarValues(infoCache.m_lowBarValues);
                        }

                        // String arrays are sparse, so only strips whose text changed are sent,
                        // with one message per strip. After a resend or the end of test mode, all
                        // eight are sent.
                        if (infoCache.m_topStringValues != null)
                        {
                            SendChangedStringValues(infoCache.m_topStringValues, SendGraphicsTopString);
                        }

                        if (infoCache.m_trackNameValues != null)
                        {
                            SendChangedStringValues(infoCache.m_trackNameValues, SendGraphicsTrackNameString);
                        }

                        if (infoCache.m_faderGainStringValues != null)
                        {
                            SendChangedStringValues(infoCache.m_faderGainStringValues, SendGraphicsFaderGainString);
                        }

                        if (infoCache.m_lowStringValues != null)
                        {
                            SendChangedStringValues(infoCache.m_lowStringValues, SendGraphicsLowString);
                        }

                        if (infoCache.m_chanSlotStringValues != null)
                        {
                            SendChangedStringValues(infoCache.m_chanSlotStringValues, SendGraphicsChanSlotString);
                        }

                        if (infoCache.m_chanTypeStringValues != null)
                        {
                            SendChangedStringValues(infoCache.m_chanTypeStringValues, SendChanTypeString);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed cycle is logged as Critical. Unless the process is set to terminate
                    // on unhandled exceptions, the loop then waits for the next signal. Changes
                    // already cleared from m_updateInfo in that cycle are not sent again, though
                    // m_currentInfo still holds them for a later resend.
                    s_trace.TraceEvent(TraceEventType.Critical, 0, ex.ToString());
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Expects at least eight entries, where a null entry means that strip's string did not
        /// change. The index is a byte to match the send delegate.
        /// </summary>
        private void SendChangedStringValues(
            string[] updateInfoStrings,
            SendStringToLcd sendStringToLcdDelegate)
        {
            for (byte strIndex = 0; strIndex < NumScreens; strIndex++)
            {
                var str = updateInfoStrings[strIndex];
                if (str == null)
                {
                    continue;
                }
                sendStringToLcdDelegate.Invoke(strIndex, str);
            }
        }

        /// <summary>
        /// Each of these bytes holds one bit per strip. The bit is set when the LED status is
        /// anything but Off, or is read from the default byte for null args; other arg types are
        /// logged and ignored. Example: strip 2 gives bit 0x04. With a current byte of 0x01 and an
        /// on value, the byte becomes 0x05 and is copied to the update field. A repeat of the same
        /// value leaves the update field untouched.
        /// </summary>
        private void UpdateBitfieldValue(
            string loggingIdentifier,
            ValueEventArgs e,
            int stripIndex,
            GetBitfieldByte getBitfieldByte)
        {
            PriroraAssert.Assert(
                stripIndex < NumScreens,
                "Invalid strip index when setting bitmask for " + loggingIdentifier);

            // The largest shift is 1 << 7 = 128, which still fits in a byte because strips stop at
            // 7.
            var bit = (byte) (1 << stripIndex);
            bool value;
            if (e == null)
            {
                var readValue = getBitfieldByte.Invoke(m_defaultInfo);
                PriroraAssert.Assert(readValue != null, "m_defaultInfo should never have null fields");
                // Tests only this strip's bit of the default byte. With Init's zero defaults this
                // yields false, so null args clear the strip's bit.
                value = (((readValue & bit) == 0) == false);
            }
            else
            {
                // for Bool event args, return Led value as it matches that of hui bar
                var ledEventArgs = e as LedValueEventArgs;
                if (ledEventArgs != null)
                {
                    value = ((ledEventArgs.LedStatus == LedStatus.Off) == false);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "UpdateBitmaskValue Received unexpected args {0} from {1}. Expected led args",
                                                                    e,
                                                                    loggingIdentifier));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                // A ref into m_currentInfo, so the assignments below change the stored field
                // itself.
                ref var currentValue = ref getBitfieldByte.Invoke(m_currentInfo);
                var previousValue = currentValue;
                PriroraAssert.Assert(currentValue != null, "m_currentInfo should never have null fields");
                ref var updateValue = ref getBitfieldByte.Invoke(m_updateInfo);
                if (value)
                {
                    currentValue = (byte?)(currentValue | bit);
                }
                else
                {
                    currentValue = (byte?)(currentValue & ~bit);
                }

                // Only a real change marks the byte pending. The whole byte is sent, carrying the
                // other strips' bits with it.
                if (currentValue != previousValue)
                {
                    updateValue = currentValue;
                }

                s_trace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "UpdateBitmaskValue for {0} updated to '{1}'.",
                    loggingIdentifier,
                    currentValue);
            }

            // Signalled even when nothing changed. The thread then finds nothing pending for this
            // field and sends nothing for it.
            Update();
        }

        /// <summary>
        /// Text args give the text, with null treated as empty. Integer args are accepted only when
        /// acceptIntValue is set and are rendered with ToDisplayString. Null args fall back to the
        /// default string. A changed value is stored in m_currentInfo and in the sparse update
        /// array, which is created on first use with every other strip left null so they are not
        /// resent.
        /// </summary>
        private void UpdateStringArrayValue(
            string loggingIdentifier,
            ValueEventArgs e,
            int stripIndex,
            GetStringArray getStringArray,
            bool acceptIntValue = false)
        {
            PriroraAssert.Assert(
                stripIndex < NumScreens,
                "Invalid strip index when setting bitmask for " + loggingIdentifier);

            string value;
            if (e == null)
            {
                var readValue = getStringArray.Invoke(m_defaultInfo);
                PriroraAssert.Assert(readValue != null, "m_defaultInfo should never have null fields");
                value = readValue[stripIndex];
            }
            else
            {
                if (e is TextValueEventArgs textValueEventArgs)
                {
                    value = textValueEventArgs.TxtValue ?? string.Empty;
                }
                else if (acceptIntValue && (e is IntValueEventArgs intValueEventArgs))
                {
                    value = intValueEventArgs.ToDisplayString();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                        "UpdateStringArrayValue Received unexpected args {0} for {1}. Expected text args",
                        e,
                        loggingIdentifier));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                var currentValues = getStringArray.Invoke(m_currentInfo);
                PriroraAssert.Assert(currentValues != null, "m_currentInfo should never have null fields");
                ref var updateValues = ref getStringArray.Invoke(m_updateInfo);
                // String inequality compares by value, so sending identical text again marks
                // nothing pending.
                if (value != currentValues[stripIndex])
                {
                    currentValues[stripIndex] = value;

                    if (updateValues == null)
                    {
                        // A new array starts all null, so only this strip's entry is filled.
                        // Further changes before the thread's snapshot are added to the same
                        // array.
                        updateValues = new string[NumScreens];
                    }
                    updateValues[stripIndex] = currentValues[stripIndex];
                }
            }
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "UpdateStringArrayValue for {0} updated to {1} on strip {2}.",
                loggingIdentifier,
                value,
                stripIndex);
           
            Update();
        }

        /// <summary>
        /// Same change-tracking pattern as the string path, but the caller passes the default,
        /// current and update arrays directly. The update array is passed by ref so it can be
        /// allocated sparsely, with null for each strip that has no change.
        /// </summary>
        private void UpdateColourFromEnumLedColour(
            string loggingIdentifier,
            ValueEventArgs e,
            int stripIndex,
            LedColourType?[] defaultLedColourType,
            LedColourType?[] currentLedColourType,
            ref LedColourType?[] updateLedColourType)
        {
            LedColourType? value;
            if (e == null)
            {
                value = defaultLedColourType[stripIndex];
            }
            else
            {
                if (e is EnumValueEventArgs<LedColourType> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                        "UpdateColourFromEnumLedColour Received unexpected args {0} for {1}. Expected LedColour args",
                        e,
                        loggingIdentifier));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != currentLedColourType[stripIndex])
                {
                    currentLedColourType[stripIndex] = value;

                    if (updateLedColourType == null)
                    {
                        updateLedColourType = new LedColourType?[NumScreens];
                    }
                    updateLedColourType[stripIndex] = currentLedColourType[stripIndex];
                }
            }
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "UpdateColourFromEnumLedColour for {0} updated to {1} on strip {2}.",
                loggingIdentifier,
                value,
                stripIndex);
           
            Update();
        }

        /// <summary>
        /// Null args take the default mode, Off. DawAutoMode args are converted with
        /// ToNcGraphicsAutoMode, and anything else is logged and dropped.
        /// </summary>
        private void AutoModeUpdated(ValueEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting auto mode");
            NcGraphicsAutoMode value;
            if (e == null)
            {
                value = m_defaultInfo.m_autoModeValues[stripIndex];
            }
            else
            {
                if (e is EnumValueEventArgs<DawAutoMode> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue.ToNcGraphicsAutoMode();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "AutoModeCtrl Received unexpected args {0}. Expected DawAutoMode args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_autoModeValues[stripIndex])
                {
                    m_currentInfo.m_autoModeValues[stripIndex] = value;
                    // Points the update field at m_currentInfo's own array, not a copy. The thread
                    // therefore sends all eight strips' modes together, copying them under the
                    // lock.
                    m_updateInfo.m_autoModeValues = m_currentInfo.m_autoModeValues;
                }
            }

            Update();
        }

        /// <summary>
        /// Mirrors AutoModeUpdated for DawAutoStatus, with Blank as the default. On a change the
        /// update field shares m_currentInfo's array in the same way.
        /// </summary>
        private void AutoStatusUpdated(ValueEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting auto status");
            NcGraphicsAutoStatus value;
            if (e == null)
            {
                value = m_defaultInfo.m_autoStatusValues[stripIndex];
            }
            else
            {
                if (e is EnumValueEventArgs<DawAutoStatus> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue.ToNcGraphicsAutoStatus();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "AutoStatusCtrl Received unexpected args {0}. Expected DawAutoStatus args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_autoStatusValues[stripIndex])
                {
                    m_currentInfo.m_autoStatusValues[stripIndex] = value;
                    m_updateInfo.m_autoStatusValues = m_currentInfo.m_autoStatusValues;
                }
            }

            Update();
        }

        /// <summary>
        /// Ignores readings unless the current layer is the plugin layout in its adjustable-width
        /// sub-mode, so the plugin signal meter writes the shared meter arrays only then. The check
        /// reads m_currentInfo under the lock and releases it before MeterUpdated takes the lock
        /// again.
        /// </summary>
        private void SignalMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            {
                var update = false;
                lock (m_currentAndUpdateInfoLock)
                {
                    if ((m_currentInfo.m_layerOption == LayerOption.DawLayoutPlugin) &&
                        (m_currentInfo.m_pluginLayoutSubMode == NcGraphicsPluginLayoutSubMode.AdjustableWidth))
                    {
                        update = true;
                    }
                }
                if (!update)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting meter values");
            PriroraAssert.Assert(leg < 2, "Invalid leg when setting meter values");
            // Example: strip 3, leg 1 gives 3 * 2 + 1 = 7 in the sixteen-entry signal and peak
            // arrays.
            var stripLegIndex = stripIndex * 2 + leg;

            MeterUpdated(signalSegmentValue, peakSegmentValue, stripLegIndex, info => ref info.m_signalMeterValues, info => ref info.m_signalMeterPeakValues);
        }

        /// <summary>
        /// Accepts readings only while the current layer is DAW based according to
        /// LayerOptionEx.IsDawBased; a null layer also blocks them. It writes the same signal and
        /// peak arrays as the plugin signal meter, with the same strip * 2 + leg index, so the
        /// layer checks decide which meter's values land there.
        /// </summary>
        private void HuiMcuMeterValueUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            {
                var update = false;
                lock (m_currentAndUpdateInfoLock)
                {
                    if ((m_currentInfo.m_layerOption != null) &&
                        LayerOptionEx.IsDawBased(m_currentInfo.m_layerOption.Value))
                    {
                        update = true;
                    }
                }
                if (!update)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting HUI/MCU meter values");
            PriroraAssert.Assert(leg < 2, "Invalid leg when setting HUI/MCU meter values");
            var stripLegIndex = stripIndex * 2 + leg;

            MeterUpdated(signalSegmentValue, peakSegmentValue, stripLegIndex, info => ref info.m_signalMeterValues, info => ref info.m_signalMeterPeakValues);
        }

        /// <summary>
        /// Uses the same gate as the signal meter. The comp meter has one leg, so the strip index
        /// is used as is. No peak accessor is passed, so the peak value is discarded.
        /// </summary>
        private void ChanStripCompMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            {
                var update = false;
                lock (m_currentAndUpdateInfoLock)
                {
                    if ((m_currentInfo.m_layerOption == LayerOption.DawLayoutPlugin) &&
                        (m_currentInfo.m_pluginLayoutSubMode == NcGraphicsPluginLayoutSubMode.AdjustableWidth))
                    {
                        update = true;
                    }
                }
                if (!update)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting Comp meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting Comp meter values");
            var stripIndexOnly = stripIndex; 

            MeterUpdated(signalSegmentValue, peakSegmentValue, stripIndexOnly, info => ref info.m_compMeterValues);
        }

        /// <summary>
        /// Gate-meter counterpart of the channel comp meter, with the same layer gate, writing
        /// m_gateMeterValues.
        /// </summary>
        private void ChanStripGateMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            {
                var update = false;
                lock (m_currentAndUpdateInfoLock)
                {
                    if ((m_currentInfo.m_layerOption == LayerOption.DawLayoutPlugin) &&
                        (m_currentInfo.m_pluginLayoutSubMode == NcGraphicsPluginLayoutSubMode.AdjustableWidth))
                    {
                        update = true;
                    }
                }
                if (!update)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting Gate meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting Gate meter values");
            var stripIndexOnly = stripIndex; 

            MeterUpdated(signalSegmentValue, peakSegmentValue, stripIndexOnly, info => ref info.m_gateMeterValues);
        }

        /// <summary>
        /// Bus comp readings pass only in the plugin layout's BusComp sub-mode, and the channel
        /// comp meter only in AdjustableWidth. Both write m_compMeterValues, so the two never write
        /// it under the same layer settings. The values here are percentages from the percentage
        /// driver, not segment numbers.
        /// </summary>
        private void BusCompMeterUpdated(int stripIndex, int leg, byte signalPercentageValue, byte peakPercentageValue)
        {
            {
                var update = false;
                lock (m_currentAndUpdateInfoLock)
                {
                    if ((m_currentInfo.m_layerOption == LayerOption.DawLayoutPlugin) &&
                        (m_currentInfo.m_pluginLayoutSubMode == NcGraphicsPluginLayoutSubMode.BusComp))
                    {
                        update = true;
                    }
                }
                if (!update)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting BusComp meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting BusComp meter values");
            var stripIndexOnly = stripIndex; 

            MeterUpdated(signalPercentageValue, peakPercentageValue, stripIndexOnly, info => ref info.m_compMeterValues);
        }
  
        /// <summary>
        /// An out-of-range index is silently ignored. Changed values are written into
        /// m_currentInfo's array, and the update field is pointed at that same array, so the thread
        /// sends every strip's latest level in one message. With no peak accessor, the peak check
        /// is skipped and peakValue is dropped.
        /// </summary>
        private void MeterUpdated(byte signalValue, byte peakValue, int meterArrayIndex, GetMeterValueArray getSignalMeterValueArray, GetMeterValueArray getPeakMeterValueArray = null)
        {
            lock (m_currentAndUpdateInfoLock)
            {
                var signalMeterValues = getSignalMeterValueArray.Invoke(m_currentInfo);
                var peakMeterValues = getPeakMeterValueArray?.Invoke(m_currentInfo);
                if ((meterArrayIndex < signalMeterValues.Length) &&
                    ((peakMeterValues == null) || (meterArrayIndex < peakMeterValues.Length)))
                {
                    // Signal
                    if (signalValue != signalMeterValues[meterArrayIndex])
                    {
                        signalMeterValues[meterArrayIndex] = signalValue;
                        // Assigning through the ref accessor points the update field at the
                        // current array itself. The thread's DeepCopy under the lock is what
                        // detaches it.
                        getSignalMeterValueArray.Invoke(m_updateInfo) = signalMeterValues;
                    }

                    // Peak
                    if (peakMeterValues != null)
                    {
                        if (peakValue != peakMeterValues[meterArrayIndex])
                        {
                            peakMeterValues[meterArrayIndex] = peakValue;
                            getPeakMeterValueArray.Invoke(m_updateInfo) = peakMeterValues;
                        }
                    }
                }
            }

            Update();
        }
       
        /// <summary>
        /// Same pattern as the auto mode handler, for the low zone mode enum, with LowString as the
        /// default. The thread only sends the mode merged with the bar display modes.
        /// </summary>
        private void LowZoneModeUpdated(ValueEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting low zone mode");
            NucleusXGraphicsLowZoneMode value;
            if (e == null)
            {
                value = m_defaultInfo.m_lowZoneModes[stripIndex];
            }
            else
            {
                if (e is EnumValueEventArgs<NucleusXGraphicsLowZoneMode> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "LayerOptionCtrl Received unexpected args {0}. Expected LayerOption args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_lowZoneModes[stripIndex])
                {
                    m_currentInfo.m_lowZoneModes[stripIndex] = value;
                    m_updateInfo.m_lowZoneModes = m_currentInfo.m_lowZoneModes;
                }
            }

            Update();
        }

        /// <summary>
        /// Captures how later bar values are scaled. Real-valued prepare data gets a law from
        /// LawBuilder; any other kind stores null, which makes real values fall back to the default
        /// bar value. If the prepare changes this strip's display mode, the bar value is reset to
        /// its default and both arrays are marked pending, so mode and value go out in the same
        /// cycle.
        /// </summary>
        private void LowBarValuePrepared(PrepareEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when preparing low bar value");

            var barValueDisplayMode = e.GetBarValueDisplayMode();
            lock (m_barValuesLock)
            {
                m_barValueLaws[stripIndex] = (e is RealPrepareEventArgs)
                                                    ? LawBuilder.MakeMeALaw(e, 1.0, 0.0, 0.25)
                                                    : null;
                m_barValuePrepareData[stripIndex] = e;
            }
            lock (m_currentAndUpdateInfoLock)
            {
                if (barValueDisplayMode != m_currentInfo.m_barDisplayModes[stripIndex])
                {
                    m_currentInfo.m_barDisplayModes[stripIndex] = barValueDisplayMode;
                    m_updateInfo.m_barDisplayModes = m_currentInfo.m_barDisplayModes;

                    // The reset happens only on a mode change. A prepare that keeps the same mode
                    // leaves the current bar value as it is.
                    m_currentInfo.m_lowBarValues[stripIndex] = m_defaultInfo.m_lowBarValues[stripIndex];
                    m_updateInfo.m_lowBarValues = m_currentInfo.m_lowBarValues;
                }
            }

            Update();
        }

        /// <summary>
        /// Two encodings share the ushort: LED-ring args become a bitmask, and real args are scaled
        /// through the prepared law. Other arg types, including null, are logged and ignored,
        /// unlike the other handlers, which map null to a default.
        /// </summary>
        private void LowBarValueUpdated(ValueEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < NumScreens, "Invalid strip index when setting low bar value");

            ushort value;
            switch (e)
            {
                case DawLedRingValueEventArgs ledRingValueEventArgs:
                {
                    var individualLeds = ledRingValueEventArgs.GetIndividualLedStates();
                    var centreLed = ledRingValueEventArgs.CentreLedState;
                    value = 0;
                    // Rings of up to 15 LEDs fill bits 0 to 14, with the centre LED in bit 15; a
                    // larger ring leaves the value at 0. Example: LEDs on, off, on with the centre
                    // lit gives 1 + 4 + 32768 = 32773, which is 0x8005.
                    if (individualLeds.Count <= 0x000F)
                    {
                        for (var i = 0; i < individualLeds.Count; i++)
                        {
                            if (individualLeds[i])
                            {
                                value |= (ushort)(1 << i);
                            }
                        }

                        if (centreLed)
                        {
                            value |= (ushort)(1 << 15);
                        }
                    }

                    break;
                }
                case RealValueEventArgs realValueEventArgs:
                {
                    ILaw law;
                    RealPrepareEventArgs prepareDataCopy;
                    // Law and prepare data are read together under the bar lock so that they come
                    // from the same prepare. The display mode is read separately under the state
                    // lock.
                    lock (m_barValuesLock)
                    {
                        law = m_barValueLaws[stripIndex];
                        prepareDataCopy = m_barValuePrepareData[stripIndex] as RealPrepareEventArgs;
                    }
                    BarValueDisplayMode displayMode;
                    lock (m_currentAndUpdateInfoLock)
                    {
                        displayMode = m_currentInfo.m_barDisplayModes[stripIndex];
                    }
                    // A null law, from no prepare yet or a non-real prepare, makes muValue null.
                    // In that case the default bar value of 0 is used.
                    var muValue = law?.FunctionToControl(realValueEventArgs.RealValue);
                    if (muValue != null)
                    {
                        // The null-point check needs real prepare data; without it the value
                        // counts as not at the null point.
                        var isAtNullPoint = (prepareDataCopy != null) && DisplayNullValue.RealValueIsAtNullPoint(prepareDataCopy, realValueEventArgs, null, null);
                        value = NcUf8GraphicsLowZoneModeHelpers.GetUf8GraphicsBarValue(displayMode, muValue.Value, isAtNullPoint);
                    }
                    else
                    {
                        value = m_defaultInfo.m_lowBarValues[stripIndex];
                    }

                    break;
                }
                default:
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                               "LowBarValueUpdated: Received unexpected args {0}. Expected DawLedRingValueEventArgs or RealValueEventArgs args",
                                                                               e));
                    return;
            }

            lock(m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_lowBarValues[stripIndex])
                {
                    m_currentInfo.m_lowBarValues[stripIndex] = value;
                    m_updateInfo.m_lowBarValues = m_currentInfo.m_lowBarValues;
                }
            }

            Update();
        }

        /// <summary>
        /// Only LedStatus.On turns test mode on. A change is marked pending, and the thread uses it
        /// to stop sending or, when test mode turns off, to resend the whole current state.
        /// </summary>
        private void TestModeActiveCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e == null)
            {
                value = m_defaultInfo.m_testModeActive.Value;
            }
            else
            {
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    value = ledValueEventArgs.LedStatus == LedStatus.On;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "TestModeActiveCtrl Received unexpected args {0}. Expected led args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_testModeActive)
                {
                    m_currentInfo.m_testModeActive = value;
                    m_updateInfo.m_testModeActive = m_currentInfo.m_testModeActive;
                }
            }

            Update();
        }

        /// <summary>
        /// The screen saver is on only for TileScreenSaverState.Active; any other state turns it
        /// off. The thread resends the layout mode on any change.
        /// </summary>
        private void ScreenSaverActiveCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e == null)
            {
                value = m_defaultInfo.m_screenSaverActive.Value;
            }
            else
            {
                if (e is EnumValueEventArgs<TileScreenSaverState> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue == TileScreenSaverState.Active;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "ScreenSaverActiveCtrl Received unexpected args {0}. Expected enum args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_screenSaverActive)
                {
                    m_currentInfo.m_screenSaverActive = value;
                    m_updateInfo.m_screenSaverActive = m_currentInfo.m_screenSaverActive;
                }
            }

            Update();
        }

        /// <summary>
        /// Layer option changes drive the layout message. They also gate the meter handlers, which
        /// read m_currentInfo.m_layerOption directly.
        /// </summary>
        private void LayerOptionCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            LayerOption value;
            if (e == null)
            {
                value = m_defaultInfo.m_layerOption.Value;
            }
            else
            {
                if (e is EnumValueEventArgs<LayerOption> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "LayerOptionCtrl Received unexpected args {0}. Expected LayerOption args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_layerOption)
                {
                    m_currentInfo.m_layerOption = value;
                    m_updateInfo.m_layerOption = m_currentInfo.m_layerOption;
                }
            }

            Update();
        }

        /// <summary>
        /// Top mode is sent on its own as soon as it changes; no other input is combined with it.
        /// </summary>
        private void TopModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            NcGraphicsTopMode value;
            if (e == null)
            {
                value = m_defaultInfo.m_topMode.Value;
            }
            else
            {
                if (e is EnumValueEventArgs<NcGraphicsTopMode> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "TopModeCtrl Received unexpected args {0}. Expected NcGraphicsTopMode args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_topMode)
                {
                    m_currentInfo.m_topMode = value;
                    m_updateInfo.m_topMode = m_currentInfo.m_topMode;
                }
            }

            Update();
        }

        /// <summary>
        /// The HUI sub-mode is always recorded, but the thread resends the layout for it only while
        /// the layer is HUI based. The MCU and plugin sub-mode handlers below follow the same rule
        /// for their own layers.
        /// </summary>
        private void HuiLayoutSubModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            NcGraphicsHuiLayoutSubMode value;
            if (e == null)
            {
                value = m_defaultInfo.m_huiLayoutSubMode.Value;
            }
            else
            {
                if (e is EnumValueEventArgs<NcGraphicsHuiLayoutSubMode> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "LayoutSubModeCtrl Received unexpected args {0}. Expected NcGraphicsHuiLayoutSubMode args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_huiLayoutSubMode)
                {
                    m_currentInfo.m_huiLayoutSubMode = value;
                    m_updateInfo.m_huiLayoutSubMode = m_currentInfo.m_huiLayoutSubMode;
                }
            }

            Update();
        }

        private void McuLayoutSubModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            NcGraphicsMcuLayoutSubMode value;
            if (e == null)
            {
                value = m_defaultInfo.m_mcuLayoutSubMode.Value;
            }
            else
            {
                if (e is EnumValueEventArgs<NcGraphicsMcuLayoutSubMode> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "LayoutSubModeCtrl Received unexpected args {0}. Expected NcGraphicsMcuLayoutSubMode args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_mcuLayoutSubMode)
                {
                    m_currentInfo.m_mcuLayoutSubMode = value;
                    m_updateInfo.m_mcuLayoutSubMode = m_currentInfo.m_mcuLayoutSubMode;
                }
            }

            Update();
        }

        private void PluginLayoutSubModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            NcGraphicsPluginLayoutSubMode value;
            if (e == null)
            {
                value = m_defaultInfo.m_pluginLayoutSubMode.Value;
            }
            else
            {
                if (e is EnumValueEventArgs<NcGraphicsPluginLayoutSubMode> enumValueEventArgs)
                {
                    value = enumValueEventArgs.EnumValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "LayoutSubModeCtrl Received unexpected args {0}. Expected NcGraphicsPluginLayoutSubMode args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_pluginLayoutSubMode)
                {
                    m_currentInfo.m_pluginLayoutSubMode = value;
                    m_updateInfo.m_pluginLayoutSubMode = m_currentInfo.m_pluginLayoutSubMode;
                }
            }

            Update();
        }

        /// <summary>
        /// Only LedStatus.On counts as disconnected, whereas identify and dim treat any status
        /// other than Off as on.
        /// </summary>
        private void DawDisconnectedCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e == null)
            {
                value = m_defaultInfo.m_dawDisconnected.Value;
            }
            else
            {
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    value = ledValueEventArgs.LedStatus == LedStatus.On;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "DawDisconnectedCtrl Received unexpected args {0}. Expected led args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_dawDisconnected)
                {
                    m_currentInfo.m_dawDisconnected = value;
                    m_updateInfo.m_dawDisconnected = m_currentInfo.m_dawDisconnected;
                }
            }

            Update();
        }

        /// <summary>
        /// Identify has the highest priority in SendGraphicsLayoutMode and shows the bitmap layout
        /// over every other state.
        /// </summary>
        private void IdentifyCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e == null)
            {
                value = m_defaultInfo.m_identifyActive.Value;
            }
            else
            {
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    value = ledValueEventArgs.LedStatus != LedStatus.Off;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "IdentifyCtrl Received unexpected args {0}. Expected led args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_identifyActive)
                {
                    m_currentInfo.m_identifyActive = value;
                    m_updateInfo.m_identifyActive = m_currentInfo.m_identifyActive;
                }
            }

            Update();
        }

        /// <summary>
        /// The dim flag is sent together with the mid-zone highlight bitmask, never on its own.
        /// </summary>
        private void DimWhenMidZoneHighlightOffCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e == null)
            {
                value = m_defaultInfo.m_dimWhenMidZoneHighlightOff.Value;
            }
            else
            {
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    value = ledValueEventArgs.LedStatus != LedStatus.Off;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(
                                                                    "DimWhenMidZoneHighlightOffCtrl Received unexpected args {0}. Expected led args",
                                                                    e));
                    return;
                }
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (value != m_currentInfo.m_dimWhenMidZoneHighlightOff)
                {
                    m_currentInfo.m_dimWhenMidZoneHighlightOff = value;
                    m_updateInfo.m_dimWhenMidZoneHighlightOff = m_currentInfo.m_dimWhenMidZoneHighlightOff;
                }
            }

            Update();
        }

        /// <summary>
        /// Picks one layout in priority order: identify, screen saver, the ClickActive and Clear
        /// layers, DAW disconnected, then the HUI, MCU or plugin layer with its own sub-mode. So a
        /// Clear layer shows its message even while disconnected, and a disconnected DAW hides the
        /// HUI, MCU and plugin layouts. The payload is three bytes: object, layout and sub-mode.
        /// </summary>
        private void SendGraphicsLayoutMode(
            LayerOption layerOption,
            NcGraphicsHuiLayoutSubMode huiLayoutSubMode,
            NcGraphicsMcuLayoutSubMode mcuLayoutSubMode,
            NcGraphicsPluginLayoutSubMode pluginLayoutSubMode,
            bool showScreenSaver,
            bool dawDisconnected,
            bool identifyActive)
        {
            //layout mode:
            // NC_LAYOUT_MODE_BITMAP:     display the idle shield bitmap
            // NC_LAYOUT_MODE_MCU:        normal MCU mode
            // NC_LAYOUT_MODE_HUI:        normal HUI mode
            // NC_LAYOUT_MODE_MESSAGE_VIA:      via (quick control) mode
            // NC_LAYOUT_MODE_MESSAGE_CLEAR:    the user has cleared
            // NC_LAYOUT_MODE_MESSAGE_DAW_DISCONNECTED:  the daw has disconnected or is yet to connect).

            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "SendGraphicsLayoutMode: Sending mode {0}",
                layerOption);

            NcUf8GraphicsLayoutMode layoutMode;
            byte subMode;
            
            if (identifyActive)
            {
                // Overrides everything else
                layoutMode = NcUf8GraphicsLayoutMode.Bitmap;
                subMode = 0;
            }
            else if (showScreenSaver)
            {
                // Overrides everything else
                layoutMode = NcUf8GraphicsLayoutMode.ScreenSaver;
                subMode = 0xFF;
            }
            else if (layerOption == LayerOption.ClickActive)
            {
                layoutMode = NcUf8GraphicsLayoutMode.Message;
                subMode = (byte) NcGraphicsMessageLayoutSubMode.WaitingForConfig;
            }
            else if (layerOption == LayerOption.Clear)
            {
                layoutMode = NcUf8GraphicsLayoutMode.Message;
                subMode = (byte) NcGraphicsMessageLayoutSubMode.LayerSetToNone;
            }
            else if (dawDisconnected)
            {
                layoutMode = NcUf8GraphicsLayoutMode.Message;
                subMode = (byte) NcGraphicsMessageLayoutSubMode.WaitingForDaw;
            }
            else if (LayerOptionEx.IsHuiBased(layerOption))
            {
                layoutMode = NcUf8GraphicsLayoutMode.Hui;
                subMode = (byte)huiLayoutSubMode;
            }
            else if (LayerOptionEx.IsMcuBased(layerOption))
            {
                layoutMode = NcUf8GraphicsLayoutMode.Mcu;
                subMode = (byte)mcuLayoutSubMode;
            }
            else if (layerOption == LayerOption.DawLayoutPlugin)
            {
                layoutMode = NcUf8GraphicsLayoutMode.Plugin;
                subMode = (byte)pluginLayoutSubMode;
            }
            else
            {
                // An unmatched layer asserts, then falls back to the bitmap layout with sub-mode 0
                // so that a message is still sent.
                PriroraAssert.Fail("No LayoutMode for " + layerOption + ", dawDisconnected: " + dawDisconnected);
                layoutMode = NcUf8GraphicsLayoutMode.Bitmap;
                subMode = 0;
            }

            // Every graphics message here has the same shape. It is allocated with the
            // object-values code, given the object id then its payload, ended, and queued on the
            // device with a descriptive label.
            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_LAYOUT_MODE);
            txMsg.AddByte((byte)layoutMode);
            txMsg.AddByte(subMode);
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject {nameof(NcUf8GraphicsObject.GOBJ_LAYOUT_MODE)}", txMsg);
        }

        public void SendGraphicsTopMode(NcGraphicsTopMode topMode)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating Topmode to {0}",
                topMode);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TOP_MODE);
            txMsg.AddByte((byte)topMode);
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject {nameof(NcUf8GraphicsObject.GOBJ_TOP_MODE)}", txMsg);
        }

        /// <summary>
        /// The bitmask byte is sent as is, with bit n for strip n as built by UpdateBitfieldValue.
        /// The mute, string-select, rec, zone-on and dB-label senders below work the same way.
        /// </summary>
        public void SendGraphicsTopPrePost(byte prePostBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating Top pre/post bitmask to {0}",
                prePostBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TOP_PRE_POST);
            txMsg.AddByte(prePostBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_TOP_PRE_POST", txMsg);
        }

        public void SendGraphicsTopMute(byte topMuteBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating Top mute bitmask to {0}",
                topMuteBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TOP_MUTE);
            txMsg.AddByte(topMuteBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_TOP_MUTE", txMsg);
        }

        public void SendGraphicsTopStrSel(byte topStrSelBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating Top string sel bitmask to {0}",
                topStrSelBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TOP_STR_SEL);
            txMsg.AddByte(topStrSelBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_TOP_STR_SEL", txMsg);
        }

        /// <summary>
        /// Two payload bytes: the highlight bitmask, then 1 or 0 for the dim flag.
        /// </summary>
        public void SendMidZoneHighlighted(byte midZoneHighlightedBitmask, bool dimWhenMidZoneHighlightOff)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating Mid zone active state to {0}",
                midZoneHighlightedBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_MID_ZONE_ACTIVE);
            txMsg.AddByte(midZoneHighlightedBitmask);
            txMsg.AddByte(dimWhenMidZoneHighlightOff ? (byte)1 : (byte)0);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_MID_ZONE_ACTIVE", txMsg);
        }

        public void SendRec(byte recBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating Rec to {0}",
                recBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_REC);
            txMsg.AddByte(recBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_REC", txMsg);
        }

        public void SendTopZoneOn(byte topZoneOnBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating TopZoneOn to {0}",
                topZoneOnBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TOP_ZONE_ON);
            txMsg.AddByte(topZoneOnBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_TOP_ZONE_ON", txMsg);
        }

        public void SendMidZoneOn(byte midZoneOnBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating MidZoneOn to {0}",
                midZoneOnBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_MID_ZONE_ON);
            txMsg.AddByte(midZoneOnBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_MID_ZONE_ON", txMsg);
        }

        public void SendDbLabelOn(byte dbLabelOnBitmask)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating dBLabelOn to {0}",
                dbLabelOnBitmask);

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_DB_LABEL_ON);
            txMsg.AddByte(dbLabelOnBitmask);
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_DB_LABEL_ON", txMsg);
        }

        /// <summary>
        /// One byte per entry, so the payload length follows the array length; the arrays built
        /// here have eight entries.
        /// </summary>
        public void SendAutoModeValues(NcGraphicsAutoMode[] autoModeValues)
        {
            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_AUTO_MODE);
            foreach (var m in autoModeValues)
            {
                txMsg.AddByte((byte)m);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_AUTO_MODE", txMsg);
        }

        public void SendAutoStatusValues(NcGraphicsAutoStatus[] autoStatusValues)
        {
            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_AUTO_STATUS);
            foreach (var m in autoStatusValues)
            {
                txMsg.AddByte((byte)m);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_AUTO_STATUS", txMsg);
        }

        /// <summary>
        /// Sixteen bytes, strip-major: strip n's two legs are at positions 2n and 2n + 1. Only the
        /// length is asserted.
        /// </summary>
        private void SendMeterValues(byte[] meterValues)
        {
            PriroraAssert.Assert(meterValues.Length == (NumScreens * 2), "Invalid number of meter values");

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_METER_DATA);
            foreach (var meterValue in meterValues)
            {
                txMsg.AddByte(meterValue);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_METER_DATA", txMsg);
        }

        public void SendMeterPeaks(byte[] meterPeaks)
        {
            PriroraAssert.Assert(meterPeaks.Length == (NumScreens * 2), "Invalid number of meter peak values");

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_METER_PEAK);
            foreach (var meterPeak in meterPeaks)
            {
                txMsg.AddByte(meterPeak);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_METER_PEAK", txMsg);
        }

        /// <summary>
        /// One byte per strip. It holds either channel comp segments or bus comp percentages,
        /// depending on which handler last wrote it.
        /// </summary>
        private void SendCompMeterValues(byte[] meterValues)
        {
            PriroraAssert.Assert(meterValues.Length == NumScreens, "Invalid number of comp meter values");

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_COMP_METER_DATA);
            foreach (var meterValue in meterValues)
            {
                txMsg.AddByte(meterValue);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_COMP_METER_DATA", txMsg);
        }

        private void SendGateMeterValues(byte[] meterValues)
        {
            PriroraAssert.Assert(meterValues.Length == NumScreens, "Invalid number of gate meter values");

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_GATE_METER_DATA);
            foreach (var meterValue in meterValues)
            {
                txMsg.AddByte(meterValue);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_GATE_METER_DATA", txMsg);
        }

        /// <summary>
        /// Each strip's low zone mode is merged with its bar display mode by
        /// ToNcUf8GraphicsLowZoneMode. The display receives one combined mode byte per strip.
        /// </summary>
        public void SendLowZoneModes(NucleusXGraphicsLowZoneMode[] lowZoneModes, BarValueDisplayMode[] barDisplayModes)
        {
            PriroraAssert.Assert(lowZoneModes.Length == NumScreens && barDisplayModes.Length == NumScreens,
                "Invalid number of low zone mode values");
            var cumulativeLowZoneModes = new NcUf8GraphicsLowZoneMode[NumScreens];
            for (var stripIndex = 0; stripIndex < NumScreens; stripIndex++)
            {
                cumulativeLowZoneModes[stripIndex] =
                    lowZoneModes[stripIndex].ToNcUf8GraphicsLowZoneMode(barDisplayModes[stripIndex]);
            }
            
            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_LOW_ZONE_MODE);
            foreach (var m in cumulativeLowZoneModes)
            {
                txMsg.AddByte((byte)m);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_LOW_ZONE_MODE", txMsg);
        }

        /// <summary>
        /// Each of the eight values is added with AddUShort, giving sixteen payload bytes.
        /// </summary>
        public void UpdateLowBarValues(ushort[] lowBarValues)
        {
            PriroraAssert.Assert(lowBarValues.Length == NumScreens, "Invalid number of low bar values");

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_LOWBAR_DATA);
            foreach (var p in lowBarValues)
            {
                txMsg.AddUShort(p);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend("GraphicsObject GOBJ_LOWBAR_DATA", txMsg);
        }

        /// <summary>
        /// The payload is the screen index, then one byte per character. Casting a char to byte
        /// keeps only its low 8 bits, so characters above U+00FF change value. Text that is too
        /// long is truncated with a warning.
        /// </summary>
        public void SendGraphicsTopString(byte screenIndex, string text)
        {
            PriroraAssert.Assert(screenIndex < NumScreens, "Invalid Screen index");
            PriroraAssert.Assert(text != null, "SendGraphicsTopString text was null");
            if (text.Length > TopStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsTopString: '" + text + "' contained too many characters");
                text = text.Truncate(TopStringMaxLength);
            }

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TOP_STRING);
            txMsg.AddByte(screenIndex);
            foreach (Char c in text.ToCharArray())
            {
                txMsg.AddByte((byte)c);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject GOBJ_TOP_STRING {screenIndex}", txMsg);
        }

        /// <summary>
        /// Track names are cut to 8 characters, half the top-string limit. The message layout
        /// matches the top string message.
        /// </summary>
        public void SendGraphicsTrackNameString(byte screenIndex, string trackName)
        {
            PriroraAssert.Assert(screenIndex < NumScreens, "Invalid Screen index");
            PriroraAssert.Assert(trackName != null, "SendGraphicsTrackNameString String was null");
            if (trackName.Length > TrackNameMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsTrackString: '" + trackName + "' contained too many characters");
                trackName = trackName.Truncate(TrackNameMaxLength);
            }

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_TRK_NAME);
            txMsg.AddByte(screenIndex);
            foreach (Char c in trackName.ToCharArray())
            {
                txMsg.AddByte((byte)c);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject GOBJ_TRK_NAME {screenIndex}", txMsg);
        }

        /// <summary>
        /// Fader gain text is cut to 10 characters. Its dB units are split out by the
        /// LgxLabelControl and drive the dB-label bit instead.
        /// </summary>
        public void SendGraphicsFaderGainString(byte screenIndex, string faderGainText)
        {
            PriroraAssert.Assert(screenIndex < NumScreens, "Invalid Screen index");
            PriroraAssert.Assert(faderGainText != null, "SendGraphicsFaderGainString String was null");
            if (faderGainText.Length > FaderGainStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsFaderGainString: '" + faderGainText + "' contained too many characters");
                faderGainText = faderGainText.Truncate(FaderGainStringMaxLength);
            }

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_FADER_DB);
            txMsg.AddByte(screenIndex);
            foreach (var c in faderGainText.ToCharArray())
            {
                txMsg.AddByte((byte)c);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject GOBJ_FADER_DB {screenIndex}", txMsg);
        }

        /// <summary>
        /// Low strings allow 19 characters, the longest string limit in this class.
        /// </summary>
        public void SendGraphicsLowString(byte screenIndex, string lowZoneText)
        {
            PriroraAssert.Assert(screenIndex < NumScreens, "Invalid Screen index");
            PriroraAssert.Assert(lowZoneText != null, "SendGraphicsLowString text was null");
            if (lowZoneText.Length > LowStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsLowString: '" + lowZoneText + "' contained too many characters");
                lowZoneText = lowZoneText.Truncate(LowStringMaxLength);
            }

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_LOW_STR);
            txMsg.AddByte(screenIndex);
            foreach (Char c in lowZoneText.ToCharArray())
            {
                txMsg.AddByte((byte)c);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject GOBJ_LOW_STR {screenIndex}", txMsg);
        }

        /// <summary>
        /// Channel slot text, which may come from integer args, is cut to 3 characters.
        /// </summary>
        public void SendGraphicsChanSlotString(byte screenIndex, string chanSlotString)
        {
            PriroraAssert.Assert(screenIndex < NumScreens, "Invalid Screen index");
            PriroraAssert.Assert(chanSlotString != null, "SendGraphicsChanSlotString String was null");
            if (chanSlotString.Length > ChanSlotStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsChanSlotString: '" + chanSlotString + "' contained too many characters");
                chanSlotString = chanSlotString.Truncate(ChanSlotStringMaxLength);
            }

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_CHAN_SLOT_STR);
            txMsg.AddByte(screenIndex);
            foreach (char c in chanSlotString.ToCharArray())
            {
                txMsg.AddByte((byte)c);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject GOBJ_CHAN_SLOT_STR {screenIndex}", txMsg);
        }

        /// <summary>
        /// Channel type text is cut to 4 characters and sent with the same index-then-bytes layout.
        /// </summary>
        public void SendChanTypeString(byte screenIndex, string chanTypeString)
        {
            PriroraAssert.Assert(screenIndex < NumScreens, "Invalid Screen index");
            PriroraAssert.Assert(chanTypeString != null, "SendGraphicsChanSlotString String was null");
            if (chanTypeString.Length > ChannelTypeStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsChanSlotString: '" + chanTypeString + "' contained too many characters");
                chanTypeString = chanTypeString.Truncate(ChannelTypeStringMaxLength);
            }

            var txMsg = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            txMsg.AddByte((byte)NcUf8GraphicsObject.GOBJ_CHAN_TYPE_STR);
            txMsg.AddByte(screenIndex);
            foreach (char c in chanTypeString.ToCharArray())
            {
                txMsg.AddByte((byte)c);
            }
            txMsg.End();
            m_priroraDevice.QueueForSend($"GraphicsObject GOBJ_CHAN_TYPE_STR {screenIndex}", txMsg);
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Follows the standard dispose pattern. SuppressFinalize skips finalization for types in
        /// this hierarchy that declare a finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by m_disposed, so repeated calls do nothing. Only the reset event is released,
        /// and only on the managed path. The update thread and the registered controls are not
        /// touched here.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (!m_disposed)
            {
                if (canDisposeManagedResources)
                {
                    m_doUpdateResetEvent?.Dispose();
                }

                m_disposed = true;
            }
        }

        #endregion
    }
}
