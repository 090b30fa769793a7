namespace PRIRORA.ControlRoomCore.ViewModels
{
    /// <summary>
    /// Names under which the root of the view model tree is registered with the notification
    /// manager; every path a GUI asks for starts with one of them.
    /// </summary>
    public static class ControlRootViewModelPropertyNames
    {
        /// <summary>
        /// The path of the <see cref="ControlRoomViewModel"/>; its pages' controls are built under
        /// the scope of the same name.
        /// </summary>
        public const string DataRoot = "DataRoot";
    }
}
