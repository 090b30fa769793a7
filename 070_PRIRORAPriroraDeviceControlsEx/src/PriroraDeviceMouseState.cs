namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// One USB HID mouse report a tile sends on: the button bits (bit 0 left, bit 1 right, bit 2
    /// middle) and the signed movement and wheel steps since the last report.
    /// </summary>
    public class PriroraDeviceMouseState
    {
        public PriroraDeviceMouseState(byte buttonStates, sbyte dX, sbyte dY, sbyte wheel)
        {
            ButtonStates = buttonStates;
            this.dX = dX;
            this.dY = dY;
            Wheel = wheel;
        }

        public byte ButtonStates { get; }

        public sbyte dX { get; }

        public sbyte dY { get; }

        public sbyte Wheel { get; }

        public override string ToString()
        {
            return $"Mouse buttons 0x{ButtonStates:x2}, move ({dX}, {dY}), wheel {Wheel}";
        }
    }
}
