using System;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// For blocks that may have a non-editable default name which depends on internal state
    /// </summary>
    public interface IProvidesDefaultName
    {
        /// <summary>
        /// Not editable; it may change with the block's state.
        /// </summary>
        string DefaultName { get; }

        /// <summary>
        /// Raised when DefaultName changes, so listeners can read the new value.
        /// </summary>
        event EventHandler DefaultNameChanged;
    }
}
