namespace PRIRORA.ControlRoomCore.Tiles
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.CmdInterp;
    using PRIRORA.DravaTra;
    using PRIRORA.NetworkTypes;
    using PRIRORA.ControlSurfaceInfo;
    using PRIRORA.DeviceManagement;
    using PRIRORA.Severity;
    using PRIRORA.PriroraDeviceControlsEx;

    using PRIRORA.UtilsLib;

    public class ControlRoomCoreTileManager : EvratixTileManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ControlRoomCoreTileManager), SourceLevels.Information);

        /// <summary>
        /// The value passed to each tile is its type id plus the number of tiles of that type
        /// already attached, so a second NucleusX gets 64543 + 1 = 64544. This keeps several units
        /// of one type apart, and the count must be read before the new tile is added.
        /// </summary>
        protected override EvratixTile CreateTileForTileType(TileType tileType)
        {
            int countOfDevices = GetDevicesOfType(tileType).Count;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(CreateTileForTileType)}: Modifying {tileType} by {countOfDevices}");
            switch (tileType)
            {
                case TileType.NucleusX:
                    return new NucleusXTile(64543 + countOfDevices, this);
                case TileType.PluginController:
                    return new PluginControllerTile(52255 + countOfDevices, this);
                // Prirora12 is only built when the option allows it. Otherwise the case breaks
                // out to the assert and null, the same as an unknown type.
                case TileType.Prirora12:
                    if (Options.Options.SupportsPrirora12Tile)
                    {
                        return new Prirora12Tile(41234 + countOfDevices, this);
                    }
                    break;
				case TileType.Uf1:
					return new Uf1Tile(64799 + countOfDevices, this);
			}
            // This is reached for Unknown and for any type without a case here, including
            // Prirora12 when the option is off. Callers must expect null after the assert.
            PriroraAssert.Fail($"{nameof(CreateTileForTileType)}: Tile of type {tileType} is unknown.");
            return null;
        }

        /// <summary>
        /// This must accept exactly the ids that TileTypeIdToTileType maps to a known type. Keep
        /// the two lists and the Prirora12 option check in step.
        /// </summary>
        protected override bool IsSupportedTileId(int pendingTileTypeId)
        {
            return (pendingTileTypeId == 64543 ||
                   pendingTileTypeId == 52255 ||
                   (pendingTileTypeId == 41234 && Options.Options.SupportsPrirora12Tile) ||
                   pendingTileTypeId == 64799);
        }

        public override TileType TileTypeIdToTileType(int tileTypeId)
        {
            switch (tileTypeId)
            {
                case 64543:
                    return TileType.NucleusX;
                case 52255:
                    return TileType.PluginController;
                case 41234:
                    if (Options.Options.SupportsPrirora12Tile)
                    {
                        return TileType.Prirora12;
                    }
                    break;
                case 64799:
                    return TileType.Uf1;
            }
            // Ids that are unknown or disabled are logged and become TileType.Unknown instead of
            // throwing.
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(TileTypeIdToTileType)} unable to convert {tileTypeId} to TileType");
            return TileType.Unknown;
        }

        protected override void AddTerminalCommands(CmdLevel level)
        {
            base.AddTerminalCommands(level);
            level.AddCmd(new Cmd("FakeATile", "Tricks the system into thinking there is a physical tile attached.",
                FakeATile, 
                new MandatoryArgument("Tile Serial", "A string to represent the device serial. All NucleusX devices report the same TileId."),
                new OptionalArgument("TileTypeId", "An integer that represents the tileTypeId for the tile being created")));
            // Each shortcut command fixes the type id that is passed on. The ids are the same ones
            // that TileTypeIdToTileType recognises.
            level.AddCmd(new Cmd("FakeAUc1", "Tricks the system into thinking there is a physical Uc1 attached.", args => { FakeATileFromArgsAndTypeId(args, 52255); },
				new MandatoryArgument("Tile Serial", "A string to represent the device serial. All Uc1 devices report the same TileId.")));
			level.AddCmd(new Cmd("FakeAUf8", "Tricks the system into thinking there is a physical Uf8 attached.", args => { FakeATileFromArgsAndTypeId(args, 64543); },
							new MandatoryArgument("Tile Serial", "A string to represent the device serial. All Uf8 devices report the same TileId.")));
			level.AddCmd(new Cmd("FakeAUf1", "Tricks the system into thinking there is a physical Uf1 attached.", args => { FakeATileFromArgsAndTypeId(args, 64799); },
				new MandatoryArgument("Tile Serial", "A string to represent the device serial. All Uf1 devices report the same TileId.")));
			// The Prirora12 command is registered only when the option is set when the commands
			// are added. It does not appear if the option is enabled later.
			if (Options.Options.SupportsPrirora12Tile)
            {
                level.AddCmd(new Cmd("FakeAPrirora12", "Tricks the system into thinking there is a physical Prirora12 attached.", args => { FakeATileFromArgsAndTypeId(args, 41234); },
                    new MandatoryArgument("Tile Serial", "A string to represent the device serial. All Prirora12 devices report the same TileId.")));
            }
        }

        /// <summary>
        /// This filters by the concrete tile class, not by the reported id, so every tile of that
        /// class counts whatever its offset.
        /// </summary>
        public override List<PriroraDevice> GetDevicesOfType(TileType tileType)
        {
            switch (tileType)
            {
                case TileType.NucleusX:
                    return Devices().Where(device => device is NucleusXTile).ToList();
                case TileType.PluginController:
                    return Devices().Where(device => device is PluginControllerTile).ToList();
                case TileType.Prirora12:
                    if (Options.Options.SupportsPrirora12Tile)
                    {
                        return Devices().Where(device => device is Prirora12Tile).ToList();
                    }
                    break;
                case TileType.Uf1:
                    return Devices().Where(device => device is Uf1Tile).ToList();
            }
            PriroraAssert.Fail($"GetDevices unable to determine unknown Tile type");
            return null;
        }

        protected override TestFakeTileConnection GetFakeConnection(string tileSerial, UInt16 tileTypeId)
        {
            // Only an enabled Prirora12 gets its own fake connection type. Every other id, even
            // an unsupported one, gets the generic fake.
            if (tileTypeId == 41234 && Options.Options.SupportsPrirora12Tile)
            {
                return new Prirora12TestFakeTileConnection(tileSerial);
            }
            else
            {
                return new TestFakeTileConnection(tileSerial, tileTypeId);
            }
        }

    }
}
