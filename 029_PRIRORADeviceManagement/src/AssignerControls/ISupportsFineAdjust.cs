namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Marks a control that needs to receive a fine adjust on/off message
    /// </summary>
    public interface ISupportsFineAdjust
    {
        /// <summary>
        /// True switches fine adjust on, false switches it off.
        /// </summary>
        void SetFineMode(bool fineMode);
    }
}
