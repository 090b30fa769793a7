using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.EvratixDisplay;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;
using PRIRORA.TelviLor.AssignerControls;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.ValdaRio;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    /// <summary>
    /// PluginTileDisplay listens to the tile screen assigner controls in order to display the correct graphics
    /// on the Logitonix PIC LCD.
    /// </summary>
    public class PluginTileDisplay : QuanoViaControl, IDisposable
    {
        #region Private data

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginTileDisplay", SourceLevels.Warning);

        // host
        private readonly PriroraDevice m_priroraDevice;

        /// <summary>
        /// All display info required to power the tilebox screen.
        /// </summary>
        private struct UpdateInfo
        {
            public bool? m_testModeActive;
            public bool? m_screenSaverActive;
            public LedColourType? m_backSwitch;
            public LedColourType? m_confirmSwitch;
            public NcUc1GraphicsMode? m_graphicsMode;
            public string m_topStringValue;
            public IReadOnlyList<string> m_chanMenuStrings;
            public string m_chanValueString;
            public IReadOnlyList<string> m_compMenuStrings;
            public string m_compValueString;
            public IReadOnlyList<string> m_fullMenuStrings;
            public IReadOnlyList<string> m_presetMenuStrings;
            public string m_returnString;
            public byte? m_scrollbarPercentage;
            public bool? m_confirmFlag;
            public bool? m_chanStripSelectActive;
            public bool? m_busCompSelectActive;
            public ChannelStripRoutingType? m_routingOrder;
            public bool? m_transportStopActive;
            public bool? m_transportPlayActive;
            public string m_chanTypeString;
            public IReadOnlyList<string> m_extendedFunctionStrings;
            public string m_extendedFunctionsValueString;
            public string m_extendedFunctionsUnitsString;
            public IReadOnlyList<NcUc1ExtendedFunctionsLedArrayLedBrightness> m_extendedFunctionLedArrayBrightnesses;
            public bool? m_extendedFunctionInvalid;
            public bool? m_extendedFunctionDimmed;

            public void Init()
            {
                m_testModeActive = false;
                m_screenSaverActive = false;
                m_backSwitch = LedColourType.Off;
                m_confirmSwitch = LedColourType.Off;
                m_graphicsMode = NcUc1GraphicsMode.INTRO;
                m_topStringValue = string.Empty;
                m_chanMenuStrings = new string[PluginTileDisplay.ChanMenuNumStrings];
                m_chanValueString = string.Empty;
                m_compMenuStrings = new string[PluginTileDisplay.CompMenuNumStrings];
                m_compValueString = string.Empty;
                m_fullMenuStrings = new string[PluginTileDisplay.FullMenuNumStrings];
                m_presetMenuStrings = new string[PluginTileDisplay.PresetMenuNumStrings];
                m_returnString = string.Empty;
                m_scrollbarPercentage = 0;
                m_confirmFlag = false;
                m_chanStripSelectActive = false;
                m_busCompSelectActive = false;
                m_routingOrder = ChannelStripRoutingType.Invalid;
                m_transportStopActive = false;
                m_transportPlayActive = false;
                m_chanTypeString = string.Empty;
                m_extendedFunctionStrings = new string[PluginTileDisplay.ExtendedFunctionsModeNumStrings];
                m_extendedFunctionsValueString = string.Empty;
                m_extendedFunctionsUnitsString = string.Empty;
                var ledArrayBrightnesses = Enumerable.ToList(Enumerable.Repeat(NcUc1ExtendedFunctionsLedArrayLedBrightness.OFF, PluginTileDisplay.ExtendedFunctionsLedArraySize));
                ledArrayBrightnesses[PluginTileDisplay.ExtendedFunctionsLedArrayTextLedIndex] = NcUc1ExtendedFunctionsLedArrayLedBrightness.ON;
                m_extendedFunctionLedArrayBrightnesses = ledArrayBrightnesses;
                m_extendedFunctionInvalid = true;
                m_extendedFunctionDimmed = false;
            }

            public void ResetToNulls()
            {
                m_testModeActive = null;
                m_screenSaverActive = null;
                m_backSwitch = null;
                m_confirmSwitch = null;
                m_graphicsMode = null;
                m_topStringValue = null;
                m_chanMenuStrings = null;
                m_chanValueString = null;
                m_compMenuStrings = null;
                m_compValueString = null;
                m_fullMenuStrings = null;
                m_presetMenuStrings = null;
                m_returnString = null;
                m_scrollbarPercentage = null;
                m_confirmFlag = null;
                m_chanStripSelectActive = null;
                m_busCompSelectActive = null;
                m_routingOrder = null;
                m_transportStopActive = null;
                m_transportPlayActive = null;
                m_chanTypeString = null;
                m_extendedFunctionStrings = null;
                m_extendedFunctionsValueString = null;
                m_extendedFunctionsUnitsString = null;
                m_extendedFunctionLedArrayBrightnesses = null;
                m_extendedFunctionInvalid = null;
                m_extendedFunctionDimmed = null;
            }

            public void DeepCopy(UpdateInfo info)
            {
                m_testModeActive = info.m_testModeActive;
                m_screenSaverActive = info.m_screenSaverActive;
                m_backSwitch = info.m_backSwitch;
                m_confirmSwitch = info.m_confirmSwitch;
                m_graphicsMode = info.m_graphicsMode;
                m_topStringValue = info.m_topStringValue;
                m_chanMenuStrings = info.m_chanMenuStrings;
                m_chanValueString = info.m_chanValueString;
                m_compMenuStrings = info.m_compMenuStrings;
                m_compValueString = info.m_compValueString;
                m_fullMenuStrings = info.m_fullMenuStrings;
                m_presetMenuStrings = info.m_presetMenuStrings;
                m_returnString = info.m_returnString;
                m_scrollbarPercentage = info.m_scrollbarPercentage;
                m_confirmFlag = info.m_confirmFlag;
                m_chanStripSelectActive = info.m_chanStripSelectActive;
                m_busCompSelectActive = info.m_busCompSelectActive;
                m_routingOrder = info.m_routingOrder;
                m_transportStopActive = info.m_transportStopActive;
                m_transportPlayActive = info.m_transportPlayActive;
                m_chanTypeString = info.m_chanTypeString;
                m_extendedFunctionStrings = info.m_extendedFunctionStrings;
                m_extendedFunctionsValueString = info.m_extendedFunctionsValueString;
                m_extendedFunctionsUnitsString = info.m_extendedFunctionsUnitsString;
                m_extendedFunctionLedArrayBrightnesses = info.m_extendedFunctionLedArrayBrightnesses;
                m_extendedFunctionInvalid = info.m_extendedFunctionInvalid;
                m_extendedFunctionDimmed = info.m_extendedFunctionDimmed;
            }
        }

        private readonly UpdateInfo m_defaultInfo;

        private UpdateInfo m_currentInfo;
        private UpdateInfo m_updateInfo;

        public const int TopStringMaxLength = 18;
        public const int ChanMenuDataStringMaxLength = 12;
        public const int ChanMenuNumStrings = 3;
        public const int ChanCtrlValueStringMaxLength = 12;

        public const int CompMenuDataStringMaxLength = 14;
        public const int CompMenuNumStrings = 3;
        public const int CompMenuFpLegendedStringPosition = 1;
        public const int CompCtrlValueStringMaxLength = 14;

        public const int FullMenuDataStringMaxLength = 15;
        public const int FullMenuNumStrings = 5;

        public const int PresetMenuStringMaxLength = 14;
        public const int PresetMenuNumStrings = 2;

        public const int ExtendedFunctionsListMaxLength = 14;
        public const int ExtendedFunctionsModeNumStrings = 3;
        public const int ExtendedFunctionsFpLegendedStringPosition = 1;

        public const int ReturnStringMaxLength = 14;

        private readonly AutoResetEvent m_doUpdateResetEvent = new AutoResetEvent(initialState: false);
        private readonly object m_currentAndUpdateInfoLock = new object();

        // laws
        private ILaw m_scrollBarLaw;

        private const int ScrollbarMaxPercentage = 100;

        private static readonly double[] s_ledRingLedBrightnessPercentages = new double[] { 0, 33, 66, 100 };
        public const int ExtendedFunctionsValueStringMaxLength = 5;
        private const string ExtendedFunctionsOutputInvalidValueString = @"N/A";
        public const int ExtendedFunctionsUnitsStringMaxLength = 3;
        private const int ExtendedFunctionsNumLedRingLeds = 11;
        private const int ExtendedFunctionsLedArraySize = ExtendedFunctionsNumLedRingLeds + 1;
        private const int ExtendedFunctionsLedArrayTextLedIndex = ExtendedFunctionsLedArraySize - 1;

        public const int ChannelTypeStringMaxLength = 4;


        #endregion


        public PluginTileDisplay(PriroraDevice device, QuanoVia quanoVia)
          : base(quanoVia)
        {
            PriroraAssert.Assert(device != null, "PluginTileDisplay was provided with an invalid PriroraDevice");

            m_priroraDevice = device;

            m_defaultInfo = new UpdateInfo();
            m_defaultInfo.Init();

            m_currentInfo = new UpdateInfo();
            m_currentInfo.Init();

            m_updateInfo = new UpdateInfo();
            m_updateInfo.Init();

            var testModeActiveCtrl = new EventAssignerControl("Logitonix.Pic.Screen.TestModeActive", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            testModeActiveCtrl.DisplayChanged += TestModeActiveCtrl_DisplayChanged;
            m_priroraDevice.AddControl(testModeActiveCtrl);

            var horizontalFilterCrossover = new EventAssignerControl("Logitonix.Pic.Screen.Test.DisplayBackSwitch", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            horizontalFilterCrossover.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs("TestDisplayBackSwitch", e, m_defaultInfo.m_backSwitch, ref m_currentInfo.m_backSwitch, ref m_updateInfo.m_backSwitch);
            m_priroraDevice.AddControl(horizontalFilterCrossover);

            var verticalFilterCrossover = new EventAssignerControl("Logitonix.Pic.Screen.Test.DisplayConfirmSwitch", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            verticalFilterCrossover.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs("TestDisplayConfirmSwitch", e, m_defaultInfo.m_confirmSwitch, ref m_currentInfo.m_confirmSwitch, ref m_updateInfo.m_confirmSwitch);
            m_priroraDevice.AddControl(verticalFilterCrossover);

            var screenSaverActiveCtrl = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.ScreenSaverActive", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            screenSaverActiveCtrl.DisplayIfValidChanged += ScreenSaverActiveCtrl_DisplayChanged;
            m_priroraDevice.AddControl(screenSaverActiveCtrl);

            var graphicsMode = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.GraphicsMode", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            graphicsMode.DisplayIfValidChanged += GraphicsModeCtrl_DisplayChanged;
            m_priroraDevice.AddControl(graphicsMode);

            var topString = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.TopString", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            topString.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs("TopString", e, m_defaultInfo.m_topStringValue, ref m_currentInfo.m_topStringValue, ref m_updateInfo.m_topStringValue);
            m_priroraDevice.AddControl(topString);

            var chanMenuStrings = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ChanMenuStrings", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            chanMenuStrings.DisplayIfValidChanged += (_, e) => UpdateReadOnlyStringListFromStringListValueEventArgs("ChanMenuStrings", e, m_defaultInfo.m_chanMenuStrings, ref m_currentInfo.m_chanMenuStrings, ref m_updateInfo.m_chanMenuStrings);
            m_priroraDevice.AddControl(chanMenuStrings);

            var chanValueString = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ChanValueText", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            chanValueString.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs("ChanValueText", e, m_defaultInfo.m_chanValueString, ref m_currentInfo.m_chanValueString, ref m_updateInfo.m_chanValueString);
            m_priroraDevice.AddControl(chanValueString);

            var compMenuStrings = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.CompMenuStrings", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            compMenuStrings.DisplayIfValidChanged += (_, e) => UpdateReadOnlyStringListFromStringListValueEventArgs("CompMenuStrings", e, m_defaultInfo.m_compMenuStrings, ref m_currentInfo.m_compMenuStrings, ref m_updateInfo.m_compMenuStrings);
            m_priroraDevice.AddControl(compMenuStrings);

            var compValueString = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.CompValueText", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            compValueString.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs("CompValueText", e, m_defaultInfo.m_compValueString, ref m_currentInfo.m_compValueString, ref m_updateInfo.m_compValueString);
            m_priroraDevice.AddControl(compValueString);

            var fullMenuStrings = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.FullMenuStrings", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            fullMenuStrings.DisplayIfValidChanged += (_, e) => UpdateReadOnlyStringListFromStringListValueEventArgs("FullMenuStrings", e, m_defaultInfo.m_fullMenuStrings, ref m_currentInfo.m_fullMenuStrings, ref m_updateInfo.m_fullMenuStrings);
            m_priroraDevice.AddControl(fullMenuStrings);

            var presetMenuStrings = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.PresetMenuStrings", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            presetMenuStrings.DisplayIfValidChanged += (_, e) => UpdateReadOnlyStringListFromStringListValueEventArgs("PresetMenuStrings", e, m_defaultInfo.m_presetMenuStrings, ref m_currentInfo.m_presetMenuStrings, ref m_updateInfo.m_presetMenuStrings);
            m_priroraDevice.AddControl(presetMenuStrings);

            var returnString = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ReturnText", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            returnString.DisplayIfValidChanged += (sender, e) => UpdateStringFromTextArgs("ReturnText", e, m_defaultInfo.m_returnString, ref m_currentInfo.m_returnString, ref m_updateInfo.m_returnString);
            m_priroraDevice.AddControl(returnString);

            var scrollbarPositionCtrl = new EventAssignerControl("Logitonix.Pic.Screen.Display.ScrollPercentage", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            scrollbarPositionCtrl.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_scrollBarLaw, ScrollbarMaxPercentage);
            scrollbarPositionCtrl.DisplayChanged += (_, e) => UpdateByteFromLawRealArgs("ScrollPercentage", e, m_scrollBarLaw, m_defaultInfo.m_scrollbarPercentage, ref m_currentInfo.m_scrollbarPercentage, ref m_updateInfo.m_scrollbarPercentage);
            m_priroraDevice.AddControl(scrollbarPositionCtrl);

            var confirmFlag = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ConfirmFlag", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            confirmFlag.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("ConfirmFlag", e, m_defaultInfo.m_confirmFlag, ref m_currentInfo.m_confirmFlag, ref m_updateInfo.m_confirmFlag);
            m_priroraDevice.AddControl(confirmFlag);

            var chanStripSelectActive = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ChanStripSelectActiveFlag", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            chanStripSelectActive.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("ChanStripSelectFlag", e, m_defaultInfo.m_chanStripSelectActive, ref m_currentInfo.m_chanStripSelectActive, ref m_updateInfo.m_chanStripSelectActive);
            m_priroraDevice.AddControl(chanStripSelectActive);

            var busCompSelectActive = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.BusCompSelectActiveFlag", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            busCompSelectActive.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("BusCompSelectFlag", e, m_defaultInfo.m_busCompSelectActive, ref m_currentInfo.m_busCompSelectActive, ref m_updateInfo.m_busCompSelectActive);
            m_priroraDevice.AddControl(busCompSelectActive);

            var routingOrderControl = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.RoutingOrder", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            routingOrderControl.DisplayIfValidChanged += RoutingOrderCtrl_DisplayChanged;
            m_priroraDevice.AddControl(routingOrderControl);

            var stopActiveFlag = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.TransportStopActiveFlag", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            stopActiveFlag.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("StopActiveFlag", e, m_defaultInfo.m_transportStopActive, ref m_currentInfo.m_transportStopActive, ref m_updateInfo.m_transportStopActive);
            m_priroraDevice.AddControl(stopActiveFlag);

            var playActiveFlag = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.TransportPlayActiveFlag", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            playActiveFlag.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("PlayActiveFlag", e, m_defaultInfo.m_transportPlayActive, ref m_currentInfo.m_transportPlayActive, ref m_updateInfo.m_transportPlayActive);
            m_priroraDevice.AddControl(playActiveFlag);

            var chanTypeString = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ChannelTypeText", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            chanTypeString.DisplayIfValidChanged += (sender, e) => UpdateStringFromTextArgs("ChannelTypeText", e, m_defaultInfo.m_chanTypeString, ref m_currentInfo.m_chanTypeString, ref m_updateInfo.m_chanTypeString);
            m_priroraDevice.AddControl(chanTypeString);

            var extFunctionsListStrings = new DisplayIfValidEventAssignerControl("Logitonix.Pic.Screen.Display.ExtendedFunctionsStrings", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro);
            extFunctionsListStrings.DisplayIfValidChanged += (_, e) => UpdateReadOnlyStringListFromStringListValueEventArgs("ExtendedFunctionsStrings", e, m_defaultInfo.m_extendedFunctionStrings, ref m_currentInfo.m_extendedFunctionStrings, ref m_updateInfo.m_extendedFunctionStrings);
            m_priroraDevice.AddControl(extFunctionsListStrings);

            var extendedFunctionsOverallLedRingDimmer = new LedDrivenLedDimmer("Logitonix.Pic.Screen.ExtendedFunctionsLedRingDimmer", AssignerRegularity.PerConsole, /* from pro */ 1);
            extendedFunctionsOverallLedRingDimmer.BrightnessFractionChanged += ExtendedFunctionsOverallLedRingDimmerChanged;

            var extendedFunctionsLedRingLeds = new List<ILed>(ExtendedFunctionsNumLedRingLeds);
            for (int ledIndex = 0; ledIndex < ExtendedFunctionsNumLedRingLeds; ledIndex++)
            {
                extendedFunctionsLedRingLeds.Add(new ExtendedFunctionLedRingLed(ledIndex, this));
            }
            var extendedFunctionsLedRingDisplay = new LedRingDisplay(extendedFunctionsLedRingLeds, s_ledRingLedBrightnessPercentages);

            var extendedFunctionsUnitsAndValueDimmer = new LedDrivenLedDimmer("Logitonix.Pic.Screen.ExtendedFunctionsUnitsAndValueDimmer", AssignerRegularity.PerConsole, /* from pro */ 1);
            extendedFunctionsUnitsAndValueDimmer.BrightnessFractionChanged += ExtendedFunctionsUnitsAndValueDimmerChanged;

            var extendedFunctionsUnitsAndValue = new LgxControlLegendOrValueDisplayer();
            extendedFunctionsUnitsAndValue.DisplayIfValidChanged += ExtendedFunctionsUnitsAndValueChanged;

            var extendedFunctionsPositionControl = new DisplayPositionAssignerControl("Logitonix.Pic.Screen.ExtendedFunctionsPositionControl", AssignerRegularity.PerConsole, (int)AssignerTypes.EventAssignerDirection.FromPro, 0,
                                                                                        new List<IDisplayer>() { extendedFunctionsLedRingDisplay },
                                                                                        new List<IDisplaysLegendOrValue>() { extendedFunctionsUnitsAndValue });
            m_priroraDevice.AddControl(extendedFunctionsPositionControl);

            var thread = new Thread(DisplayUpdateThread);
            thread.IsBackground = true;
            thread.Name = "PluginTileDisplay Update Display Thread";
            ThreadManager.Add();

            thread.Start();
        }

        /// <summary>
        /// Copies all the current settings into the update info struct, which will trigger
        /// the next DisplayUpdateThread loop to run each update method in order.
        ///
        /// In particular, this is useful if another tilebox goes into test mode. This method will
        /// ensure the current tilebox fully refreshes when test mode ends.
        /// </summary>
        public void ResendLatestValues()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ResendLatestValues called. Requesting update of all parameters.");

            lock (m_currentAndUpdateInfoLock)
            {
                m_updateInfo.DeepCopy(m_currentInfo);
            }
            Update();
        }

        /// <summary>
        /// Signals the DisplayUpdateThread to start another Update loop.
        /// </summary>
        protected override void Update()
        {
            m_doUpdateResetEvent.Set();
        }

        /// <summary>
        /// Copies the update info and resets it to nulls. If the current info has been updated in
        /// the mean time, the copied info will only contain the updated values.
        ///
        /// Then triggers the relevant Send for each parameter with changed value.
        /// </summary>
        private void DisplayUpdateThread()
        {
            ThreadManager.Add();
            s_trace.TraceEvent(TraceEventType.Information, 0, "PluginTile starting display objects thread");

            var updateInfo = new UpdateInfo();

            bool testModeActive = false;
            bool screenSaverActive = false;
            NcUc1GraphicsMode graphicsMode = NcUc1GraphicsMode.INTRO;
            bool chanStripSelectActive = false;
            bool busCompSelectActive = false;
            IReadOnlyList<string> compMenuStrings = null;
            IReadOnlyList<string> presetMenuStrings = null;
            IReadOnlyList<string> extendedFunctionStrings = null;
            string topStringValue = string.Empty;
            string topStringOverride = null;

            bool transportStopActive = false;
            bool transportPlayActive = false;

            bool extendedFunctionInvalid = true;
            bool extendedFunctionDimmed = false;

            bool chanValueStringEmpty = true;

            while (m_doUpdateResetEvent.WaitOne())
            {
                try
                {
                    // wait for other update calls to be ready
                    Thread.Sleep(40);

                    // get and reset updateInfo
                    lock (m_currentAndUpdateInfoLock)
                    {
                        updateInfo.DeepCopy(m_updateInfo);
                        m_updateInfo.ResetToNulls();
                    }

                    // handle test mode first as it might override everything
                    if (updateInfo.m_testModeActive != null)
                    {
                        testModeActive = updateInfo.m_testModeActive.Value;

                        // if this tilebox is not in test mode, resend everything on this next loop
                        if (testModeActive == false)
                        {
                            lock (m_currentAndUpdateInfoLock)
                            {
                                updateInfo.DeepCopy(m_currentInfo);
                            }
                        }
                        else
                        {
                            // make current tilebox display blank and leave affected objects and flags as they currently are
                            m_quanoVia.DrawBox(0, 0, m_quanoVia.Width, m_quanoVia.Height, LedColourType.Dim, "testModeBackground");
                            // the background covers the test colours too, so draw them all again
                            lock (m_currentAndUpdateInfoLock)
                            {
                                updateInfo.DeepCopy(m_currentInfo);
                            }
                        }
                    }

                    if (testModeActive == true)
                    {
                        // test colour displays

                        // back switch and front border
                        if (updateInfo.m_backSwitch != null)
                        {
                            LedColourType mainColour = updateInfo.m_backSwitch.Value;
                            byte height = m_quanoVia.Height;
                            byte width = m_quanoVia.Width;

                            m_quanoVia.DrawBox(0, 0, width, 1, mainColour, "testBorderTop");                  // top
                            m_quanoVia.DrawBox(0, 0, 1, height, mainColour, "testBorderLeft");                // left
                            m_quanoVia.DrawBox(0, (byte)(height - 1), width, 1, mainColour, "testBorderBottom"); // bottom
                            m_quanoVia.DrawBox((byte)(width - 1), 0, 1, height, mainColour, "testBorderRight"); // right
                        }

                        // confirm and inner border
                        if (updateInfo.m_confirmSwitch != null)
                        {
                            LedColourType mainColour = updateInfo.m_confirmSwitch.Value;
                            byte height = m_quanoVia.Height;
                            byte width = m_quanoVia.Width;

                            // inner border (1 pixel wide inside main border)
                            m_quanoVia.DrawBox(1, 1, (byte)(width - 2), (byte)(height - 2), mainColour, "testConfirmSwitch");
                        }
                    }
                    else
                    {
                        // Graphics layout config flags and meta

                        bool graphicsConfigChanged = false;
                        if (updateInfo.m_graphicsMode != null)
                        {
                            graphicsMode = updateInfo.m_graphicsMode.Value;
                            graphicsConfigChanged = true;
                        }
                        if (updateInfo.m_screenSaverActive != null)
                        {
                            screenSaverActive = updateInfo.m_screenSaverActive.Value;
                            graphicsConfigChanged = true;
                        }
                        if (updateInfo.m_chanStripSelectActive != null)
                        {
                            chanStripSelectActive = updateInfo.m_chanStripSelectActive.Value;
                            graphicsConfigChanged = true;
                        }
                        if (updateInfo.m_busCompSelectActive != null)
                        {
                            busCompSelectActive = updateInfo.m_busCompSelectActive.Value;
                            graphicsConfigChanged = true;
                        }
                        if ((updateInfo.m_chanValueString != null) && (string.IsNullOrWhiteSpace(updateInfo.m_chanValueString) != chanValueStringEmpty))
                        {
                            chanValueStringEmpty = string.IsNullOrWhiteSpace(updateInfo.m_chanValueString);
                            graphicsConfigChanged = true;
                        }
                        string topStringOverrideBeforeUpdate = topStringOverride;
                        bool updateTopString = false;
                        bool updateModeDisplayingCompMenuStrings = false;

                        if (graphicsConfigChanged)
                        {
                            SendLayoutMode(graphicsMode, screenSaverActive, chanStripSelectActive, busCompSelectActive, chanValueStringEmpty, out var topStringOverrideToSend, out var modeDisplayingCompMenuStringsToSend);
                            if (topStringOverrideToSend != topStringOverrideBeforeUpdate)
                            {
                                topStringOverride = topStringOverrideToSend;
                                updateTopString = true;
                            }
                            if (modeDisplayingCompMenuStringsToSend)
                            {
                                updateModeDisplayingCompMenuStrings = true;
                            }
                        }

                        if (updateInfo.m_topStringValue != null)
                        {
                            topStringValue = updateInfo.m_topStringValue;
                            if (topStringOverrideBeforeUpdate == null)
                            {
                                updateTopString = true;
                            }
                        }
                        if (updateTopString)
                        {
                            SendGraphicsTopString(topStringOverride ?? topStringValue);
                        }

                        if (updateInfo.m_compMenuStrings != null)
                        {
                            compMenuStrings = updateInfo.m_compMenuStrings;
                            if (graphicsMode == NcUc1GraphicsMode.HOME)
                            {
                                updateModeDisplayingCompMenuStrings = true;
                            }
                        }
                        if (updateInfo.m_presetMenuStrings != null)
                        {
                            presetMenuStrings = updateInfo.m_presetMenuStrings;
                            if (graphicsMode == NcUc1GraphicsMode.PRESET)
                            {
                                updateModeDisplayingCompMenuStrings = true;
                            }
                        }
                        if (updateInfo.m_extendedFunctionStrings != null)
                        {
                            extendedFunctionStrings = updateInfo.m_extendedFunctionStrings;
                            if (graphicsMode == NcUc1GraphicsMode.EXTF)
                            {
                                updateModeDisplayingCompMenuStrings = true;
                            }
                        }
                        if (updateModeDisplayingCompMenuStrings)
                        {
                            var fpLegendedList = graphicsMode switch
                            {
                                NcUc1GraphicsMode.EXTF => extendedFunctionStrings,
                                NcUc1GraphicsMode.PRESET => new string[] { string.Empty, presetMenuStrings[0], presetMenuStrings[1] },
                                _ => compMenuStrings
                            };
                            SendGraphicsCompMenuStrings(fpLegendedList);
                        }


                        if (updateInfo.m_chanMenuStrings != null)
                        {
                            SendGraphicsChanMenuStrings(updateInfo.m_chanMenuStrings);
                        }

                        if (updateInfo.m_chanValueString != null)
                        {
                            SendGraphicsChanValue(updateInfo.m_chanValueString);
                        }

                        if (updateInfo.m_compValueString != null)
                        {
                            SendGraphicsCompValue(updateInfo.m_compValueString);
                        }

                        if (updateInfo.m_fullMenuStrings != null)
                        {
                            SendGraphicsFullMenuStrings(updateInfo.m_fullMenuStrings);
                        }

                        if (updateInfo.m_returnString != null)
                        {
                            SendGraphicsReturnString(updateInfo.m_returnString);
                        }

                        if (updateInfo.m_scrollbarPercentage != null)
                        {
                            SendScrollPosition(updateInfo.m_scrollbarPercentage.Value);
                        }

                        if (updateInfo.m_confirmFlag != null)
                        {
                            SendConfirmFlag(updateInfo.m_confirmFlag.Value);
                        }

                        if (updateInfo.m_routingOrder != null)
                        {
                            var routingMode = updateInfo.m_routingOrder.Value.ToNcUc1GraphicsRoutingOrder(out bool externalSidechain);
                            SendRoutingOrder(routingMode, externalSidechain);
                        }

                        bool updateTransport = false;
                        if (updateInfo.m_transportStopActive != null)
                        {
                            transportStopActive = updateInfo.m_transportStopActive.Value;
                            updateTransport = true;
                        }
                        if (updateInfo.m_transportPlayActive != null)
                        {
                            transportPlayActive = updateInfo.m_transportPlayActive.Value;
                            updateTransport = true;
                        }
                        if (updateTransport)
                        {
                            SendTransportKeys(transportStopActive, transportPlayActive);
                        }

                        if (updateInfo.m_chanTypeString != null)
                        {
                            SendGraphicsChannelTypeString(updateInfo.m_chanTypeString);
                        }

                        if (updateInfo.m_extendedFunctionsValueString != null)
                        {
                            SendGraphicsExtendedFunctionsValueString(updateInfo.m_extendedFunctionsValueString);
                        }

                        if (updateInfo.m_extendedFunctionsUnitsString != null)
                        {
                            SendGraphicsExtendedFunctionsUnitsString(updateInfo.m_extendedFunctionsUnitsString);
                        }

                        if (updateInfo.m_extendedFunctionInvalid != null || updateInfo.m_extendedFunctionDimmed != null)
                        {
                            if (updateInfo.m_extendedFunctionInvalid != null)
                            {
                                extendedFunctionInvalid = updateInfo.m_extendedFunctionInvalid.Value;
                            }
                            if (updateInfo.m_extendedFunctionDimmed != null)
                            {
                                extendedFunctionDimmed = updateInfo.m_extendedFunctionDimmed.Value;
                            }

                            NcUc1ExtendedFunctionsLedPalette ledPalette = NcUc1ExtendedFunctionsLedPalette.ON;
                            if (extendedFunctionDimmed)
                            {
                                ledPalette = NcUc1ExtendedFunctionsLedPalette.DIM;
                            }
                            if (extendedFunctionInvalid)
                            {
                                ledPalette = NcUc1ExtendedFunctionsLedPalette.OFF;
                            }
                            SendGraphicsExtendedFunctionsLedPalette(ledPalette);
                        }

                        if (updateInfo.m_extendedFunctionLedArrayBrightnesses != null)
                        {
                            SendGraphicsExtendedFunctionsLedArrayBrightnesses(updateInfo.m_extendedFunctionLedArrayBrightnesses);
                        }
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Critical, 0, e.ToString());
                    // Rethrow the exception to kill the process if configuration said to terminate the process for unhandled exceptions, NOT otherwise.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
                }
            }
        }

        #region Display Updations

        /// <summary>
        /// Graphics Mode Event/Display Changed
        /// </summary>
        private void GraphicsModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            NcUc1GraphicsMode receivedValue;
            if (e is EnumValueEventArgs<NcUc1GraphicsMode> graphicsModeArgs)
            {
                receivedValue = graphicsModeArgs.EnumValue;
            }
            else if (e == null)
            {
                receivedValue = m_defaultInfo.m_graphicsMode.Value;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"LayoutMode Received unexpected args {e}. Expected NcUc1GraphicsMode args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (receivedValue != m_currentInfo.m_graphicsMode)
                {
                    m_currentInfo.m_graphicsMode = receivedValue;
                    m_updateInfo.m_graphicsMode = m_currentInfo.m_graphicsMode;
                }
            }

            Update();
        }

        /// <summary>
        /// Routing Order Event/Display Changed
        /// </summary>
        private void RoutingOrderCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            ChannelStripRoutingType receivedValue;
            if (e is EnumValueEventArgs<ChannelStripRoutingType> setTypeArgs)
            {
                receivedValue = setTypeArgs.EnumValue;
            }
            else if (e == null)
            {
                receivedValue = m_defaultInfo.m_routingOrder.Value;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"RoutingOrderCtrl Received unexpected args {e}. Expected ChannelStripRoutingType args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (receivedValue != m_currentInfo.m_routingOrder)
                {
                    m_currentInfo.m_routingOrder = receivedValue;
                    m_updateInfo.m_routingOrder = m_currentInfo.m_routingOrder;
                }
            }

            Update();
        }

        protected void UpdateLawFromPrepareArgs(PrepareEventArgs e, ref ILaw law, double maxControlPosition)
        {
            law = LawBuilder.MakeMeALaw(e, maxControlPosition, 0.0, 0.25, false);
        }

        private void UpdateStringFromTextArgs(string loggingIdentifier, ValueEventArgs e, string defaultString, ref string currentString, ref string updateString)
        {
            string stringValue;

            if (e is TextValueEventArgs textValueArgs)
            {
                stringValue = textValueArgs.TxtValue ?? string.Empty;
            }
            else if (e == null)
            {
                stringValue = defaultString;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateStringFromTextArgs Received unexpected args {e} for {loggingIdentifier}. Expected text args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (stringValue != currentString)
                {
                    currentString = stringValue;
                    updateString = currentString;
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateStringFromTextArgs for {0} updated to {1}.", loggingIdentifier, stringValue);

            Update();
        }

        private void UpdateReadOnlyStringListFromStringListValueEventArgs(string loggingIdentifier, ValueEventArgs e, IReadOnlyList<string> defaultStringList, ref IReadOnlyList<string> currentStringList, ref IReadOnlyList<string> updateStringList)
        {
            IReadOnlyList<string> stringListValue;

            if (e is StringListValueEventArgs stringListValueArgs)
            {
                stringListValue = (IReadOnlyList<string>)stringListValueArgs.StringListValue ?? Array.Empty<string>();
            }
            else if (e == null)
            {
                stringListValue = defaultStringList;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateStringListFromTextArgs Received unexpected args {e} for {loggingIdentifier}. Expected text args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (!stringListValue.SequenceEqual(currentStringList))
                {
                    currentStringList = stringListValue;
                    updateStringList = currentStringList;
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateStringListFromTextArgs for {0} updated to {1}.", loggingIdentifier, stringListValue);

            Update();
        }

        protected void UpdateLedColourTypeFromLedArgs(string loggingIdentifier, ValueEventArgs e,
                                                      LedColourType? defaultLedColourValue,
                                                      ref LedColourType? currentLedColourValue,
                                                      ref LedColourType? updateLedColourValue)
        {
            LedColourType? valueMainColour;
            if (e is LedValueEventArgs ledArgs)
            {
                valueMainColour = ledArgs.MainColour;
            }
            else if (e == null)
            {
                valueMainColour = defaultLedColourValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateLedColourTypeFromLedArgs {loggingIdentifier} received unexpected args {e}. Expected led args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                updateLedColourValue = valueMainColour;
                currentLedColourValue = valueMainColour;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromLedArgs {loggingIdentifier} set to '{currentLedColourValue}'.");
            }

            Update();
        }

        protected void UpdateBoolFromBoolArgs(string loggingIdentifier, ValueEventArgs e,
                                                bool? defaultValue,
                                                ref bool? currentValue,
                                                ref bool? updateValue)
        {
            bool? value;
            if (e is BoolValueEventArgs ledArgs)
            {
                value = ledArgs.BoolValue;
            }
            else if (e == null)
            {
                value = defaultValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateBoolFromBoolArgs {loggingIdentifier} received unexpected args {e}. Expected bool args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                updateValue = value;
                currentValue = value;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateBoolFromBoolArgs {loggingIdentifier} set to '{currentValue}'.");

            Update();
        }

        protected void UpdateBoolFromLedOrBoolArgs(string loggingIdentifier, ValueEventArgs e,
                                                bool? defaultValue,
                                                ref bool? currentValue,
                                                ref bool? updateValue)
        {
            bool? value;
            if (e is LedValueEventArgs ledArgs)
            {
                value = ledArgs.LedStatus != LedStatus.OFF && ledArgs.LedStatus != LedStatus.BYPASS;
            }
            else if (e is BoolValueEventArgs boolArgs)
            {
                value = boolArgs.BoolValue;
            }
            else if (e == null)
            {
                value = defaultValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateBoolFromLedOrBoolArgs {loggingIdentifier} received unexpected args {e}. Expected LED or Bool args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                updateValue = value;
                currentValue = value;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateBoolFromLedOrBoolArgs {loggingIdentifier} set to '{currentValue}'.");

            Update();
        }

        protected void UpdateByteFromLawRealArgs(string loggingIdentifier, ValueEventArgs e, ILaw law,
                                                 byte? defaultValue,
                                                 ref byte? currentValue,
                                                 ref byte? updateValue)
        {
            byte? value;

            if (e is RealValueEventArgs realValueEventArgs)
            {
                int rawIntResult = Convert.ToInt32(law.FunctionToControl(realValueEventArgs.RealValue));
                if (rawIntResult > byte.MaxValue || rawIntResult < byte.MinValue)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateByteFromRealArgs {loggingIdentifier} received real value outside byte range {realValueEventArgs.RealValueAsInt}");
                    rawIntResult = RangeLimitHelper.RangeLimit(rawIntResult, byte.MinValue, byte.MaxValue);
                }
                value = (byte)rawIntResult;
            }
            else if (e == null)
            {
                value = defaultValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateByteFromRealArgs {loggingIdentifier} received unexpected args {e}. Expected real args");
                return;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                updateValue = value;
                currentValue = value;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateByteFromRealArgs got '{value}'.");

            Update();
        }

        #endregion

        #region Event Args Received

        /// <summary>
        /// Test Mode Event/Display Changed
        /// </summary>
        private void TestModeActiveCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e is LedValueEventArgs ledArgs)
            {
                value = ledArgs.LedStatus == LedStatus.DIM;
            }
            else if (e == null)
            {
                value = m_defaultInfo.m_testModeActive.Value;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"TestModeActiveCtrl Received unexpected args {e}. Expected led args");
                return;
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
        /// Screen Saver Event/Display Changed
        /// </summary>
        private void ScreenSaverActiveCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            bool value;
            if (e is EnumValueEventArgs<TileScreenSaverState> enumArgs)
            {
                value = enumArgs.EnumValue == TileScreenSaverState.SCREEN_SAVER_ACTIVE;
            }
            else if (e == null)
            {
                value = m_defaultInfo.m_screenSaverActive.Value;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"ScreenSaverActiveCtrl Received unexpected args {e}. Expected enum args");
                return;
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

        private void ExtendedFunctionsUnitsAndValueDimmerChanged(object sender, EventArgs e)
        {
            if (sender is ILedDimmer dimmer)
            {
                UpdateExtendedFunctionsLedFromPercentage(ExtendedFunctionsLedArrayTextLedIndex, dimmer.BrightnessFraction * 100);
            }
            Update();
        }

        private void ExtendedFunctionsOverallLedRingDimmerChanged(object sender, EventArgs e)
        {
            if (sender is ILedDimmer dimmer)
            {
                bool dimmed = dimmer.BrightnessFraction < 1.0;

                lock (m_currentAndUpdateInfoLock)
                {
                    if (m_currentInfo.m_extendedFunctionDimmed != dimmed)
                    {
                        m_currentInfo.m_extendedFunctionDimmed = dimmed;
                        m_updateInfo.m_extendedFunctionDimmed = m_currentInfo.m_extendedFunctionDimmed;
                    }
                }
            }
            Update();
        }

        private class ExtendedFunctionLedRingLed : ILed
        {
            public int LedIndex { get; }

            public LedColourType MainColour { get; set; }

            private LedStatus m_ledStatus;
            private double m_mainBrightnessPercentage;

            public double MainBrightnessPercentage { get => m_mainBrightnessPercentage;
                                                     set {
                                                            m_mainBrightnessPercentage = value;
                                                            m_display.ExtendedFunctionsLedRingLedChanged(this);
                                                     }
                                                   }

            public LedStatus LedStatus { get => m_ledStatus;
                                         set {
                                                m_ledStatus = value;
                                                m_display.ExtendedFunctionsLedRingLedChanged(this);
                                         }
                                       }

            private readonly PluginTileDisplay m_display;

            public ExtendedFunctionLedRingLed(int index, PluginTileDisplay display)
            {
                LedIndex = index;
                m_display = display;
            }
        }

        private void ExtendedFunctionsLedRingLedChanged(ExtendedFunctionLedRingLed led)
        {
            double percentageBrightness = led.LedStatus == LedStatus.BYPASS ? 0.0 : led.MainBrightnessPercentage;
            UpdateExtendedFunctionsLedFromPercentage(led.LedIndex, percentageBrightness);
        }

        private void UpdateExtendedFunctionsLedFromPercentage(int ledIndex, double percentageBrightness)
        {
            NcUc1ExtendedFunctionsLedArrayLedBrightness ledArrayLedBrightness;
            if (percentageBrightness < s_ledRingLedBrightnessPercentages[1])
                ledArrayLedBrightness = NcUc1ExtendedFunctionsLedArrayLedBrightness.OFF;
            else if (percentageBrightness < s_ledRingLedBrightnessPercentages[2])
                ledArrayLedBrightness = NcUc1ExtendedFunctionsLedArrayLedBrightness.LO_DIM;
            else if (percentageBrightness < s_ledRingLedBrightnessPercentages[3])
                ledArrayLedBrightness = NcUc1ExtendedFunctionsLedArrayLedBrightness.HI_DIM;
            else
                ledArrayLedBrightness = NcUc1ExtendedFunctionsLedArrayLedBrightness.ON;

            lock (m_currentAndUpdateInfoLock)
            {
                if (ledArrayLedBrightness != m_currentInfo.m_extendedFunctionLedArrayBrightnesses[ledIndex])
                {
                    var extendedFunctionLedArrayBrightnesses = new List<NcUc1ExtendedFunctionsLedArrayLedBrightness>(m_currentInfo.m_extendedFunctionLedArrayBrightnesses);
                    extendedFunctionLedArrayBrightnesses[ledIndex] = ledArrayLedBrightness;
                    m_currentInfo.m_extendedFunctionLedArrayBrightnesses = extendedFunctionLedArrayBrightnesses;
                    m_updateInfo.m_extendedFunctionLedArrayBrightnesses = m_currentInfo.m_extendedFunctionLedArrayBrightnesses;
                }
            }

            Update();
        }

        private void ExtendedFunctionsUnitsAndValueChanged(object sender, LgxControlLegendOrValueDisplayer.DisplayInfoEventArgs e)
        {
            string unitsString;
            string valueString;
            bool extendedFunctionInvalid;
            if (e == null)
            {
                unitsString = string.Empty;
                valueString = ExtendedFunctionsOutputInvalidValueString;
                extendedFunctionInvalid = true;
            }
            else
            {
                ValueDisplayText displayText = e.ValueDisplayStringGenerator.BuildValueDisplayString(e.ValueEventArgs, e.PrepareEventArgs, 8, 5);
                unitsString = displayText.Units;
                valueString = displayText.Value;
                extendedFunctionInvalid = false;
            }

            lock (m_currentAndUpdateInfoLock)
            {
                if (unitsString != m_currentInfo.m_extendedFunctionsUnitsString)
                {
                    m_currentInfo.m_extendedFunctionsUnitsString = unitsString ?? string.Empty;
                    m_updateInfo.m_extendedFunctionsUnitsString = m_currentInfo.m_extendedFunctionsUnitsString;
                }
                if (valueString != m_currentInfo.m_extendedFunctionsValueString)
                {
                    m_currentInfo.m_extendedFunctionsValueString = valueString ?? string.Empty;
                    m_updateInfo.m_extendedFunctionsValueString = m_currentInfo.m_extendedFunctionsValueString;
                }
                if (extendedFunctionInvalid != m_currentInfo.m_extendedFunctionInvalid)
                {
                    m_currentInfo.m_extendedFunctionInvalid = extendedFunctionInvalid;
                    m_updateInfo.m_extendedFunctionInvalid = m_currentInfo.m_extendedFunctionInvalid;
                }
            }

            Update();
        }

        #endregion Event Args Received

        #region LCD Display Objects Data to Send

        /// <summary>
        /// Request PiC Tempest display Layout mode
        /// </summary>
        private void SendLayoutMode(NcUc1GraphicsMode graphicsMode, bool screenSaverActive, bool chanStripSelectActive, bool busCompSelectActive, bool chanValueStringEmpty, out string topStringOverride, out bool modeDisplayingCompMenuStrings)
        {
            topStringOverride = null;
            NcUc1GraphicsLayoutMode mode;
            byte layoutModeSwitch = 0;
            if (screenSaverActive)
            {
                mode = NcUc1GraphicsLayoutMode.ScreenSaver;
                layoutModeSwitch = 255;
            }
            else
            {
                switch (graphicsMode)
                {
                    case NcUc1GraphicsMode.INTRO:
                        mode = NcUc1GraphicsLayoutMode.Intro;
                        layoutModeSwitch = 0;
                        break;
                    case NcUc1GraphicsMode.HOME:
                        mode = NcUc1GraphicsLayoutMode.Main;
                        if (chanStripSelectActive)
                        {
                            layoutModeSwitch = 1;
                            topStringOverride = "SELECT CHANNEL";
                        }
                        else if (busCompSelectActive)
                        {
                            layoutModeSwitch = 2;
                            topStringOverride = "SELECT BUS COMP";
                        }
                        else
                        {
                            layoutModeSwitch = 0;
                        }
                        break;
                    case NcUc1GraphicsMode.TRANSPORT:
                        mode = NcUc1GraphicsLayoutMode.TransportMode;
                        if (chanStripSelectActive)
                        {
                            layoutModeSwitch = 1;
                            topStringOverride = "SELECT CHANNEL";
                        }
                        else
                        {
                            layoutModeSwitch = 0;
                        }
                        break;
                    case NcUc1GraphicsMode.PRESET:
                        mode = NcUc1GraphicsLayoutMode.PresetMode;
                        layoutModeSwitch = 0;
                        break;
                    case NcUc1GraphicsMode.FULL:
                        mode = NcUc1GraphicsLayoutMode.FullMenu;
                        layoutModeSwitch = 0;
                        break;
                    case NcUc1GraphicsMode.ROUTING:
                        mode = NcUc1GraphicsLayoutMode.Routing;
                        if (!chanValueStringEmpty)
                        {
                            layoutModeSwitch = 1;
                        }
                        else
                        {
                            layoutModeSwitch = 0;
                        }
                        break;
                    case NcUc1GraphicsMode.EXTF:
                        mode = NcUc1GraphicsLayoutMode.ExtendedFunctionsMode;
                        if (!chanValueStringEmpty)
                        {
                            layoutModeSwitch = 2;
                        }
                        else
                        {
                            layoutModeSwitch = 0;
                        }
                        break;
                    default:
                        mode = NcUc1GraphicsLayoutMode.Intro;
                        layoutModeSwitch = 0;
                        PriroraAssert.Fail("Unknown NcUc1GraphicsMode");
                        break;
                }
            }
            modeDisplayingCompMenuStrings = mode switch
            {
                NcUc1GraphicsLayoutMode.Main => true,
                NcUc1GraphicsLayoutMode.PresetMode => true,
                NcUc1GraphicsLayoutMode.ExtendedFunctionsMode => true,
                _ => false,
            };

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Updating Layout mode {0} {1}", mode, layoutModeSwitch);

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_LAYOUT_MODE);
            message.AddByte((byte)mode);
            message.AddByte(layoutModeSwitch);
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_LAYOUT_MODE", message, noNeedForTraceLogging: false);
        }


        /// <summary>
        /// Send most current TopString text to Screen
        /// </summary>
        private void SendGraphicsTopString(string text)
        {
            SendGraphicsObjectString(text, TopStringMaxLength, NcUc1GraphicsObject.GOBJ_TOP_STRING);
        }

        /// <summary>
        /// Send Graphics Chan Menu Data Text to Screen
        /// </summary>
        private void SendGraphicsChanMenuStrings(IReadOnlyList<string> menuStrings)
        {
            SendGraphicsObjectStringList(menuStrings, ChanMenuNumStrings, ChanMenuDataStringMaxLength, NcUc1GraphicsObject.GOBJ_CHAN_MENU_DATA);
        }


        /// <summary>
        /// Send ChanValue text to screen
        /// </summary>
        private void SendGraphicsChanValue(string text)
        {
            SendGraphicsObjectString(text, ChanCtrlValueStringMaxLength, NcUc1GraphicsObject.GOBJ_CHAN_CTRL_VAL);
        }

        /// <summary>
        /// Send Comp Menu Data Text to Screen
        /// </summary>
        private void SendGraphicsCompMenuStrings(IReadOnlyList<string> menuStrings)
        {
            SendGraphicsObjectStringList(menuStrings, CompMenuNumStrings, CompMenuDataStringMaxLength, NcUc1GraphicsObject.GOBJ_COMP_MENU_DATA);
        }

        /// <summary>
        /// Send Comp Menu Value Text to Screen
        /// </summary>
        private void SendGraphicsCompValue(string text)
        {
            SendGraphicsObjectString(text, CompCtrlValueStringMaxLength, NcUc1GraphicsObject.GOBJ_COMP_CTRL_VAL);
        }

        /// <summary>
        /// Send Full Menu Data Text to Screen
        /// </summary>
        private void SendGraphicsFullMenuStrings(IReadOnlyList<string> menuStrings)
        {
            SendGraphicsObjectStringList(menuStrings, FullMenuNumStrings, FullMenuDataStringMaxLength, NcUc1GraphicsObject.GOBJ_FULL_MENU_DATA);
        }

        /// <summary>
        /// Send Return Legend Text to Screen
        /// </summary>
        private void SendGraphicsReturnString(string text)
        {
            SendGraphicsObjectString(text, ReturnStringMaxLength, NcUc1GraphicsObject.GOBJ_RTN_STRING);
        }

        /// <summary>
        /// Send Scroll Position to Screen
        /// </summary>
        private void SendScrollPosition(byte scrollPercentage)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending scroll percentage {0}", scrollPercentage);

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_SCROLLBAR_POS);
            message.AddByte(scrollPercentage);
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_SCROLLBAR_POS", message, noNeedForTraceLogging: false);
        }

        /// <summary>
        /// Send Confirm Flag Bool to Screen
        /// </summary>
        private void SendConfirmFlag(bool showConfirmFlag)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending confirm flag {0}", showConfirmFlag);

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_CONFIRM_FLAG);
            message.AddByte((byte)(showConfirmFlag ? 1 : 0));
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_CONFIRM_FLAG", message, noNeedForTraceLogging: false);
        }

        /// <summary>
        /// Send Routing Order to Screen
        /// </summary>
        private void SendRoutingOrder(NcUc1GraphicsRoutingOrder routingMode, bool externalSidechain)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending routing order {0}", routingMode);

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_ROUTING_ORDER);
            message.AddByte((byte)((byte)routingMode | (externalSidechain ? 0x80 : 0x00)));
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_ROUTING_ORDER", message, noNeedForTraceLogging: false);
        }

        /// <summary>
        /// Send Transport Key Status to Screen
        /// </summary>
        private void SendTransportKeys(bool stopKeyActive, bool playKeyActive)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending transport key states stop: {0}, play: {1}", stopKeyActive, playKeyActive);

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_TRSPT_KEY_STATE);

            NcUc1TransportKeyState transportKeyState = 0;
            if (stopKeyActive)
            {
                transportKeyState |= NcUc1TransportKeyState.STOP;
            }
            if (playKeyActive)
            {
                transportKeyState |= NcUc1TransportKeyState.PLAY;
            }

            message.AddByte((byte)transportKeyState);
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_TRSPT_KEY_STATE", message, noNeedForTraceLogging: false);
        }


        /// <summary>
        /// Send ChannelTypeString to Screen
        /// </summary>
        private void SendGraphicsChannelTypeString(string text)
        {
            SendGraphicsObjectString(text, ChannelTypeStringMaxLength, NcUc1GraphicsObject.GOBJ_CHAN_TYPE_STR);
        }

        /// <summary>
        /// Send ExtendedFunctionsValueString to Screen
        /// </summary>
        private void SendGraphicsExtendedFunctionsValueString(string text)
        {
            SendGraphicsObjectString(text, ExtendedFunctionsValueStringMaxLength, NcUc1GraphicsObject.GOBJ_EXTF_LVL_STR);
        }

        /// <summary>
        /// Send ExtendedFunctionsUnitsString to Screen
        /// </summary>
        private void SendGraphicsExtendedFunctionsUnitsString(string text)
        {
            SendGraphicsObjectString(text, ExtendedFunctionsUnitsStringMaxLength, NcUc1GraphicsObject.GOBJ_EXTF_UNITS_STR);
        }

        /// <summary>
        /// Send ExtendedFunctionsLedPalette to Screen
        /// </summary>
        private void SendGraphicsExtendedFunctionsLedPalette(NcUc1ExtendedFunctionsLedPalette palette)
        {
            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_EXTF_LED_PALETTE);
            message.AddByte((byte)palette);
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_EXTF_LED_PALETTE", message, noNeedForTraceLogging: false);
        }

        /// <summary>
        /// Send ExtendedFunctionsLedArrayBrightnesses to Screen
        /// </summary>
        private void SendGraphicsExtendedFunctionsLedArrayBrightnesses(IReadOnlyList<NcUc1ExtendedFunctionsLedArrayLedBrightness> updateInfoExtendedFunctionLedArrayBrightnesses)
        {
            if (s_trace.Switch.ShouldTrace((TraceEventType.Verbose)))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Sending LED brightnesses [{updateInfoExtendedFunctionLedArrayBrightnesses.AsString(separator: " ")}]");
            }
            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)NcUc1GraphicsObject.GOBJ_EXTF_LED_ARRAY);
            byte brightnessByte = 0;
            SetBrightnessInByte(ref brightnessByte, 0, updateInfoExtendedFunctionLedArrayBrightnesses[0]);
            SetBrightnessInByte(ref brightnessByte, 1, updateInfoExtendedFunctionLedArrayBrightnesses[1]);
            SetBrightnessInByte(ref brightnessByte, 2, updateInfoExtendedFunctionLedArrayBrightnesses[2]);
            SetBrightnessInByte(ref brightnessByte, 3, updateInfoExtendedFunctionLedArrayBrightnesses[3]);
            message.AddByte(brightnessByte);
            brightnessByte = 0;
            SetBrightnessInByte(ref brightnessByte, 0, updateInfoExtendedFunctionLedArrayBrightnesses[4]);
            SetBrightnessInByte(ref brightnessByte, 1, updateInfoExtendedFunctionLedArrayBrightnesses[5]);
            SetBrightnessInByte(ref brightnessByte, 2, updateInfoExtendedFunctionLedArrayBrightnesses[6]);
            SetBrightnessInByte(ref brightnessByte, 3, updateInfoExtendedFunctionLedArrayBrightnesses[7]);
            message.AddByte(brightnessByte);
            brightnessByte = 0;
            SetBrightnessInByte(ref brightnessByte, 0, updateInfoExtendedFunctionLedArrayBrightnesses[8]);
            SetBrightnessInByte(ref brightnessByte, 1, updateInfoExtendedFunctionLedArrayBrightnesses[9]);
            SetBrightnessInByte(ref brightnessByte, 2, updateInfoExtendedFunctionLedArrayBrightnesses[10]);
            SetBrightnessInByte(ref brightnessByte, 3, updateInfoExtendedFunctionLedArrayBrightnesses[11]);
            message.AddByte(brightnessByte);
            message.End();
            m_priroraDevice.QueueForSend("NcUc1GraphicsObject.GOBJ_EXTF_LED_ARRAY", message, noNeedForTraceLogging: false);
        }

        private void SetBrightnessInByte(ref byte brightnessByte, byte position, NcUc1ExtendedFunctionsLedArrayLedBrightness brightness)
        {
            byte brightnessInByte = (byte)((byte)brightness << (position * 2));
            brightnessByte = (byte)(brightnessByte | brightnessInByte);
        }

        /// <summary>
        /// Send String to NcUc1GraphicsObject PiC Uc1 graphics objects
        /// </summary>
        private void SendGraphicsObjectString(string text, int maxLength, NcUc1GraphicsObject graphicsObject)
        {
            PriroraAssert.Assert(text != null, "SendGraphicsObjectString text was null");
            if (text.Length > maxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendGraphicsObjectString: '" + text + "' contained too many characters");
                text = text.Truncate(maxLength);
            }

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)graphicsObject);

            foreach (char character in text)
            {
                message.AddByte((byte)character);
            }
            message.End();
            m_priroraDevice.QueueForSend($"NcUc1GraphicsObject.{graphicsObject}", message, noNeedForTraceLogging: false);
        }

        /// <summary>
        /// Send String to NcUc1GraphicsObject PiC Uc1 graphics objects
        /// </summary>
        private void SendGraphicsObjectStringList(IReadOnlyList<string> textArray, int numStrings, int maxTextLength, NcUc1GraphicsObject graphicsObject)
        {
            PriroraAssert.Assert(textArray != null, "SendGraphicsObjectStringList textArray was null");
            PriroraAssert.Assert(textArray.Count == numStrings, "SendGraphicsObjectStringList unexpected number of strings");

            TxMessage message = TxMessage.Allocate((byte)MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES);
            message.AddByte((byte)graphicsObject);

            for (int i = 0; i < numStrings; i++)
            {
                var text = (textArray[i] ?? string.Empty).PadRight(maxTextLength, '\0');
                for (int j = 0; j < maxTextLength; j++)
                {
                    message.AddByte((byte)text[j]);
                }
            }
            message.End();
            m_priroraDevice.QueueForSend($"NcUc1GraphicsObject.{graphicsObject}", message, noNeedForTraceLogging: false);
        }

        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(canDisposeManagedResources: true);
            GC.SuppressFinalize(this);
        }

        private bool m_disposed;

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
