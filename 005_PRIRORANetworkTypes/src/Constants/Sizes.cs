namespace PRIRORA.NetworkTypes.Constants
{
    using Options;

    /// <summary>
    /// The <see cref="Sizes"/> class is a collection of constant values used in various areas of the system.
    /// </summary>
    /// <remarks>
    /// These constants are created specifically to remove 'magic' numbers that are largely repeated through the
    /// code and must not be changed.
    /// </remarks>
    public static class Sizes
    {
        /// <summary>
        /// The number of external input connectors that are available within the Channel Module.
        /// </summary>
        /// <value>
        /// The number of external inputs that correspond to the number of channel module connectors that are available.
        /// </value>
        public const int NumSoloChannelExtInputs = 6;

        /// <summary>
        /// The number of routes within the Dynamics Section that route signals to the Link Busses.
        /// </summary>
        /// <value>
        /// The number of Link Busses available to route dynamics signals to.
        /// </value>
        public const int NumDynamicsSectionLinkBusses = 32;

        /// <summary>
        /// Gets the number of group rehearsal mode functions.
        /// </summary>
        public const int NumGroupRehearsalModeFunctions = 8;

        /// <summary>
        /// Gets the number IP MIDI ports.
        /// </summary>
        public const int NumIpMidiPorts = 20;

        /// <summary>
        /// Gets the number of DAW channels per IP MIDI port.
        /// </summary>
        public const int NumDawChannelsPerMidiPort = 8;

        /// <summary>
        /// Gets the number of strips per Nucleus Xtile.
        /// </summary>
        public const int NumStripsPerNucleusXTile = 8;

        /// <summary>
        /// Gets the number of MIDI ports available within the system. This value is specific to the system options.
        /// </summary>
        public static int NumMidiPorts
        {
            get
            {
                // Control room core family systems have 12 MIDI ports; all other systems use the
                // 20 IP MIDI ports.
                return Options.IsControlRoomCoreFamily
                    ? 12
                    : NumIpMidiPorts;
            }
        }

        /// <summary>
        /// Gets the number of available quick load show file slots. This value is specific to the system options.
        /// </summary>
        public static int NumQuickLoadShowfiles
        {
            get
            {
                // Zero slots when the option is absent, so loops over the slots do nothing.
                return Options.HasQuickLoadShowfiles ? 5 : 0;
            }
        }
    }
}
