/*
 * Creates the tile screen saver settings: a persisted screen saver time, a read-only partial
 * hibernation time tied to it, and the enable switch. TileScreenSaverMonitor looks up
 * ScreenSaverTime by name and TileScreenSaverManager looks up TileScreenSaverEnabled, so renaming
 * either side breaks the link.
 */
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.ScreenSaver
{
    public static class TileScreenSaverFunctions
    {
        // less than the regular screensaver
        private const int DefaultTimeOffsetMs = -30000;

        /// <summary>
        /// 20 minutes, the starting screen saver time.
        /// </summary>
        private const int DefaultTileScreenSaverTimeMs = 1200000;
        private const int MinTileScreenSaverTimeMs = 60000;  // 1 minute
        private const int MaxTileScreenSaverTimeMs = 7200000; // 2 hours

        public static void MakeFunctions()
        {
            PriroraAssert.Assert(Options.Options.SupportsTileScreenSaver, "Creating TileScreenSaver time function when TileScreenSaver is not enabled");

            var timeFunction = new InputTimeFunction("ScreenSaverTime", AssignerRegularity.PerConsole, 0, 0, new[] { "ScrT", "Scr Svr Time", "Screen Saver Time" }, FileStorageFileId.SystemPlusCentral, 
                new RealValueEventArgs(DefaultTileScreenSaverTimeMs), MinTileScreenSaverTimeMs, MaxTileScreenSaverTimeMs);

            // Tracks ScreenSaverTime 30 s earlier. Its maximum is the time maximum plus the
            // offset, 7200000 - 30000 = 7170000, so the largest allowed time still maps into
            // range.
            new ReadonlyRelativeTimeFunction("ScreenSaverPartialHibernationTime", AssignerRegularity.PerConsole, 0, 0, timeFunction.GenericAssignerFunction.Id,
                new[] { "SPHT", "Scr Svr Par Hib Time", "Screen Saver Partial Hibernation Time" }, DefaultTileScreenSaverTimeMs, DefaultTimeOffsetMs, 0, MaxTileScreenSaverTimeMs + DefaultTimeOffsetMs);

            new InputManagerEnabledFunction("TileScreenSaverEnabled", AssignerRegularity.PerConsole, 0, 0, new[] {"TScr", "TileScrSvr", "Tile Screen Saver Enabled"},
                FileStorageFileId.SystemPlusCentral);
        }
    }
}
