/*
 * Converts a configured DAW instance to its integer value and lists the three instances counted as
 * valid.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    public static class ConfiguredDawInstanceEx
    {
        public static int GetDawRegular( this ConfiguredDawInstance cdi )
        {
            // The result is the enum's underlying number, so it follows whatever values the enum
            // declares.
            return (int)cdi;
        }

        public static readonly IReadOnlyCollection<ConfiguredDawInstance> AllValidDawInstances =

            new[]
            {
                ConfiguredDawInstance.Daw1,
                ConfiguredDawInstance.Daw2,
                ConfiguredDawInstance.Daw3
            };
    }
}
