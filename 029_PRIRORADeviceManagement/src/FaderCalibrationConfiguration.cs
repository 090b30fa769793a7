/*
 * Holds the usable physical travel of one fader, identified by Index, as a minimum and maximum
 * position. The index constructor starts from FaderController's full range, while the
 * parameterless constructor leaves every value at zero.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class FaderCalibrationConfiguration
    {
        public int Index
        {
            get;
            set;
        }

        public int MinPhysicalPositionToUse
        {
            get;
            set;
        }

        public int MaxPhysicalPositionToUse
        {
            get;
            set;
        }

        public FaderCalibrationConfiguration()
        {

        }

        /// <summary>
        /// Defaults to the full travel, so a fader with no stored calibration can use its whole
        /// range until calibration narrows it.
        /// </summary>
        public FaderCalibrationConfiguration(int index)
        {
            Index = index;
            MinPhysicalPositionToUse = IO.Faders.FaderController.MinFaderPosition;
            MaxPhysicalPositionToUse = IO.Faders.FaderController.MaxFaderPosition;
        }

        public override string ToString()
        {
            return $"Fader {Index} ranges from {MinPhysicalPositionToUse} to {MaxPhysicalPositionToUse}";
        }
    }
}
