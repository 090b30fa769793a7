namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// How a network adapter obtains its address
    /// </summary>
    public enum AdapterAddressMode
    {
        /// <summary>
        /// The address is assigned by DHCP
        /// </summary>
        Dhcp,

        /// <summary>
        /// The address is fixed
        /// </summary>
        Fixed,
    }
}
