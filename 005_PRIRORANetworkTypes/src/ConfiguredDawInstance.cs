/*
 * Picks a configured DAW instance; None (0) means no instance, and Daw1 to Daw3 hold 1 to 3.
 */
using System.ComponentModel;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    public enum ConfiguredDawInstance
    {
        /// <summary>
        /// ProtoEnum gives None the name ConfiguredDawInstance_None in protobuf-net's schema.
        /// </summary>
        [ProtoEnum(Name = "ConfiguredDawInstance_None")] None,
        [Description("DAW 1")] Daw1,
        [Description("DAW 2")] Daw2,
        [Description("DAW 3")] Daw3,

        // Names the later parts (036) use.

        Invalid = None,
    }
}
