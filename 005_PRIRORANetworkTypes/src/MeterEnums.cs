/*
 * Settings for the SplMeter: calibration mode, F weighting and T weighting, each with its first
 * member as 0.
 */
namespace PRIRORA.NetworkTypes
{
    public enum SplMeterCalibrationMode
    {
        Uncalibrated = 0,
        Auto,
        Sensitivity,
    }

    public enum SplMeterFWeight
    {
        Z = 0,
        A,
        C,
    }

    public enum SplMeterTWeight
    {
        Fast = 0,
        Slow,
        Impulse,
    }
}
