/*
 * Lists three kinds of client data, numbered 0 to 2, each with a Description for display.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum ClientDataType
    {
        [Description("I/O Database")] IoDatabase,
        [Description("Tempest Engine")] TempestEngine,
        [Description("Surface Config")] Surface
    }
}
