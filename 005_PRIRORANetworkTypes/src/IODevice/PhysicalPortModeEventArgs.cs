/*
 * Event data pairing a physical port mode with the number of the port it applies to.
 */
namespace PRIRORA.NetworkTypes.IODevice
{
    public class PhysicalPortModeEventArgs : EnumValueEventArgs<PhysicalPortMode>
    {
        /// <summary>
        /// Only the enum value is taken from the passed event args.
        /// </summary>
        public PhysicalPortModeEventArgs(EnumValueEventArgs<PhysicalPortMode> mode, int portNumber) : base(mode.EnumValue)
        {
            PortNumber = portNumber;
        }

        public int PortNumber { get; }
    }
}
