/*
 * Chooses which label a channel shows, numbered from PathNumber at 0, each with a Description for
 * display.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum ChannelNameOption
    {
        [Description("Path Number")] PathNumber,
        [Description("User Label")] UserLabel,
        [Description("I/O Physical Device")] IoPhysicalDevice,
        [Description("I/O Logical Device")] IoLogicalDevice,
        [Description("Inherited Label")] InheritedLabel,
        /// <summary>
        /// Default shares PathNumber's 0 and description, so an unset value reads as PathNumber
        /// either way.
        /// </summary>
        [Description("Path Number")] Default = PathNumber,
    }
}
