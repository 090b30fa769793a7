/*
 * Holds the settings kept for one tile, identified by Serial: LCD display settings and fader
 * calibration ranges. Both are looked up by index, and a default entry is created on first
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIRORA.DeviceManagement
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public class Tile
    {
        public bool WasPreviouslyDetected
        {
            get;
            set;
        }

        public string Serial
        {
            get;
            set;
        }

        public List<LcdDisplaySetting> LcdDisplaySettings
        {
            get;
        }

        public List<FaderCalibrationConfiguration> FaderCalibration
        {
            get;
        }

        public Tile()
        {
            LcdDisplaySettings = new List<LcdDisplaySetting>();
            FaderCalibration = new List<FaderCalibrationConfiguration>();
        }

        /// <summary>
        /// Returns the first setting whose Index matches. Otherwise it adds a new setting with
        /// value 128 and returns it, so later calls for that index get the same object.
        /// </summary>
        public LcdDisplaySetting GetLcdContrastSetting(int lcdIndex)
        {
            LcdDisplaySetting existingSetting = LcdDisplaySettings.FirstOrDefault(lcdSetting => (lcdSetting.Index == lcdIndex));

            if (existingSetting != null)
            {
                return existingSetting;
            }

            LcdDisplaySetting newSetting = new LcdDisplaySetting(lcdIndex, 128);
            LcdDisplaySettings.Add(newSetting);

            return newSetting;
        }

        /// <summary>
        /// Same get-or-create pattern. A new entry covers the full fader range and is stored, so
        /// calibration results written to it persist with the tile.
        /// </summary>
        public FaderCalibrationConfiguration GetFaderCalibrationConfiguration(int faderIndex)
        {
            FaderCalibrationConfiguration existingCalibration = FaderCalibration.FirstOrDefault(faderCalibrationConfig => faderCalibrationConfig.Index == faderIndex);

            if (existingCalibration != null)
            {
                return existingCalibration;
            }

            FaderCalibrationConfiguration newCalibration = new FaderCalibrationConfiguration(faderIndex);
            FaderCalibration.Add(newCalibration);

            return newCalibration;
        }
    }
}
