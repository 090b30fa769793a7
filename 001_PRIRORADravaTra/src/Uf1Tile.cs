using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// Tile for UF1 Surface.
    /// </summary>
    public class Uf1Tile : EvratixTile
    {
        /// <summary>
        /// Type ID for a uf1 tile
        /// </summary>
        public const ushort TypeId = 64799;

        /// <summary>
        /// Constructs an instance of the <see cref="Uf1Tile"/> class.
        /// </summary>
        /// <param name="tileId">The tile identifier.</param>
        /// <param name="tileManager">A device manager to manage the creation of interface protocol instance.</param>
        /// <param name="defaultRedScalingFactor">The default red scaling factor applied to this tile.</param>
        /// <param name="defaultGreenScalingFactor">The default green scaling factor applied to this tile.</param>
        /// <param name="defaultBlueScalingFactor">The default blue scaling factor applied to this tile.</param>
        public Uf1Tile(int tileId, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1, double defaultGreenScalingFactor = 1, double defaultBlueScalingFactor = 1)
            : base(tileId, PRIRORA.NetworkTypes.TileType.EvratixUf1Tile, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
        {
            // Each new instance takes the next regular from a counter shared by all Uf1 tiles,
            // starting at the minimum for UF1Tile. For example, the second tile gets Min + 1.
            TileRegular = s_tileRegular++;
            // This checks that the counter has not gone past the range of regulars that UF1Tile
            // allows.
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.UF1Tile, TileRegular));

            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Creating Uf1 tile with id {0}", tileId));

            MakeControls();

            MakeTestFunctions();
        }

        void MakeControls()
        {
        }

        void MakeTestFunctions()
        {
        }

        public sealed override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
        }
        
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1Tile", SourceLevels.Warning);

        /// <summary>
        /// This tile has only one firmware module, the Xmos at index 0. A new list is built on
        /// every read.
        /// </summary>
        protected sealed override List<byte> FirmwareModuleIndexes => new List<byte>() { XmosModuleIndex };

        /// <summary> The module index for the Xmos</summary>
        const byte XmosModuleIndex = 0;

        /// <summary> The tile regular value for Uf1 tiles </summary>
        static int s_tileRegular = AssignerRegularityHelper.Min(AssignerRegularity.UF1Tile);

        protected override string GetTileFirmwareFilename(byte moduleIndex)
        {
            string bootApplicationFilename;
            // Index 0 is the only index accepted. Any other index fails the assert and gives null
            // instead of a path.
            if (moduleIndex == XmosModuleIndex)
            {
                bootApplicationFilename = "Uf1TileFirmware.bin";
            }
            else
            {
                PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                return null;
            }
            
            // The path is resolved against the executable's directory, not the current working
            // directory.
            return Path.Combine(ProcessUtil.ExecutableDirectory, TileFirmwareFolder, bootApplicationFilename);
        }
    }
}
