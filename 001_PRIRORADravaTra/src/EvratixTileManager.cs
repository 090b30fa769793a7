/*
 * Manages the control-surface tiles that appear on the named control interface, and routes
 * keyboard and mouse emulation to them. Each detection runs DeviceDetectedCallback, which runs
 * OpenTile (open, identify, handshake), then IsSupportedTileId, then CreateTile. CreateTile either
 * reconnects a disconnected tile object of the same type or builds, initialises and registers a
 * new one. InitTile sets tile parameters and either applies fader calibration stored per serial in
 * TileConfigurationData or recalibrates; StoreFaderCalibrationForTile writes that store. Terminal
 * commands fake tiles by passing test connections through the same detection path, and can also
 * print tile details.
 */
using Options;
using PRIRORA.CmdInterp;
using NucleusXTile = PRIRORA.ControlRoomCore.Tiles.NucleusXTile;
using PluginControllerTile = PRIRORA.ControlRoomCore.Tiles.PluginControllerTile;
using Prirora12Tile = PRIRORA.ControlRoomCore.Tiles.Prirora12Tile;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.Severity;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PRIRORA.DravaTra
{
    using NetworkTypes;

    public class EvratixTileManager : PriroraDeviceManager, IManagesKeyboardEmulation, IManagesMouseEmulator
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EvratixTileManager", SourceLevels.Information);

        /// <summary>
        /// Last tile that keyboard emulation went through, passed by ref into GetPriroraDeviceToUse
        /// and overwritten there. It is null until the first send and whenever no capable tile is
        /// connected.
        /// </summary>
        private PriroraDevice m_latestHidKeyboardEmulationPriroraDevice;
        /// <summary>
        /// Same caching as the keyboard field, kept separately, so keyboard and mouse traffic can
        /// go through different tiles.
        /// </summary>
        private PriroraDevice m_latestHidMouseEmulationPriroraDevice;

        /// <summary>
        /// Fader calibration keyed by tile serial. InitTile reads and creates entries, and
        /// StoreFaderCalibrationForTile fills in their min/max values.
        /// </summary>
        private readonly TileConfiguration TileConfigurationData = new TileConfiguration();

        public EvratixTileManager() : base(30, false)
        {
            TestFaderAndMetersFunction.CreateSoakModeFaderMoveCountFunction();

            // Force lower than default brightness
            SurfaceIntensityPercentage = 25;
        }

        /// <summary>
        /// The base commands are added first. Each Fake command ends in FakeATileFromArgsAndTypeId
        /// with a fixed type id; FakeATile alone lets the id be chosen.
        /// </summary>
        protected override void AddTerminalCommands(CmdLevel level)
        {
            base.AddTerminalCommands(level);

            // Add command to pretend there is another tile
            level.AddCmd(new Cmd("FakeATile", "Tricks the system into thinking there is a physical tile attached.", FakeATile,

                new MandatoryArgument(
                    "Tile Serial",
                    "A string to represent the device serial. All NucleusX devices report the same TileId."),


                new OptionalArgument(
                    "TileTypeId",
                    "An integer that represents the tileTypeId for the tile being created")

            ));

            // Add command to pretend there is another Uc1
            level.AddCmd(new Cmd("FakeAUc1", "Tricks the system into thinking there is a physical Uc1 attached.",
                args => FakeATileFromArgsAndTypeId(args, 52255),
                new MandatoryArgument(
                    "Tile Serial",
                    "A string to represent the device serial. All Uc1 devices report the same TileId."
            )));

            // Add command to pretend there is another Uf8
            level.AddCmd(new Cmd("FakeAUf8", "Tricks the system into thinking there is a physical Uf8 attached.",
                args => FakeATileFromArgsAndTypeId(args, 64543),
                new MandatoryArgument(
                    "Tile Serial",
                    "A string to represent the device serial. All Uf8 devices report the same TileId."
            )));

            // Add command to pretend there is another Prirora12
            if (Options.Options.SupportsPrirora12Tile)
            {
                // This command is registered only under the same option that IsSupportedTileId
                // checks, so a faked Prirora12 is not rejected as unsupported.
                level.AddCmd(new Cmd("FakeAPrirora12", "Tricks the system into thinking there is a physical Prirora12 attached.",
                    args => FakeATileFromArgsAndTypeId(args, 41234),
                    new MandatoryArgument(
                        "Tile Serial",
                        "A string to represent the device serial. All Prirora12 devices report the same TileId."
                )));
            }

            // The parsed integer goes straight to SetSurfaceIntensity; no range check is made on
            // this path.
            level.AddCmd(new Cmd("SetBrightnessPercentage", "Sets the brightness percentage", SetTileBrightness,
                new MandatoryArgument(
                    "BrightnessPercentage",
                    "A percentage to set the tile brightness")));

            // Tile Id is parsed as a ushort, so any value above 65535 fails parsing and prints the
            // bad-args message.
            level.AddCmd(new Cmd("GetInfo", "Gets information about a particular tile", GetInfo,
                new MandatoryArgument(
                    "Tile Id",
                    "Base 10 integer to represent the device Tile ID"),
                new MandatoryArgument(
                    "Tile Index",
                    "A zero-based integer for the tile index in the collection of tiles of a given Tile ID.")));

            // Uses the same Tile Id and Tile Index lookup as GetInfo, through
            // GetEvratixTileFromArgs.
            level.AddCmd(new Cmd("Serial", "Sets device serial information on a tile, if supported", SetSerial,
                new MandatoryArgument(
                    "Tile Id",
                    "Base 10 integer to represent the device Tile ID"),
                new MandatoryArgument(
                    "Tile Index",
                    "A zero-based integer for the tile index in the collection of tiles of a given Tile ID.")));
        }

        /// <summary>
        /// Returns the cached device while it is connected and implements T. Otherwise it takes the
        /// first connected T in Devices() order and caches it, or caches null. Example: keyboard
        /// traffic uses tile A; A is unplugged; the next call picks B and caches it. When A
        /// returns, B stays in use for as long as B remains connected.
        /// </summary>
        private T GetPriroraDeviceToUse<T>(ref PriroraDevice latestDeviceUsed) where T : class
        {
            // Always prefer the latest device used as the "latest" is passed by reference using ref (it can change)
            var hidEmulationPriroraDevice = latestDeviceUsed as T;
            if (latestDeviceUsed != null && latestDeviceUsed.IsConnected && hidEmulationPriroraDevice != null)
            {
                return hidEmulationPriroraDevice;
            }

            // Disconnected devices are skipped, so a stale tile object that is still listed is
            // never chosen.
            PriroraDevice selectedPriroraTile = Devices().Where(curDevice => curDevice.IsConnected && curDevice is T).FirstOrDefault();

            // By updating the latest device here, it will now be preferred on the next call as selectedPriroraTile != null
            latestDeviceUsed = selectedPriroraTile;

            return selectedPriroraTile as T;
        }

        /// <summary>
        /// Matches the exact TileId and leaves the shared caches alone. TileIds are the type base
        /// plus a creation count, so 64544 selects the second NucleusX tile created, not a type.
        /// </summary>
        private T GetSpecificPriroraDevice<T>(int tileId) where T : class
        {
            PriroraDevice selectedPriroraTile = Devices().Where(curDevice => curDevice.IsConnected && curDevice is T && curDevice.TileId == tileId).FirstOrDefault();

            return selectedPriroraTile as T;
        }

        /// <summary>
        /// With a tileId, only that exact connected tile is used; without one, the cached or first
        /// capable tile is used. If nothing qualifies, a warning is logged and the key state is
        /// dropped.
        /// </summary>
        void IManagesKeyboardEmulation.SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo, int? tileId)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendKeyStateToDevice sending {0} via {1}", keyCombo, tileId.HasValue ? $"TileId 0x{tileId:X4}" : "appropriate tile");

            // If tileId is not provided use GetPriroraDeviceToUse, otherwise find the tile with the specific tileId
            // Then in either case send the keyboard message to the device connection if it is not null
            IEmulatesHidKeyboard tileToEmulateKeyboard = tileId.HasValue ? GetSpecificPriroraDevice<IEmulatesHidKeyboard>(tileId.Value) : GetPriroraDeviceToUse<IEmulatesHidKeyboard>(ref m_latestHidKeyboardEmulationPriroraDevice);
            if (tileToEmulateKeyboard == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, tileId.HasValue ? $"No device with TileId 0x{tileId:X4} connected and capable of sending keyboard messages" : "No device connected capable of sending keyboard messages");
                return;
            }
            tileToEmulateKeyboard.SendKeyStateToDevice(keyCombo);
        }

        /// <summary>
        /// Mouse emulation has no tile selector, so it always goes through the cached or first
        /// capable tile. With no capable tile, the state is dropped after a warning.
        /// </summary>
        void IManagesMouseEmulator.SendMouseStateToDevice(PriroraDeviceMouseState mouseState)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendMouseStateToDevice sending {mouseState}");

            // Get the tile to use and send the mouse message to the device connection
            IEmulatesHidMouse tileToEmulateMouse = GetPriroraDeviceToUse<IEmulatesHidMouse>(ref m_latestHidMouseEmulationPriroraDevice);
            if (tileToEmulateMouse == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "No device connected capable of sending mouse messages");
                return;
            }
            tileToEmulateMouse.SendMouseStateToDevice(mouseState);
        }

        /// <summary>
        /// These values are applied to each connection in OpenTileConnectionToDevice before Open is
        /// called.
        /// </summary>
        private const uint EvratixBaudRate = 115200;
        private const uint EvratixReadTimeoutMs = 10000;
        private const uint EvratixWriteTimeoutMs = 10000;

        /// <summary>
        /// Every detection of a device with this interface name calls DeviceDetectedCallback. The
        /// fake-tile commands call that callback directly too.
        /// </summary>
        protected override void RegisterForDevices()
        {
            PriroraDeviceDetector.RegisterForDeviceInfo("PRIRORA Control I/F", DeviceDetectedCallback);
        }

        protected virtual bool IsSupportedTileId(int pendingTileTypeId)
        {
            // The Prirora12 id is accepted only when the Prirora12 option is on. Otherwise it is treated
            // like any unsupported id, and the device is put on the non-Prirora list.
            return pendingTileTypeId == 64543 ||
                   pendingTileTypeId == 52255 ||
                   (pendingTileTypeId == 41234 && Options.Options.SupportsPrirora12Tile);
        }

        /// <summary>
        /// Expects the type id read from the device, not a tile's assigned TileId. Example: the
        /// second NucleusX tile has TileId 64544, and passing 64544 here gives TileTypeUnknown.
        /// </summary>
        public virtual TileType TileTypeIdToTileType(int tileTypeId)
        {
            switch (tileTypeId)
            {
                case 52255:
                    return TileType.PluginControllerTile;
                case 41234:
                    if (Options.Options.SupportsPrirora12Tile) // Check tile type is supported
                    {
                        return TileType.Prirora12Tile;
                    }
                    break;
                case 64543:
                    return TileType.NucleusXTile;
                default:
                    break;
            }
            // An unknown id, or the Prirora12 id with the option off, maps to TileTypeUnknown. Callers
            // then reach the assert in GetDevicesOfType.
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"TileTypeIdToTileType unable to convert {tileTypeId} to TileType");
            return TileType.TileTypeUnknown;
        }

        /// <summary>
        /// Rejections are ordered from cheapest to costliest. Known non-Prirora identifiers and
        /// detections during a firmware update are dropped before any port is opened. Identifiers
        /// that are pending or already owned by a tile are dropped silently.
        /// </summary>
        private void DeviceDetectedCallback(PriroraDeviceCommunication priroraDevice)
        {
            var devIdentifier = priroraDevice.Identifier;

            if (IsKnownNonPriroraDevice(devIdentifier))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "DeviceDetectedCallback: Not adding tile " + devIdentifier + " because known to be not Prirora device");
                return;
            }

            // The counter is read atomically because it is shared with other threads. A device
            // dropped here is not remembered, so a later detection can still add it.
            if (Interlocked.Read(ref m_tileFirmwareUpdateCount) != 0)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "DeviceDetectedCallback: Not adding tile " + devIdentifier + " because firmware update is in progress");
                return;
            }

            try
            {
                if (IsDevicePending(devIdentifier) || (GetTileByDeviceIdentifier(devIdentifier) != null))
                {
                    return;
                }

                // OpenTile closes its own connection on every failure path, so a null result
                // leaves nothing open here.
                var pendingTileData = OpenTile(priroraDevice);
                if (pendingTileData == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "DeviceDetectedCallback: Failed to open tile " + devIdentifier);
                    return;
                }

                // An identifier whose id is unsupported is put on the non-Prirora list. Later
                // detections of it then return early, at the IsKnownNonPriroraDevice check, without
                // reopening the port.
                if (!IsSupportedTileId(pendingTileData.Id))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"DeviceDetectedCallback: Tile {devIdentifier} with Id {pendingTileData.Id} is not supported");
                    AddToNonPriroraDevices(devIdentifier);
                    pendingTileData.Connection.Close();
                    return;
                }

                // From here CreateTile owns the connection: it either hands it to a tile or closes
                // it.
                CreateTile(pendingTileData);
            }
            catch (Exception e)
            {
                // Exceptions are always logged. They are rethrown only when the process is set to
                // terminate on unhandled exceptions; otherwise detection simply ends here.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"DeviceDetectedCallback: Exception: {e}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Filters by the runtime class of each device, connected or not, and builds a new list on
        /// each call. An unknown type, or Prirora12 with the option off, fails the assert and
        /// returns null. GetTileWithoutConnection checks for that null.
        /// </summary>
        public virtual List<PriroraDevice> GetDevicesOfType(TileType tileType)
        {
            switch (tileType)
            {
                case TileType.NucleusXTile:
                    return Devices().Where(device => device is NucleusXTile).ToList();
                case TileType.PluginControllerTile:
                    return Devices().Where(device => device is PluginControllerTile).ToList();
                case TileType.Prirora12Tile:
                    if (Options.Options.SupportsPrirora12Tile)
                    {
                        return Devices().Where(device => device is Prirora12Tile).ToList();
                    }
                    break;
                default:
                    break;
            }
            PriroraAssert.Fail("GetDevices unable to determine unknown Tile type");
            return null;
        }

        /// <summary>
        /// Counts every device of the type, including disconnected ones, against NumRegulars for
        /// the matching regularity. Example: if NumRegulars gives 2 and two NucleusX objects exist,
        /// a new NucleusX is refused. A type not listed here returns true, so creation is refused.
        /// </summary>
        private bool HasAlreadyCreatedMaximumNumberOfTiles(TileType tileType)
        {
            int numberOfTilesCreated = GetDevicesOfType(tileType).Count;
            switch (tileType)
            {
                case TileType.NucleusXTile:
                    return numberOfTilesCreated >= AssignerRegularityHelper.NumRegulars(AssignerRegularity.NucleusXTile);
                case TileType.PluginControllerTile:
                    return numberOfTilesCreated >= AssignerRegularityHelper.NumRegulars(AssignerRegularity.PluginControllerTile);
                case TileType.Prirora12Tile:
                    if (Options.Options.SupportsPrirora12Tile)
                    {
                        return numberOfTilesCreated >= AssignerRegularityHelper.NumRegulars(AssignerRegularity.Prirora12Tile);
                    }
                    break;
                case TileType.Uf1:
                    return numberOfTilesCreated >= AssignerRegularityHelper.NumRegulars(AssignerRegularity.Uf1Tile);
                default:
                    break;
            }
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"HasAlreadyCreatedMaximumNumberOfTiles: Unknown tile type {tileType}");
            return true;
        }

        /// <summary>
        /// Prefers a disconnected tile whose PreviousSerial equals the serial, and otherwise takes
        /// the first disconnected tile of the type. Example: X is offline with previous serial "A",
        /// and Y is offline with "B". Device "B" gets Y, while an unseen device "C" gets X.
        /// CreateTile passes the device identifier as the serial.
        /// </summary>
        protected PriroraDevice GetTileWithoutConnection(string serial, TileType tileType)
        {
            List<PriroraDevice> devicesOfTileType = GetDevicesOfType(tileType);
            if (devicesOfTileType == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Failed to get a list of devices for tile type {tileType}");
                return null;
            }

            PriroraDevice foundDevice = devicesOfTileType.Find(dev => { return !dev.IsConnected && dev.PreviousSerial == serial; });
            if (foundDevice != null)
            {
                return foundDevice;
            }

            return devicesOfTileType.FirstOrDefault(device => { return !device.IsConnected; });
        }

        /// <summary>
        /// A disconnected tile of the type is reused before any new tile is built. The reuse path
        /// skips DetermineTile, AddDevice, RegisterHibernator and OnTileCreated, because that
        /// object is already registered. It reports the update list before the tile info; the
        /// new-tile path sends them in the opposite order.
        /// </summary>
        private void CreateTile(PendingTileData pendingTileData)
        {
            TileType tileType = TileTypeIdToTileType(pendingTileData.Id);

            PriroraDevice existingDevice = GetTileWithoutConnection(pendingTileData.DevIdentifier, tileType);
            if (existingDevice is EvratixTile existingEvratixTile)
            {
                if (!existingDevice.IsConnected)
                {
                    // An existingEvratixTile exists but is marked as not connected. This means it was unplugged
                    // then plugged back in again. Reinit it.
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: Reopening closed tile id 0x{existingEvratixTile.TileId:x4}: previous serial {existingEvratixTile.PreviousSerial}");
                    // The order matters here: init flags before Connect, and communication threads
                    // before InitTile. InitTile then reads the serial from the new connection.
                    existingEvratixTile.SetTileInitFlags(pendingTileData.InitFlags);
                    existingEvratixTile.Connect(pendingTileData.Connection);
                    existingEvratixTile.StartCommunicationThreads();
                    InitTile(existingEvratixTile);
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: Reopened closed tile id 0x{existingEvratixTile.TileId:x4}: previous serial {existingEvratixTile.PreviousSerial} new serial {existingEvratixTile.Serial}");
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: reporting new update list");
                    SendUpdateListToFunction();
                    SendTileInfoToFunction();
                    return;
                }
                // Tile already detected and connected
                s_trace.TraceEvent(TraceEventType.Error, 0, $"CreateTile: Ignoring already opened tile id 0x{existingEvratixTile.TileId:x4}, serial {existingEvratixTile.Serial}");
                return;
            }

            // The limit is checked only after the reuse attempt, so a tile coming back into an
            // existing slot is never blocked by it.
            if (HasAlreadyCreatedMaximumNumberOfTiles(tileType))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"CreateTile: Already created the maximum amount of tiles of type {pendingTileData.Id:x4}.");
                // No tile took the connection, so it must be closed here or the port stays open.
                pendingTileData.Connection.Close();
                return;
            }

            // New tile.
            s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: No tile with id 0x{pendingTileData.Id:x4}, serial {pendingTileData.DevIdentifier} exists yet. Creating one...");
            // The tile is fully connected and initialised before AddDevice, so it shows up in
            // Devices() only once it is ready.
            var newTile = CreateTileForTileType(tileType);
            if (newTile == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"CreateTile: Unable to create new tile with id 0x{pendingTileData.Id:x4}");
                pendingTileData.Connection.Close();
                return;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: Created new tile id 0x{newTile.TileId:x4} on {pendingTileData.DevIdentifier}");

            // Execute things that need to be done for a completely new tile here
            newTile.SetTileInitFlags(pendingTileData.InitFlags);
            newTile.Connect(pendingTileData.Connection);
            newTile.DetermineTile();
            newTile.StartCommunicationThreads();
            InitTile(newTile);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: Connected and initialised tile id 0x{newTile.TileId:x4}, h/w ver {newTile.CachedHardwareVersion}, s/w current ver {newTile.CurrentSwVersion}, required ver {newTile.RequiredSwVersion}");
            AddDevice(newTile);
            RegisterHibernator(newTile);
            OnTileCreated(newTile);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: reporting new tile list");
            SendTileInfoToFunction();
            s_trace.TraceEvent(TraceEventType.Information, 0, $"CreateTile: reporting new update list");
            SendUpdateListToFunction();
        }

        /// <summary>
        /// TileId is the type base plus the number of existing objects of that type, disconnected
        /// ones included. Example: with no PluginControllerTile the new one gets 52255; with one
        /// already present it gets 52256.
        /// </summary>
        protected virtual EvratixTile CreateTileForTileType(TileType tileType)
        {
            var numberOfTilesCreated = GetDevicesOfType(tileType).Count;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"CreateTileForTileType: Modifying {tileType} by {numberOfTilesCreated}");
            switch (tileType)
            {
                case TileType.NucleusXTile:
                    return new NucleusXTile(64543 + numberOfTilesCreated, this, 1.0, 1.0, 1.0);
                case TileType.PluginControllerTile:
                    return new PluginControllerTile(52255 + numberOfTilesCreated, this, 1.0, 1.0, 1.0);
                case TileType.Prirora12Tile:
                    if (Options.Options.SupportsPrirora12Tile)
                    {
                        return new Prirora12Tile(41234 + numberOfTilesCreated, this, 1.0, 1.0, 1.0);
                    }
                    break;
                default:
                    break;
            }
            PriroraAssert.Fail($"CreateTileForTileType: Tile of type {tileType} is unknown.");
            return null;
        }

        /// <summary>
        /// Resend runs first, and tile parameters are set before the calibration decision;
        /// tile-specific init and the completion announcement come last. Stored calibration is
        /// tried only when the tile's flags report touch calibration complete and the serial's
        /// config has at least one entry. If either is missing, or applying fails,
        /// CalibrateFaders(true) runs.
        /// </summary>
        private void InitTile(EvratixTile tile)
        {
            tile.Resend();

            //restore system network settings
            SetInitialTileParameters(tile);

            // Attempt to load existing fader calibration values and apply them to the faders
            var calibrateFaders = true;
            var calibrationFlagExists = tile.IsInitFlagsFaderTouchCalibrationComplete();

            // An unknown serial gets a new entry here. Its calibration list starts empty, so Any()
            // is false and the faders are recalibrated.
            var tileConfig = TileConfigurationData.GetOrCreateTileConfigFromSerial(tile.Serial);
            var existingCalibrationExists = tileConfig.FaderCalibration.Any();

            if (calibrationFlagExists && existingCalibrationExists)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Attempting to apply existing calibration for tile {tile.Serial}.");
                if (tile.ApplyExistingFaderCalibration(tileConfig.FaderCalibration))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"Applied existing calibration for tile {tile.Serial}.");
                    calibrateFaders = false;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Failed to apply existing calibration for tile {tile.Serial}.");
                    calibrateFaders = true;
                }
            }

            if (calibrateFaders)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Attempting to do fader calibration for tile {tile.Serial}.");
                tile.CalibrateFaders(true);
            }

            tile.CallTileSpecificInit();
            tile.AnnounceInitComplete();
        }

        /// <summary>
        /// Surface and screen intensity are set first, then the fader move threshold, then the
        /// initial hibernation state. Subclasses may override this.
        /// </summary>
        protected virtual void SetInitialTileParameters(EvratixTile tile)
        {
            PriroraAssert.Assert(tile != null, "SetInitialTileParameters was provided null input.");
            SetTileSurfaceIntensities(tile);
            SetTileScreenIntensities(tile);
            tile.SetFaderMoveThreshold();
            ApplyInitialHibernationState(tile);
        }

        /// <summary>
        /// Copies each controller's min and max physical positions into the serial's config, keyed
        /// by fader index, for InitTile to apply on a later connection. The lookup uses
        /// GetTileFromSerial rather than the create form, so it relies on the entry InitTile made
        /// for this serial.
        /// </summary>
        public override void StoreFaderCalibrationForTile(string tileSerial, List<FaderController> faderControllers)
        {
            Tile configTile = TileConfigurationData.GetTileFromSerial(tileSerial);

            foreach (FaderController faderController in faderControllers)
            {
                FaderCalibrationConfiguration faderCalibrationConfiguration = configTile.GetFaderCalibrationConfiguration(faderController.FaderIndex);

                faderController.GetFaderMinMax(out int minPhysicalPosition, out int maxPhysicalPosition);

                faderCalibrationConfiguration.MinPhysicalPositionToUse = minPhysicalPosition;
                faderCalibrationConfiguration.MaxPhysicalPositionToUse = maxPhysicalPosition;

                s_trace.TraceEvent(TraceEventType.Information, 0, $"Tile {tileSerial} Fader calibration for {faderController.FaderIndex} is min {minPhysicalPosition}, max {maxPhysicalPosition}");
            }
        }

        /// <summary>
        /// Three stages run in turn: open the connection, read the type id, run the init handshake.
        /// Each failure closes the connection and returns null. The add time is recorded only on
        /// success.
        /// </summary>
        private PendingTileData OpenTile(PriroraDeviceCommunication priroraDevice)
        {
            var devIdentifier = priroraDevice.Identifier;
            s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTile: Tile " + devIdentifier + " found. Opening...");

            var pendingTileData = new PendingTileData();
            pendingTileData.Connection = OpenTileConnectionToDevice(priroraDevice);
            if (pendingTileData.Connection == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTile: OpenTileConnectionToDevice for tile " + devIdentifier + " failed");
                return null;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTile: Connection to tile " + devIdentifier + " now open");

            // A result of 0 is treated as a failed read, not as a real id.
            pendingTileData.Id = PriroraDevice.ReadTileId(pendingTileData.Connection);
            if (pendingTileData.Id == 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTile: Failed to read tile " + devIdentifier + " id");
                pendingTileData.Connection.Close();
                return null;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, $"OpenTile: Tile {devIdentifier} identified with id 0x{pendingTileData.Id:x4}");

            // The handshake fills these flags. They are copied into the pending data so that
            // CreateTile can give them to the tile before Connect.
            TileInitFlags tileInitFlags = default(TileInitFlags);
            if (!PriroraDevice.InitTile(pendingTileData.Connection, ref tileInitFlags))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"OpenTile: Failed to initialise tile 0x{pendingTileData.Id:x4} for device {devIdentifier}");
                pendingTileData.Connection.Close();
                return null;
            }
            pendingTileData.SetInitFlags(tileInitFlags);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"OpenTile: Tile 0x{pendingTileData.Id:x4} initialised for device {devIdentifier}");

            m_lastTileAddTime = Environment.TickCount;
            return pendingTileData;
        }

        /// <summary>
        /// Timeouts and baud rate are set before Open so that they apply to the open port. After a
        /// one-second pause and a flush, the GetIsTile probe must answer. The caller owns the
        /// connection that is returned.
        /// </summary>
        private PriroraDeviceProtocol OpenTileConnectionToDevice(PriroraDeviceCommunication priroraDevice)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTileConnectionToDevice: Attempting to open connection to device " + priroraDevice.Identifier + ".");

            var connection = new PriroraDeviceProtocol(priroraDevice);
            connection.SetDefaultReadTimeoutMs(EvratixReadTimeoutMs);
            connection.SetDefaultWriteTimeoutMs(EvratixWriteTimeoutMs);
            connection.SetDefaultBaudRate(EvratixBaudRate);

            if (!connection.Open())
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTileConnectionToDevice: Failed to open connection to device " + priroraDevice.Identifier + ".");
                connection.Close();
                connection.Dispose();
                return null;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTileConnectionToDevice: Opened connection to device " + priroraDevice.Identifier + ".");

            // This pause runs on the thread that handles detection, so each device added costs at
            // least one second there.
            Thread.Sleep(1000);

            if (!connection.Flush())
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTileConnectionToDevice: Failed to flush connection to device " + priroraDevice.Identifier + ".");
                connection.Close();
                return null;
            }

            // TickCount is in milliseconds. The subtraction in the log gives the time the
            // GetIsTile probe took.
            int startTime = Environment.TickCount;
            if (!PriroraDevice.GetIsTile(connection))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTileConnectionToDevice: Failed to verify device " + priroraDevice.Identifier + " as tile.");
                connection.Close();
                connection.Dispose();
                return null;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, $"OpenTileConnectionToDevice: Device {priroraDevice.Identifier} responded to GetIsTile after {Environment.TickCount - startTime}mS");

            return connection;
        }

        /// <summary>
        /// The type id stays 64543 when the optional argument is absent. That id maps to
        /// NucleusXTile in TileTypeIdToTileType.
        /// </summary>
        protected void FakeATile(UserArgumentValues args)
        {
            ushort tileTypeId = 64543;
            if (args.ArgumentIsPresent("tileTypeId") && args.GetUshortValueForArgument("tileTypeId", out tileTypeId))
            {
                Console.WriteLine($"Setting tileTypeId to {tileTypeId}");
            }
            else
            {
                Console.WriteLine($"Defaulting tileTypeId to {tileTypeId}");
            }

            FakeATileFromArgsAndTypeId(args, tileTypeId);
        }

        /// <summary>
        /// Refuses a serial that an existing device already reports. It then feeds a test
        /// connection into DeviceDetectedCallback, so a fake tile passes every check a real one
        /// does, including the support check and the per-type limit.
        /// </summary>
        protected void FakeATileFromArgsAndTypeId(UserArgumentValues args, ushort tileTypeId)
        {
            if (!FetchTileSerialFromArgs(args, out string tileSerial))
            {
                return;
            }

            if (Devices().FirstOrDefault(dev => dev.Serial == tileSerial) != null)
            {
                Console.WriteLine("There is already a connection to a device with serial " + tileSerial);
                return;
            }

            DeviceDetectedCallback(GetFakeConnection(tileSerial, tileTypeId));
        }

        /// <summary>
        /// The Prirora12 test connection is used only when that option is on. Otherwise 41234 gets
        /// the generic test connection, and IsSupportedTileId then rejects it.
        /// </summary>
        protected virtual TestFakeTileConnection GetFakeConnection(string tileSerial, ushort tileTypeId)
        {
            if (tileTypeId == 41234 && Options.Options.SupportsPrirora12Tile)
            {
                return new Prirora12TestFakeTileConnection(tileSerial);
            }

            return new TestFakeTileConnection(tileSerial, tileTypeId);
        }

        /// <summary>
        /// If the value cannot be parsed as an Int32, a message is printed and the intensity is
        /// left unchanged.
        /// </summary>
        private void SetTileBrightness(UserArgumentValues args)
        {
            if (!args.GetInt32ValueForArgument("BrightnessPercentage", out int brightnessPercentage))
            {
                Console.WriteLine("Missing brightness percentage");
                return;
            }

            SetSurfaceIntensity(brightnessPercentage);
        }

        private void GetInfo(UserArgumentValues args)
        {
            EvratixTile tile = GetEvratixTileFromArgs(args);
            if (tile != null)
            {
                // Device Type prints the assigned TileId, which is the type base plus a creation
                // index, not the raw type id.
                Console.WriteLine($"Device Type:[{tile.TileId}] Serial:[{tile.Serial}] HW Version:[{tile.CachedHardwareVersion}] Cur FW Version:[{tile.CurrentSwVersion}] Req FW version:[{tile.RequiredSwVersion}]");
            }
        }

        private void SetSerial(UserArgumentValues args)
        {
            EvratixTile tile = GetEvratixTileFromArgs(args);
            if (tile != null)
            {
                tile.SetDeviceSerialString(tile.Serial);
            }
        }

        /// <summary>
        /// Filters Devices() by TileId, disconnected tiles included, and picks the entry at the
        /// zero-based index. For tiles made by CreateTileForTileType each TileId is the base plus a
        /// distinct count, so index 0 is normally the useful one. Example: the second NucleusX tile
        /// is Tile Id 64544, index 0.
        /// </summary>
        private EvratixTile GetEvratixTileFromArgs(UserArgumentValues args)
        {
            if (args.GetUshortValueForArgument("Tile Id", out ushort tileId) && args.GetUInt32ValueForArgument("Tile Index", out uint tileIndex))
            {
                List<PriroraDevice> devicesWithTileId = Devices().Where(device => device.TileId == tileId).ToList();
                // The int Count and the uint index are both widened to long for this comparison,
                // so the (int) cast below is always in range.
                if (devicesWithTileId.Count > tileIndex)
                {
                    // If the device at that index is not a EvratixTile, the result is null and
                    // nothing is printed.
                    return devicesWithTileId[(int)tileIndex] as EvratixTile;
                }

                Console.WriteLine($"Device index {tileIndex} out of range");
            }
            else
            {
                Console.WriteLine("Bad device type or index args.");
            }

            return null;
        }
    }
}
