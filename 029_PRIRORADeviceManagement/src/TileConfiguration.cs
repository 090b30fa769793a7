/*
 * Root of the stored tile settings: a list of Tile entries looked up by serial number, with an
 * option to create a missing entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public class TileConfiguration : FileSerializableObject<TileConfiguration>
    {
        public List<Tile> Tiles
        {
            get;
        }

        public TileConfiguration()
        {
            Tiles = new List<Tile>();
        }

        public List<FaderCalibrationConfiguration> GetFaderCalibrationForSerial(string serial)
        {
            Tile tileConfigForTile = GetTileFromSerial(serial);

            // Returns null when no tile has this serial. The returned list is the tile's own, so
            // edits to it change the configuration.
            return tileConfigForTile?.FaderCalibration;
        }

        public Tile GetTileFromSerial(string serial)
        {
            foreach (Tile tileConfigForTile in Tiles)
            {
                // Ordinal, case-insensitive comparison. If two tiles share a serial, the first one
                // wins.
                if (String.Equals(tileConfigForTile.Serial, serial, StringComparison.OrdinalIgnoreCase))
                {
                    return tileConfigForTile;
                }
            }

            return null;
        }
        
        /// <summary>
        /// The new tile keeps the serial exactly as passed and starts with empty LCD and fader
        /// lists.
        /// </summary>
        public Tile GetOrCreateTileConfigFromSerial(string serial)
        {
            Tile tileConfigForTile = GetTileFromSerial(serial);

            if (tileConfigForTile == null)
            {
                tileConfigForTile = new Tile {Serial = serial};
                Tiles.Add(tileConfigForTile);
            }

            return tileConfigForTile;
        }
    }
}
