namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This is how the tile's SwitchState will message the assigner control
    /// </summary>
    public interface IHandlesTileSwitchState
    {
        /// <summary>
        /// The meaning of state is set by the tile's switch.
        /// </summary>
        void HandleSwitchState(int state);
    }
}
