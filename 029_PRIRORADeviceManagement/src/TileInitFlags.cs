/*
 * Combinable tile initialisation flags; fader touch calibration completion uses bit value 1.
 */
using System;

namespace PRIRORA.DeviceManagement
{
    [Flags]
    public enum TileInitFlags
    {
        FaderTouchCalibrationCompleted = 1
    }
}
