/*
 * Keeps the surface tiles, plus the devices that are pending, misconfigured or not tiles at all,
 * each collection behind its own lock, and passes surface-wide actions on to every tile. A
 * subclass builds the single instance. Callers then run Initialise to register the TILES terminal
 * commands, and StartManaging to register for devices, start meters, subscribe to flash ticks and
 * start test mode. Commands, flash ticks, intensity changes and test-mode changes each walk the
 * tile list under its lock and call into each tile. Firmware updates run one at a time through an
 * interlocked counter. Version and tile lists reach the displays through assigner functions.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.Screen;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Subclasses supply RegisterForDevices and fill the collections through AddDevice and the
    /// pending, misconfigured and non-device helpers below. The private lists can only be reached
    /// through those helpers.
    /// </summary>
    public abstract class PriroraDeviceManager : IDisposable
    {
        /// <summary>
        /// Used at Information level for firmware update requests, update progress and errors from
        /// the background brightness reset.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraDeviceManager", System.Diagnostics.SourceLevels.Information );

        public const LedColourType DefaultColour = LedColourType.YELLOW;

        /// <summary>
        /// Filled by AddTerminalCommands and handed to the shared interpreter in Initialise.
        /// </summary>
        public CmdLevel CommandLevel { get; } = new CmdLevel( "TILES", "Tile commands" );

        /// <summary>
        /// Started in StartManaging, stopped while test mode is on and started again when it ends,
        /// and disposed in Dispose.
        /// </summary>
        private readonly PriroraDeviceMeterManager m_deviceMeterManager = new PriroraDeviceMeterManager();

        /// <summary>
        /// Carries the list built by SendTileInfoToFunction to the displays.
        /// </summary>
        private readonly TileInformationAssignerFunction m_tileInfoFunction = new TileInformationAssignerFunction("Tile Information", AssignerRegularity.NotSet, 0, 0);

        // Surface tiles.
        private readonly object m_tilesLockObj = new object();
        /// <summary>
        /// Guarded by m_tilesLockObj. Only AddDevice adds entries and nothing in this class removes
        /// them, so a tile that drops off stays listed; commands check IsConnected where it
        /// matters.
        /// </summary>
        private readonly List<PriroraDevice> m_tiles = new List<PriroraDevice>();

        // Tiles that are misconfigured (no longer enumerating via usb), but were at one time discovered
        private readonly Dictionary<string, MisconfiguredTileData> m_misconfiguredTileData = new Dictionary<string, MisconfiguredTileData>();
        /// <summary>
        /// Guards m_misconfiguredTileData; protected, so subclasses can also take it.
        /// </summary>
        protected readonly object m_misconfiguredLockObj = new object();

        // Devices attached to machine that are not PRIRORA devices (potentially only needed for factory surface tester)
        private readonly HashSet<string> m_nonPriroraDevices = new HashSet<string>();
        /// <summary>
        /// Guards m_nonPriroraDevices; protected, so subclasses can also take it.
        /// </summary>
        protected readonly object m_nonPriroraDeviceLockObj = new object();

        // Surface tiles that are pending information or need a firmware update so are not added to tiles yet.
        private readonly object m_pendingLockObj = new object();
        /// <summary>
        /// Keyed by device identifier. These devices still get flash codes in OnFlashStateChanged,
        /// although they are not in m_tiles.
        /// </summary>
        private readonly Dictionary<string, PendingTileData> m_pendingTileData = new Dictionary<string, PendingTileData>();

        // cached state
        protected long m_lastTileAddTime;

        /// <summary>
        /// Output-only function that takes the version rows built by SendUpdateListToFunction.
        /// </summary>
        private readonly UpdateListFunction m_updateListFunction;
        /// <summary>
        /// Lets a display request an update, which is routed back into DoUpdateFirmware.
        /// </summary>
        private readonly DoUpdateFirmwareFunction m_doUpdateFirmwareFunction;
        protected readonly bool m_applicationWasRestarted;
        /// <summary>
        /// Holds 0 when idle and 1 while DoUpdateFirmware is running. It is changed only through
        /// Interlocked calls.
        /// </summary>
        protected long m_tileFirmwareUpdateCount;

        /// <summary>
        /// Asserts that no other manager exists, then publishes this one as Instance. Both
        /// intensities start at -1, which means "not yet set", so the per-tile setters do nothing
        /// until a real value arrives. Without hibernation support the applicator stays null, and
        /// the hibernation helpers then do nothing through their ?. calls.
        /// </summary>
        protected PriroraDeviceManager(double testModeSurfaceIntensityPercentage, bool applicationWasRestarted)
        {
            PriroraAssert.Assert(Instance == null, "Created multiple prirora device managers.");
            Instance = this;
            m_updateListFunction = new UpdateListFunction();
            m_doUpdateFirmwareFunction = new DoUpdateFirmwareFunction(this);
            m_applicationWasRestarted = applicationWasRestarted;
            SurfaceIntensityPercentage = -1.0D;
            ScreenIntensityPercentage = -1;
            TestModeSurfaceIntensityPercentage = testModeSurfaceIntensityPercentage;

            if (Options.Options.SupportsSurfaceHibernation)
            {
                m_hibernationApplicator = new HibernationApplicator();
            }
        }

        /// <summary>
        /// Static, so listeners need no instance; raised only by OnBacklightColourChanged.
        /// </summary>
        public static event EventHandler BacklightColourChanged;
        /// <summary>
        /// Raised by OnTileCreated with the new tile's value event args.
        /// </summary>
        public event EventHandler<TileValueEventArgs> TileCreated;

        public static PriroraDeviceManager Instance { get; protected set; }
        public double SurfaceIntensityPercentage { get; protected set; }
        /// <summary>
        /// Whole percent, 0 to 100, once SetScreenIntensity has run; -1 until then.
        /// </summary>
        private int ScreenIntensityPercentage { get; set; }
        public double TestModeSurfaceIntensityPercentage { get; }
        /// <summary>
        /// Null unless Options.SupportsSurfaceHibernation was set when the constructor ran.
        /// </summary>
        protected HibernationApplicator m_hibernationApplicator { get; }

        public static Rgb BacklightColourRgb { get; set; } = RgbLedColours.ToTileRgb(BacklightColour.STANDARD_GRADE);

        /// <summary>
        /// Called once from StartManaging, before meters, flashing and test mode are started.
        /// </summary>
        protected abstract void RegisterForDevices();

        /// <summary>
        /// Fills the TILES level first and then adds it to the shared interpreter, so the
        /// interpreter receives the level with its commands already in it.
        /// </summary>
        public void Initialise()
        {
            AddTerminalCommands(CommandLevel);
            // Add tile command language to terminal interpreter
            Singleton<Interp>.Instance.AddCmd(CommandLevel);
        }

        /// <summary>
        /// Virtual, so subclasses can add commands to the same level. Update and Disconnect take a
        /// hex tile ID, which FetchTileIdFromArgs parses. UpdateByIndex counts only connected
        /// tiles.
        /// </summary>
        protected virtual void AddTerminalCommands(CmdLevel level)
        {
            level.AddCmd(new Cmd("Show", "Show all information about PriroraDeviceManager", ShowCmd));
            level.AddCmd(new Cmd("Search", "Search for Prirora devices.", SearchCmd));
            level.AddCmd(new Cmd("ShowTiles", "Show all detected Prirora devices.", ShowTilesCmd));
            level.AddCmd(new Cmd("RestartTile",
                "Restart the tile with the given serial",
                RestartTileCmd,
                new MandatoryArgument("serial", "Serial number of tile to restart.")));
            level.AddCmd(new Cmd("InitTile",
                "Init the tile with the given serial",
                InitTileCmd,
                new MandatoryArgument("serial", "Serial number of tile to init.")));
            level.AddCmd(new Cmd("ShowControls", "Show all detected Prirora device controls.", ShowControlsCmd));
            level.AddCmd(new Cmd("CAL", "Calibrate faders.", CalibrateCmd));
            level.AddCmd(new Cmd("Lock", "Lock the tiles.", LockTiles));
            level.AddCmd(new Cmd("Unlock", "Unlock the tiles.", UnlockTiles));
            level.AddCmd(new Cmd("Update",
                "Update a tile's firmware.",
                UpdateTileFirmwareCmd,
                new MandatoryArgument("Tile ID", "Hex ID of the tile in the form 0x1234.")));
            level.AddCmd(new Cmd("Disconnect",
                "Force a tile to disconnect.",
                DisconnectTileCmd,
                new MandatoryArgument("Tile ID", "Hex ID of the tile in the form 0x1234.")));
            level.AddCmd(new Cmd("calLED", "Calibrate RGB LED colours.", CalibrateDisplays, new MandatoryArgument("on", "true or false.")));
            level.AddCmd(new Cmd("SoakModeFaderMoveCount", "Sets/gets how many soak mode colour changes before the fader moves.", SoakModeFaderMoveCount, new OptionalArgument("count", "How many soak mode colour changes before the fader moves.")));
            level.AddCmd(new Cmd("GetControlStates",
                "Requests the current control states for the tile.",
                GetControlStates));
            level.AddCmd(new Cmd("SetBytePerSecondInterval",
                "Set the number of seconds between logging the number of bytes sent and received. Set 0 to disable the logging.",
                SetLogBytesPerInterval,
                new MandatoryArgument("Interval", "The interval between logging the number of bytes sent and received.")));
            level.AddCmd(new Cmd("NumTilesConnected",
                "Displays the number of tiles connected",
                NumTilesConnectedCmd));
            level.AddCmd(new Cmd("UpdateByIndex",
                "Update a tile's firmware by the connected index",
                UpdateTileFirmwareByIndexCmd,
                new MandatoryArgument("tileIndex", "Zero based index of the tile that will be updated.")));
        }

        /// <summary>
        /// Matches the serial exactly and finds the tile under the lock. RestartTile is called
        /// after the lock is released, so a slow restart does not block the other tile operations.
        /// </summary>
        private void RestartTileCmd(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("serial", out string serial))
            {
                Console.WriteLine("You must supply a serial number for the tile to restart.");
                return;
            }

            PriroraDevice tile = null;
            lock (m_tilesLockObj)
            {
                tile = m_tiles.Find(t => t.Serial == serial);
            }
            if (tile == null)
            {
                Console.WriteLine($"Could not find tile with serial {serial}");
                return;
            }
            if (!tile.IsConnected)
            {
                Console.WriteLine("Cannot restart a tile which is not connected.");
                return;
            }

            bool restartTileResult = tile.RestartTile();

            Console.WriteLine($"Restart tile returned {restartTileResult}");
        }

        /// <summary>
        /// Same lookup and connection check as RestartTileCmd, but calls InitTile.
        /// </summary>
        private void InitTileCmd(UserArgumentValues args)
        {
            if (!args.GetValueForArgument("serial", out string serial))
            {
                Console.WriteLine("You must supply a serial number for the tile to init.");
                return;
            }
        
            PriroraDevice tile = null;
            lock (m_tilesLockObj)
            {
                tile = m_tiles.Find(t => t.Serial == serial);
            }

            if (tile == null)
            {
                Console.WriteLine($"Could not find tile with serial {serial}");
                return;
            }
            if (!tile.IsConnected)
            {
                Console.WriteLine("Cannot init a tile which is not connected.");
                return;
            }

            bool initTileResult = tile.InitTile();

            Console.WriteLine($"Init tile returned {initTileResult}");
        }

        private void ShowCmd()
        {
            Show( "" );
        }

        private void NumTilesConnectedCmd()
        {
            // Counts over the copy returned by Devices(), so the tile lock is not held while
            // counting.
            Console.WriteLine(Devices().Where(x => x.IsConnected).Count());
        }

        /// <summary>
        /// Asks every listed tile for its switch states only, under the tile lock.
        /// </summary>
        private void GetControlStates()
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.GetControlStates(PriroraDevice.RequestControlStates.Switches);
                }
            }
        }

        /// <summary>
        /// The value goes to every tile unchanged. The command help says 0 disables the logging;
        /// negative values are not checked here.
        /// </summary>
        private void SetLogBytesPerInterval(UserArgumentValues args)
        {
            if (!args.GetInt32ValueForArgument("Interval", out var secs))
            {
                Console.WriteLine("Missing or unable to convert parameter into an integer.");
                return;
            }

            Console.WriteLine($"Interval to log the number of bytes sent/received set to every {secs} seconds");
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.SetLogBytesPerInterval( secs );
                }
            }
        }

        /// <summary>
        /// Strips every "0x" from the argument, then parses the rest as invariant hex. For example
        /// "0x1A2b" becomes "1A2b", which is 6699. An upper-case "0X" is not stripped, and
        /// HexNumber does not accept a prefix, so that input fails. On any failure tileId is 0 and
        /// a hint is printed.
        /// </summary>
        protected static bool FetchTileIdFromArgs(UserArgumentValues args, out int tileId)
        {
            tileId = 0;
            if (!args.GetValueForArgument("Tile ID", out string tileIdString))
            {
                Console.WriteLine("Please specify a tile ID.");
                return false;
            }

            tileIdString = tileIdString.Replace("0x", "");
            if (!int.TryParse(tileIdString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tileId))
            {
                Console.WriteLine("Please specify a valid tile ID of the form 0x1234.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the "Tile Serial" argument and prints a prompt when it is missing.
        /// </summary>
        protected static bool FetchTileSerialFromArgs(UserArgumentValues args, out string tileSerial)
        {
            if (!args.GetValueForArgument("Tile Serial", out tileSerial))
            {
                Console.WriteLine("Please specify a tile Serial.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null both for a missing or badly formed ID and for an unknown ID, and prints a
        /// message in each case. The x4 format pads to four lower-case hex digits, so 6699 prints
        /// as 0x1a2b.
        /// </summary>
        protected PriroraDevice GetTileFromArgs(UserArgumentValues args)
        {
            if (!FetchTileIdFromArgs(args, out int tileId))
            {
                return null;
            }

            PriroraDevice tile = GetTileByTileId(tileId);
            if (tile == null)
            {
                Console.WriteLine($"Could not find a tile with ID 0x{tileId:x4}");
            }
            return tile;
        }

        private void SearchCmd()
        {
           PriroraDeviceDetector.PromptRedetection();
        }

        /// <summary>
        /// Takes the tile lock and then the misconfigured lock one after the other, never both at
        /// once.
        /// </summary>
        private void ShowTilesCmd()
        {
// ReSharper disable once InconsistentlySynchronizedField
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    // A tile with no current serial shows its previous serial instead.
                    Console.WriteLine($"Tile: ID 0x{tile.TileId:x4}, HW Ver: {tile.CachedHardwareVersion}, FW Ver: [" +
                                      $"Cur: {tile.CurrentSwVersion}, Req: {tile.RequiredSwVersion}], UpToDate: {tile.IsUpToDate()}, Conn. State: {tile.GetConnectionStateDiagString()}," +
                                      " " +
                                      (tile.Serial != null ? "Serial: " + tile.Serial : "Prev. Serial: " + tile.PreviousSerial));
                }
            }
// ReSharper disable once InconsistentlySynchronizedField
            lock (m_misconfiguredLockObj)
            {
                foreach (MisconfiguredTileData tileData in m_misconfiguredTileData.Values)
                {
                    Console.WriteLine($"Misconfigured Tile: Serial {tileData.DevIdentifier}, ID 0x{tileData.Id:x4}");
                }
            }
        }

        private void ShowControlsCmd()
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.ShowControls();
                }
            }
        }

        private void CalibrateCmd()
        {
            CalibrateFaders();
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false" in any case (surrounding whitespace
        /// allowed), gives false for a null string, and throws FormatException for anything else.
        /// </summary>
        private void CalibrateDisplays(UserArgumentValues args)
        {
            args.GetValueForArgument("on", out string onString);
            var isOn = Convert.ToBoolean( onString, CultureInfo.InvariantCulture );
            SetCalibrateDisplays( isOn );
        }

        /// <summary>
        /// Ignores events that are not LED value events. Any LED status other than OFF turns
        /// display calibration on.
        /// </summary>
        protected void CalibrationStateCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            var v = e as LedValueEventArgs;
            if (v == null)
            {
                return;
            }

            bool enable = (v.LedStatus != LedStatus.OFF);
            SetCalibrateDisplays(enable);
        }

        /// <summary>
        /// Sets configuration mode on every tile under the lock. The subclass hook runs after the
        /// lock is released.
        /// </summary>
        private void SetCalibrateDisplays(bool isOn)
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.SetConfigurationMode( isOn );
                }
            }

            DisplayCalibrationStateChanged( isOn );
        }

        /// <summary>
        /// Keeps the physical ranges a tile's fader calibration found, by tile serial, so the tile
        /// can use them again when it reconnects. The base keeps none.
        /// </summary>
        public virtual void StoreFaderCalibrationForTile(string tileSerial, List<IO.Faders.FaderController> faderControllers)
        {
        }

        /// <summary>
        /// Called after every tile's configuration mode has changed.
        /// </summary>
        protected virtual void DisplayCalibrationStateChanged( bool isOn )
        {
            // nothing for base class.
        }

        /// <summary>
        /// Changes the shared count only when "count" is present and parses as an int. The current
        /// value is always printed, so the command without an argument works as a query.
        /// </summary>
        private static void SoakModeFaderMoveCount(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("count") && (args.GetInt32ValueForArgument("count", out int result)))
            {
                TestFaderAndMetersFunction.SoakMoveCount  = result;
            }
            Console.WriteLine($"Soak mode fader move count is {TestFaderAndMetersFunction.SoakMoveCount}");
        }

        /// <summary>
        /// The add-time baseline is set before any device can register, so Show reports a sensible
        /// age even before the first tile arrives. Registration comes first, then meters, flash
        /// subscription and test mode setup.
        /// </summary>
        public void StartManaging()
        {
            m_lastTileAddTime = Environment.TickCount;

            // Get ready for requests from devices.
            RegisterForDevices();
            
            StartMeters();

            // Flash the tiles
            Singleton<FlashThread>.Instance.Event += OnFlashStateChanged;

            // Init Test Mode
            Singleton<TestMode>.Instance.Init();
        }

        /// <summary>
        /// Packs the flags into one byte: bit 0 is fast flash and bit 1 is normal flash. Both on
        /// gives 3; only FlashOn gives 2. The byte goes to listed tiles and then to pending ones,
        /// so a tile still being set up flashes in step. The two locks are taken one after the
        /// other.
        /// </summary>
        private void OnFlashStateChanged(object sender, FlashDataEventArgs e)
        {
            var flashData = (byte)((e.FastFlashOn ? 1 : 0) | (e.FlashOn ? 2 : 0));
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.SendFlash(flashData);
                }
            }
            lock (m_pendingLockObj)
            {
                foreach (PendingTileData pendingTile in m_pendingTileData.Values)
                {
                    pendingTile.SendFlash(flashData);
                }
            }
        }

        /// <summary>
        /// Returns the first tile whose Serial matches exactly, using an ordinal, case-sensitive
        /// comparison, or null.
        /// </summary>
        protected PriroraDevice GetTileByDeviceIdentifier(string deviceIdentifier)
        {
            lock (m_tilesLockObj)
            {
                return m_tiles.FirstOrDefault(device => string.Equals(device.Serial, deviceIdentifier, StringComparison.Ordinal));
            }
        }

        private void StartMeters()
        {
            m_deviceMeterManager.StartMeters();
        }

        private void StopMeters()
        {
            m_deviceMeterManager.StopMeters();
        }

        protected void OnBacklightColourChanged()
        {
            BacklightColourChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The stored value is pushed to every tile. While test mode is on the tiles get the
        /// test-mode value instead, and the stored value is applied again on leaving test mode.
        /// </summary>
        protected void SetSurfaceIntensity(double percentageIntensity)
        {
            SurfaceIntensityPercentage = percentageIntensity;
            ApplySurfaceIntensities();
        }

        /// <summary>
        /// The fraction is truncated, so 57.9 is stored as 57. Pushes the value to every tile that
        /// has a screen.
        /// </summary>
        protected void SetScreenIntensity(double percentageIntensity)
        {
            PriroraAssert.Assert(percentageIntensity >= 0 && percentageIntensity <= 100);
            ScreenIntensityPercentage = (int) percentageIntensity;
            lock (m_tilesLockObj)
            {
                foreach (var tile in m_tiles)
                {
                    SetTileScreenIntensities(tile);
                }
            }
        }

        /// <summary>
        /// Does nothing until a screen intensity has been set. Only tiles that implement
        /// ITileSetsScreenIntensity are affected.
        /// </summary>
        public void SetTileScreenIntensities(PriroraDevice tile)
        {
            if (ScreenIntensityPercentage < 0)
            {
                return;
            }

            if ( tile is ITileSetsScreenIntensity tileWithScreen )
            {
                var intensity = ConvertIntensityToTileIntensity(tileWithScreen, ScreenIntensityPercentage);
                tileWithScreen.SetScreenIntensity(intensity);
            }
        }

        /// <summary>
        /// Scales the percentage to the tile's own range. With Max 255 and Min 10, 3% gives 7.65,
        /// which rounds to 8 and is raised to Min, giving 10. 100% gives 255, and 0% stays 0, so
        /// zero is not raised to Min. Math.Round rounds halves to even, so 2.5 becomes 2.
        /// </summary>
        private ushort ConvertIntensityToTileIntensity( ITileSetsScreenIntensity tileWithScreen, double percentageIntensity )
        {
            var percentageToAbsoluteConversionMultiplier = tileWithScreen.MaxScreenIntensity / 100.0;
            var absoluteDoubleIntensity = Math.Round( percentageIntensity * percentageToAbsoluteConversionMultiplier );
            absoluteDoubleIntensity = Math.Min( absoluteDoubleIntensity, tileWithScreen.MaxScreenIntensity );

            if ( absoluteDoubleIntensity > 0 )
            {
                absoluteDoubleIntensity = Math.Max( absoluteDoubleIntensity, tileWithScreen.MinScreenIntensity );
            }
            
            return (ushort) absoluteDoubleIntensity;
        }

        public void LockTiles()
        {
            EnableTileLock( true );
        }

        public void UnlockTiles()
        {
            EnableTileLock( false );
        }

        /// <summary>
        /// Passes the lock state to every listed tile under the tile lock.
        /// </summary>
        private void EnableTileLock( bool enable )
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.EnableTileLock( enable );
                }
            }
        }

        /// <summary>
        /// Virtual, so subclasses can act on a new tile as well as or instead of raising the event.
        /// </summary>
        protected virtual void OnTileCreated(PriroraDevice tile)
        {
            TileCreated?.Invoke(this, tile.GetValueEventArgs());
        }

        /// <summary>
        /// Read by SetTileSurfaceIntensities to choose between the normal and the test-mode
        /// brightness.
        /// </summary>
        private bool m_isTestModeOn = false;

        /// <summary>
        /// The flag is set first so that any brightness push picks the right value. Meters are
        /// stopped or started on every call, even when nothing changed. On entering, the test
        /// brightness is applied before the tiles switch to test mode. On leaving, the tiles switch
        /// back first and a background task then restores the normal brightness.
        /// </summary>
        public void EnableTestMode( bool enable )
        {
            var enableHasChanged = (m_isTestModeOn != enable);

            m_isTestModeOn = enable;
            if (enable)
            {
                StopMeters();
            }
            else
            {
                StartMeters();
            }

            if ( enableHasChanged && enable )
            {
                SetTestModeBrightnessWhenEnteringTestMode();
            }

            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.EnableTestMode(enable);
                }
            }

            if ( enableHasChanged && !enable )
            {
                ResetBrightnessWhenLeavingTestMode();
            }
        }

        /// <summary>
        /// Only devices that implement IHibernates are affected, and nothing happens when
        /// hibernation is unsupported because the applicator is null.
        /// </summary>
        protected void ApplyInitialHibernationState( PriroraDevice priroraDevice )
        {
            var shouldHibernate = (priroraDevice as IHibernates);
            if ( shouldHibernate != null )
            {
                m_hibernationApplicator?.ApplyCurrentHibernationState( shouldHibernate );
            }
        }

        /// <summary>
        /// Same filtering as ApplyInitialHibernationState, but adds the device to the applicator.
        /// </summary>
        protected void RegisterHibernator( PriroraDevice priroraDevice )
        {
            var shouldHibernate = (priroraDevice as IHibernates);
            if ( shouldHibernate != null )
            {
                m_hibernationApplicator?.RegisterHibernator( shouldHibernate );
            }
        }

        //In test mode set a known state after either changing the brightness combo, or at the end of calibration.
        private void SetTestModeBrightnessWhenEnteringTestMode()
        {
            //Deal straight away with sending a colour change.
            ApplySurfaceIntensities();
            // have to wait for the tile to apply the changes as test mode is probed immediately after this returns
            Thread.Sleep(500);
        }

        //Make sure the tiles return to the currently selected brightness when leaving test mode.
        //This needs to occur in another thread due to the call to reduce the embedded memory.
        private void ResetBrightnessWhenLeavingTestMode()
        {
            // Runs on a thread-pool thread so the caller is not held up by the one-second wait.
            // Errors are traced. They are rethrown only when the process is set to terminate on
            // unhandled exceptions, and an exception that escapes a thread-pool work item ends the
            // process.
            ThreadPool.QueueUserWorkItem(s =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("ApplySurfaceIntensities");
                    //Wait a second to allow memory to recover.
                    Thread.Sleep(1000);
                    ApplySurfaceIntensities();
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Error applying surface intensities {ex}");
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Takes the tile lock, so callers must not already hold it on another thread that waits
        /// for this one.
        /// </summary>
        private void ApplySurfaceIntensities()
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    SetTileSurfaceIntensities( tile );
                }
            }
        }

        /// <summary>
        /// Does nothing until a surface intensity has been set. Example: with surface at 40 and the
        /// test-mode value at 100, tiles get 100 while test mode is on and 40 otherwise.
        /// </summary>
        protected void SetTileSurfaceIntensities( PriroraDevice tile )
        {
            if ( SurfaceIntensityPercentage < 0 )
            {
                return;
            }

            var brightness = m_isTestModeOn ? TestModeSurfaceIntensityPercentage : SurfaceIntensityPercentage;
            tile.SetSurfaceIntensityPercentages( brightness );
        }

        /// <summary>
        /// Each tile's own Show gets the preamble plus four spaces, so nested output stays indented
        /// under "Tiles:".
        /// </summary>
        public virtual void Show(string preamble)
        {
            Console.WriteLine( $"{preamble}Tile Manager Info:" );

            Console.WriteLine($"{preamble}  Non-PRIRORA Devices:");
            foreach (var deviceIdentifier in NonPriroraDevices())
            {
                Console.WriteLine($"{preamble}    Non-PRIRORA Device {deviceIdentifier}");
            }

            Console.WriteLine($"{preamble}  Misconfigured Tiles:");
            foreach ( KeyValuePair<string, MisconfiguredTileData> tileData in m_misconfiguredTileData )
            {
                Console.WriteLine($"{preamble}    Misconfigured Tile: {tileData.Value}");
            }

            Console.WriteLine($"{preamble}  Pending Tiles:");
            lock (m_pendingLockObj)
            {
                foreach (var tileData in m_pendingTileData)
                {
                    Console.WriteLine($"{preamble}    Pending Tile: {tileData.Value}");
                }
            }

            Console.WriteLine( $"{preamble}  Last add time ticks: {m_lastTileAddTime} (ticks now: {Environment.TickCount})" );
// ReSharper disable once InconsistentlySynchronizedField Just show the current number.
            Console.WriteLine( $"{preamble}  Tile firmware update count: {m_tileFirmwareUpdateCount}" );

            Console.WriteLine( $"{preamble}  Surface Intensity: {SurfaceIntensityPercentage}%" );
            Console.WriteLine( $"{preamble}  Screen Intensity Percentage: {ScreenIntensityPercentage}" );
            Console.WriteLine( $"{preamble}  Test Mode Surface Intensity: {TestModeSurfaceIntensityPercentage}%" );
            Console.WriteLine( $"{preamble}  Test Mode Is On: {m_isTestModeOn}" );

            Console.WriteLine( $"{preamble}  Tiles:" );
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.Show( preamble + "    " );
                    Console.WriteLine();
                }
            }
        }


        #region Command Handlers

        /// <summary>
        /// Runs fader calibration on every listed tile under the tile lock, passing false to each.
        /// </summary>
        public void CalibrateFaders()
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    tile.CalibrateFaders(false);
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Tiles with no current version are left out. Checks run in order: a missing update file,
        /// then already up to date, then an update that is not allowed, and finally an update that
        /// is offered. Example: with current "1.2", required "1.4", the file present and the update
        /// not allowed, the row shows 1.2 as both current and required, marked "Up to date" and not
        /// updatable. Only the last case sets the updatable flag to true.
        /// </summary>
        public void SendUpdateListToFunction()
        {
#pragma warning disable IDE0028 // Simplify Collection initialization
            var versionList = new List<VersionData>();
#pragma warning restore IDE0028 // Simplify Collection initialization
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    var curVersion = tile.CurrentSwVersion;
                    var reqVersion = tile.RequiredSwVersion;
                    if (!string.IsNullOrEmpty(curVersion))
                    {
                        var name = tile.FirmwareUpdateName;
                        if (!tile.IsFirmwarePresentOnDisk())
                        {
                            versionList.Add(new VersionData(name, curVersion, reqVersion,
                                "Error: Missing update file", false, "Update", 0, 0, tile.TileId, tile.Serial));
                        }
                        else if (tile.IsUpToDate())
                        {
                            versionList.Add(new VersionData( name, curVersion, reqVersion, "Up to date",
                                false, "Update", 0, 0, tile.TileId, tile.Serial));
                        }
                        else if( !tile.IsUpdateAllowed( curVersion ) )
                        {
                            versionList.Add( new VersionData( name, curVersion, curVersion, "Up to date",
                                false, "Update", 0, 0, tile.TileId, tile.Serial ) );
                        }
                        else
                        {
                            versionList.Add(new VersionData(name, curVersion, reqVersion,
                                "Press and hold button to start update", true, "Update", 0, 0, tile.TileId, tile.Serial));
                        }
                    }
                }
            }

            m_updateListFunction.SendToDisplays(new VersionListValueEventArgs(versionList.ToArray()));
            return;
        }

        /// <summary>
        /// Output only: the incoming values passed to Input are ignored.
        /// </summary>
        internal sealed class UpdateListFunction : AssignerFunction
        {
            internal UpdateListFunction()
                : base("TileFirmwareVersionData", AssignerRegularity.NotSet, 0, 0,
                    DisplayAs.FIRMWARE_VERSION_LIST)
            {
            }

            protected internal override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// Linear scan that returns the first tile with a matching ID, or null.
        /// </summary>
        protected PriroraDevice GetTileByTileId( int tileId )
        {
            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    if (tile.TileId == tileId)
                    {
                        return tile;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The index counts connected tiles only, in list order. With A connected, B disconnected
        /// and C connected, index 1 gives C. A negative or too large index gives null.
        /// </summary>
        protected PriroraDevice GetConnectedTileByTileIndex( int tileIndex )
        {
            lock ( m_tilesLockObj )
            {
                return m_tiles.Where( tile => tile.IsConnected )
                              .ElementAtOrDefault(tileIndex);
            }
        }

        /// <summary>
        /// Includes every listed tile, present or not. Tiles reported as present are asserted to
        /// carry a serial.
        /// </summary>
        public void SendTileInfoToFunction()
        {
#pragma warning disable IDE0028 // Simplify Collection initialization
            var tileInfoList = new List<TileValueEventArgs>();
#pragma warning restore IDE0028 // Simplify Collection initialization

            lock (m_tilesLockObj)
            {
                foreach (PriroraDevice tile in m_tiles)
                {
                    var tileInfo = tile.GetValueEventArgs();
                    if (tileInfo.IsPresent)
                    {
                        PriroraAssert.Assert(
                            !string.IsNullOrEmpty(tileInfo.TileSerial),
                            "If a tile IsPresent, then it must have a valid serial number");
                    }
                    tileInfoList.Add(tileInfo);
                }
            }

            var updatedTileList = new TileListValueEventArgs {TileList = tileInfoList};
            m_tileInfoFunction.SendToDisplays( updatedTileList);
        }

        /// <summary>
        /// Only the meter manager is released here. Subclasses override this to release their own
        /// resources.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_deviceMeterManager.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Shared Protected Methods

        /// <summary>
        /// Returns a copy so callers can iterate without holding the lock. The tile objects
        /// themselves are shared.
        /// </summary>
        protected List<PriroraDevice> Devices()
        {
            lock (m_tilesLockObj)
            {
                return new List<PriroraDevice>(m_tiles);
            }
        }

        protected int NumDevices()
        {
            lock (m_tilesLockObj)
            {
                return m_tiles.Count;
            }
        }

        /// <summary>
        /// Duplicates are not checked. The add time is updated under the same lock as the list
        /// change.
        /// </summary>
        protected void AddDevice( PriroraDevice priroraDevice )
        {
            lock (m_tilesLockObj)
            {
                m_tiles.Add( priroraDevice );
                m_lastTileAddTime = Environment.TickCount;
            }
        }

        /// <summary>
        /// The index is taken among connected tiles only. The tile ID is printed in decimal here
        /// and in hex after the update.
        /// </summary>
        private void UpdateTileFirmwareByIndexCmd(UserArgumentValues args)
        {
            if ( !args.ArgumentIsPresent( "tileIndex" ) || !args.GetInt32ValueForArgument("tileIndex", out int tileIndex))
            {
                Console.WriteLine("ERROR: Either tile index was not provided or was unable to be converted into an integer");
                return;
            }

            var tile = GetConnectedTileByTileIndex(tileIndex);
            if ( tile == null )
            {
                Console.WriteLine($"ERROR: Unable to find tile at index {tileIndex}");
                return;
            }

            Console.WriteLine($"Tile at index {tileIndex} has tile id {tile.TileId}");

            if ( DoUpdateFirmware(tile.TileId, OutputFirmwareUpdateStatus ))
            {
                Console.WriteLine($"Successfully updated tile with ID 0x{tile.TileId:x4}");
            }
            else
            {
                Console.WriteLine($"ERROR: Failed to update tile with ID 0x{tile.TileId:x4}");
            }
        }

        /// <summary>
        /// Runs the update on the calling thread and prints progress to the console until it
        /// finishes.
        /// </summary>
        private void UpdateTileFirmwareCmd(UserArgumentValues args)
        {
            var tile = GetTileFromArgs(args);
            if (tile == null)
            {
                return;
            }

            if ( DoUpdateFirmware( tile.TileId, OutputFirmwareUpdateStatus ) )
            {
                Console.WriteLine($"Successfully updated tile with ID 0x{tile.TileId:x4}");
            }
            else
            {
                Console.WriteLine($"ERROR: Failed to update tile with ID 0x{tile.TileId:x4}");
            }
        }

        private void DisconnectTileCmd(UserArgumentValues args)
        {
            var tile = GetTileFromArgs(args);
            if (tile == null)
            {
                return;
            }

            tile.TestDisconnect();
        }

        /// <summary>
        /// Prints the status message followed by the progress, as in "Writing (40%)".
        /// </summary>
        private static void OutputFirmwareUpdateStatus( FirmwareUpdateStatus firmwareUpdateStatus )
        {
            Console.WriteLine($"{firmwareUpdateStatus.Message} ({firmwareUpdateStatus.PercentageProgress}%)");
        }

        /// <summary>
        /// Takes update requests from displays. Status goes both to the trace and to a progress
        /// popup.
        /// </summary>
        internal sealed class DoUpdateFirmwareFunction : AssignerFunction
        {
            private readonly PriroraDeviceManager m_tileManager;

            public DoUpdateFirmwareFunction(PriroraDeviceManager tileManager)
                : base("TileFirmwareUpdate", AssignerRegularity.NotSet, 0, 0, DisplayAs.PROGRESS_POPUP)
            {
                m_tileManager = tileManager;
            }

            private void OutputStatus(FirmwareUpdateStatus firmwareUpdateStatus)
            {
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, $"{firmwareUpdateStatus.Message} ({firmwareUpdateStatus.PercentageProgress}%)" );
                SendToDisplays( new ProgressPopupValueEventArgs( firmwareUpdateStatus.InProgress, firmwareUpdateStatus.Message,
                                                                 firmwareUpdateStatus.PercentageProgress, firmwareUpdateStatus.HasFailed ) );
            }

            /// <summary>
            /// Inputs other than an integer list are ignored. The first element of the list is
            /// taken as the tile ID.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                var integerList = e as IntListValueEventArgs;

                if (integerList != null)
                {
                    int tileId = integerList.IntListValue[0];
                    m_tileManager.DoUpdateFirmware( tileId, OutputStatus );
                }
            }
        }

        /// <summary>
        /// CompareExchange moves the counter from 0 to 1, so only one caller at a time gets
        /// through. Any other caller gets false at once and a warning is logged. The finally block
        /// puts the counter back to 0 even if UpdateFirmware throws. An unknown tile ID also gives
        /// false. The call blocks for the whole update.
        /// </summary>
        internal bool DoUpdateFirmware( int tileId, Action<FirmwareUpdateStatus> outputStatusAction )
        {
            s_trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, $"User requested tile 0x{tileId:x4} firmware update." );

            var updateSuccessful = false;
            if ( Interlocked.CompareExchange(ref m_tileFirmwareUpdateCount,1,0) == 0 )
            {
                try
                {
                    PriroraDevice tile = GetTileByTileId(tileId);
                    if (tile != null)
                    {
                        updateSuccessful = tile.UpdateFirmware( outputStatusAction );
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref m_tileFirmwareUpdateCount);
                }
            }
            else
            {
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Warning, 0, "Ignoring request as another update is in progress." );
            }

            return updateSuccessful;
        }

        #endregion

        #region Misconfigured tiles

        /// <summary>
        /// Plain record of a device that was once found but no longer enumerates.
        /// </summary>
        protected class MisconfiguredTileData
        {
            public string DevIdentifier { get; set; }
            public int Id { get; set; }

            public override string ToString()
            {
                return $"Serial:{DevIdentifier} Tile ID:{Id}";
            }
        }

        /// <summary>
        /// Returns a copy so callers can iterate without holding the lock.
        /// </summary>
        protected List<MisconfiguredTileData> MisconfiguredTiles()
        {
            lock (m_misconfiguredLockObj)
            {
                return new List<MisconfiguredTileData>(m_misconfiguredTileData.Values);
            }
        }

        protected MisconfiguredTileData GetExistingMisconfiguredTileData( string deviceIdentifier )
        {
            lock (m_misconfiguredLockObj)
            {
                return m_misconfiguredTileData.TryGetValueOrDefault(deviceIdentifier);
            }
        }

        /// <summary>
        /// Returns false when nothing was stored under the identifier.
        /// </summary>
        protected bool RemoveMisconfiguredData( string deviceIdentifier )
        {
            lock (m_misconfiguredLockObj)
            {
                return m_misconfiguredTileData.Remove(deviceIdentifier);
            }
        }

        /// <summary>
        /// Stores a fresh copy, so later changes to the caller's object do not reach the stored
        /// entry. The key is the identifier argument, not the object's own DevIdentifier.
        /// Dictionary.Add throws ArgumentException when the key already exists.
        /// </summary>
        protected void AddMisconfiguredTileData( string deviceIdentifier, MisconfiguredTileData pendingTileData )
        {
            lock (m_misconfiguredLockObj)
            {
                m_misconfiguredTileData.Add( deviceIdentifier,
                                             new MisconfiguredTileData
                                             {
                                                 DevIdentifier = pendingTileData.DevIdentifier,
                                                 Id = pendingTileData.Id
                                             } );
            }
        }

        #endregion

        #region Non-Prirora devices

        /// <summary>
        /// Returns a copy so callers can iterate without holding the lock.
        /// </summary>
        protected List<string> NonPriroraDevices()
        {
            lock (m_nonPriroraDeviceLockObj)
            {
                return new List<string>(m_nonPriroraDevices);
            }
        }

        protected bool IsKnownNonPriroraDevice( string deviceIdentifier )
        {
            lock (m_nonPriroraDeviceLockObj)
            {
                return m_nonPriroraDevices.Contains(deviceIdentifier);
            }
        }

        protected bool RemoveDeviceFromNonPriroraDevices( string deviceIdentifier )
        {
            lock (m_nonPriroraDeviceLockObj)
            {
                return m_nonPriroraDevices.Remove(deviceIdentifier);
            }
        }

        /// <summary>
        /// HashSet.Add ignores an identifier that is already present.
        /// </summary>
        protected void AddToNonPriroraDevices( string deviceIdentifier )
        {
            lock (m_nonPriroraDeviceLockObj)
            {
                m_nonPriroraDevices.Add(deviceIdentifier);
            }
        }

        #endregion

        #region Pending tiles

        /// <summary>
        /// DevIdentifier and ToString read through Connection, so Connection must be set before
        /// either is used, or a NullReferenceException follows.
        /// </summary>
        protected class PendingTileData
        {
            public string DevIdentifier => Connection.DeviceCommunication.Identifier;
            public int Id { get; set; }
            public PriroraDeviceProtocol Connection { get; set; }
            public TileInitFlags InitFlags { get; private set; }

            public void SetInitFlags(TileInitFlags initFlags)
            {
                InitFlags = initFlags;
            }

            /// <summary>
            /// Builds a flash message carrying the packed byte from OnFlashStateChanged and sends
            /// it on this device's connection. The message goes back to the pool only after Send
            /// returns.
            /// </summary>
            internal void SendFlash(byte code)
            {
                var tileMsg = TxMessage.Allocate(MessageCodes.USB_DO_FLASH);
                tileMsg.AddByte(code);
                tileMsg.End();
                Connection.Send(tileMsg);
                TxMessage.Return(tileMsg);
            }

            public override string ToString()
            {
                return $"Device:{DevIdentifier} Tile ID:{Id} Connection Open {Connection.DeviceCommunication.IsOpen}";
            }
        }

        /// <summary>
        /// Returns a copy so callers can iterate without holding the lock.
        /// </summary>
        protected List<PendingTileData> PendingDevices()
        {
            lock (m_pendingLockObj)
            {
                return new List<PendingTileData>(m_pendingTileData.Values);
            }
        }

        protected int NumPendingDevices()
        {
            lock (m_pendingLockObj)
            {
                return m_pendingTileData.Count;
            }
        }

        protected void ClearPendingDevices()
        {
            lock (m_pendingLockObj)
            {
                m_pendingTileData.Clear();
            }
        }

        /// <summary>
        /// Asserts that the key is new. If execution continues past the assert, the indexer
        /// replaces the existing entry instead of throwing as Add would.
        /// </summary>
        protected void AddPendingDevice( string deviceIdentifier, PendingTileData pendingDevice )
        {
            lock (m_pendingLockObj)
            {
                PriroraAssert.Assert(!m_pendingTileData.ContainsKey( deviceIdentifier ), "Unexpected pending tile data" );
                m_pendingTileData[deviceIdentifier] = pendingDevice;
            }
        }

        protected bool IsDevicePending(string deviceIdentifier)
        {
            lock (m_pendingLockObj)
            {
                return m_pendingTileData.ContainsKey(deviceIdentifier);
            }
        }

        #endregion
    }
}
