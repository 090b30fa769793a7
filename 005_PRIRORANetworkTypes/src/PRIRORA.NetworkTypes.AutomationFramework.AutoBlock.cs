using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Automation blocks available for our console types.
    /// </summary>
    public enum AutoBlock
    {
        /// <summary>
        /// Invalid Type
        /// </summary>
        [Description( "Invalid" )]
        Invalid,

        /// <summary>
        /// Input Channel
        /// </summary>
        [Description("Input")]
        Input,

        /// <summary>
        /// Input EQ
        /// </summary>
        [Description("EQ")]
        EQ,

        /// <summary>
        /// Input Dynamics
        /// </summary>
        [Description("Dynamics")]
        Dynamics,

        /// <summary>
        /// Delay
        /// </summary>
        [Description("Delay")]
        Delay,

        /// <summary>
        /// Fader
        /// </summary>
        [Description("Fader")]
        Fader,

        /// <summary>
        /// Aux busses
        /// </summary>
        [Description("Aux")]
        Aux,

        /// <summary>
        /// Sum busses, not master
        /// </summary>
        [Description("Bus")]
        Bus,

        /// <summary>
        /// Panner
        /// </summary>
        [Description("Pan")]
        Pan,
    }
}
