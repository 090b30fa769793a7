namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// A tile that can act as a USB HID keyboard to the computer it is plugged into.
    /// </summary>
    public interface IEmulatesHidKeyboard
    {
        void SendKeyStateToDevice(PriroraDeviceKeyboardState keyState);
    }

    /// <summary>
    /// A tile that can act as a USB HID mouse to the computer it is plugged into.
    /// </summary>
    public interface IEmulatesHidMouse
    {
        void SendMouseStateToDevice(PriroraDeviceMouseState mouseState);
    }

    /// <summary>
    /// Finds the tile to emulate the keyboard: the one with the given tile id, or with none given,
    /// a connected tile that can.
    /// </summary>
    public interface IManagesKeyboardEmulation
    {
        void SendKeyStateToDevice(PriroraDeviceKeyboardState keyState, int? tileId);
    }

    public interface IManagesMouseEmulator
    {
        void SendMouseStateToDevice(PriroraDeviceMouseState mouseState);
    }
}
