namespace PRIRORA.DeviceManagement.IO.Faders
{
    /// <summary>
    /// Fader drivers must implement this so the ESM can control the back-stop PFL assigned to the fader
    /// </summary>
    public interface IControlsFaderBackstopPfl
    {
        /// <summary>
        /// Enable and notch position are set separately.
        /// </summary>
        void SetFaderBackstopPflEnable(bool enable);
        void SetFaderBackstopPflNotchPosition(int position);
    }
}
