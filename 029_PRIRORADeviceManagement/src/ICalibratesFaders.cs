namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Marks a surface part or assigner that can calibrate its faders
    /// </summary>
    public interface ICalibratesFaders
    {
        /// <summary>
        /// longInitialPause asks for a longer wait before calibration begins.
        /// </summary>
        void CalibrateFaders(bool longInitialPause = false);
        void TouchCalibrationComplete();
        void HandleTileDisconnect();
        /// <summary>
        /// True while calibration is running, until it is reported complete.
        /// </summary>
        bool InFaderCalibrationMode { get; }
    }
}
